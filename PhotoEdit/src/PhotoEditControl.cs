using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhotoEdit.CommonDialog;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Resources;
using Size = System.Windows.Size;
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
  public class PhotoEditControl : PhotoControlBase, IComponentConnector
  {
    private const string m_xaml = "PhotoEditRes.xaml";
    internal PhotoLeftEditsControl m_PhotoLeftEditsControl;
    internal PhotoEditShowAreaControl m_PhotoEditShowAreaControl;
    internal PhotoEditContreteOpControl m_PhotoEditContreteOpControl;
    internal PhotoEditToolBarAreaControl m_PhotoEditToolBarAreaControl;
    private string m_sFilename;
    public ButtonItem m_EditWinBackBtn;
    private bool m_bHaveSaved;
    public PhotoEditControl()
      : base(m_xaml)
    {
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
    void IComponentConnector.Connect(int connectionId, object target)
    {
    }

    public override void OnApplyTemplate()
    {
      AddEventHander();
      FManagerDatas.s_EditBrowsePhotoDataSource = (EditBrowsePhotos)(this.Resources["EditPhotoListDataSource"] as ObjectDataProvider).Data;
      if (FManagerDatas.s_EditBrowsePhotoDataSource == null)
        return;
      FManagerDatas.s_EditBrowsePhotoDataSource.Add(new EditPhoto(this.m_sFilename, AlbumType.PHOEBE));
      FManagerDatas.s_EditBrowsePhotoDataSource.Index = 0;
      this.m_PhotoLeftEditsControl = this.FindName("PART_PhotoEditFunctionAreaControl") as PhotoLeftEditsControl;
      this.m_PhotoEditContreteOpControl = this.FindName("PART_PhotoEditContreteOpControl") as PhotoEditContreteOpControl;
      this.m_PhotoEditShowAreaControl = this.FindName("PART_PhotoEditShowAreaControl") as PhotoEditShowAreaControl;
      this.m_PhotoEditToolBarAreaControl = this.FindName("PART_PhotoEditToolBarAreaControl") as PhotoEditToolBarAreaControl;
      this.m_EditWinBackBtn = this.m_PhotoEditToolBarAreaControl.FindName("PrintWinBackBtn") as ButtonItem;
      if (this.m_PhotoEditShowAreaControl != null && this.m_PhotoEditToolBarAreaControl != null)
        this.m_PhotoEditShowAreaControl.PhotoEditToolBarAreaControl = this.m_PhotoEditToolBarAreaControl;
      this.Loaded += new RoutedEventHandler(this.OnLoaded);
      if (this.m_EditWinBackBtn != null)
        this.m_EditWinBackBtn.Click += new RoutedEventHandler(this.BackButton_Click);
      if (this.m_PhotoLeftEditsControl != null)
      {
        this.m_PhotoLeftEditsControl.InitOneKeyEffectCallBack = new InitOneKeyEffectCallBack(this.InitOneKeyEffectList);
        this.m_PhotoLeftEditsControl.CropStackPanelExpandCallBack = new CropStackPanelExpandCallBack(this.CropStackPanelExpand);
        this.m_PhotoLeftEditsControl.InitAdvancedAdjustCallback = new InitAdvancedAdjustCallback(this.InitAdvancedAdjust);
      }
      if (this.m_PhotoEditShowAreaControl != null)
        this.m_PhotoEditShowAreaControl.UpdateImageInfoDelegate = new UpdateImageInfo(this.UpdateImageInfo);
      if (this.m_PhotoEditToolBarAreaControl != null)
      {
        this.m_PhotoEditToolBarAreaControl.m_OrginButtonDelegate = new GlobalDelegateWithNoArgs(this.OrginPhoto);
        this.m_PhotoEditToolBarAreaControl.m_RedoButtonDelegate = new GlobalDelegateWithNoArgs(this.Redo);
        this.m_PhotoEditToolBarAreaControl.m_UnDoButtonDelegate = new GlobalDelegateWithNoArgs(this.UnDo);
        this.m_PhotoEditToolBarAreaControl.m_SaveAsButtonDelegate = new GlobalDelegateWithNoArgs(this.SaveAs);
        this.m_PhotoEditToolBarAreaControl.m_SaveButtonDelegate = new GlobalDelegateWithNoArgs(this.Save);
      }
      this.KeyDown += new KeyEventHandler(this.PhotoEditControl_KeyDown);
      this.m_bHaveSaved = true;
    }

    private void AddEventHander()
    {
      this.AddHandler(PhotoEvents.InitShowPhotoCompletedEvent, new RoutedEventHandler(this.OnInitShowPhotoCompletedHandler));
      this.AddHandler(PhotoEvents.OneKeyEffectEvent, new RoutedEventHandler(this.OnOneKeyEffectEventHandler));
      this.AddHandler(PhotoEvents.RotateEffectEvent, new RoutedEventHandler(this.OnRotateEffectHandler));
      this.AddHandler(PhotoEvents.AdvanceAdjustEffectEvent, new RoutedEventHandler(this.OnAdvanceAdjustEffectHandler));
      this.AddHandler(PhotoEvents.CropEffectEvent, new RoutedEventHandler(this.OnCropEffectHandler));
      this.AddHandler(PhotoEvents.ClipSizeChangedEvent, new RoutedEventHandler(this.OnClipSizeChangedHandler));
      this.AddHandler(PhotoEvents.SizeEffectEvent, new RoutedEventHandler(this.OnSizeEffectHandler));
      this.AddHandler(PhotoEvents.MapClosedEvent, new RoutedEventHandler(this.OnMapClosed));
      this.AddHandler(PhotoEvents.MapRectangleMovedEvent, new RoutedEventHandler(this.OnMapRectangleMoved));
      this.AddHandler(PhotoEvents.CanvasSizeChangedEvent, new RoutedEventHandler(this.OnCanvasSizeChangedEvent));
    }

    public ButtonItem EditWinBackBtn
    {
      get
      {
        return this.m_EditWinBackBtn;
      }
    }

    public bool HasSaved
    {
      get
      {
        return this.m_bHaveSaved;
      }
    }

    public string Filename
    {
      get
      {
        return this.m_sFilename;
      }
      set
      {
        this.m_sFilename = value;
      }
    }

    private void UpdateImageInfo()
    {
      if (this.m_PhotoEditShowAreaControl == null)
        return;
      Photo photo = new Photo(this.Filename, AlbumType.PHOEBE);
      TextBlock nameTextBlock = this.m_PhotoEditShowAreaControl.FindName("ImageNameTextBlock") as TextBlock;
      if (nameTextBlock != null)
        nameTextBlock.Text = photo.FileName;
      TextBlock widthHeightTextBlock = this.m_PhotoEditShowAreaControl.FindName("ImageWHTextBlock") as TextBlock;
      Bitmap showBitMap = this.m_PhotoEditShowAreaControl.GetShowBitMap();
      if (widthHeightTextBlock != null && showBitMap != null)
      {
        widthHeightTextBlock.Text = showBitMap.Width.ToString() + "×" + showBitMap.Height;
      }
      TextBlock sizeTextBlock = this.m_PhotoEditShowAreaControl.FindName("ImageSizeTextBlock") as TextBlock;
      if (sizeTextBlock != null)
        sizeTextBlock.Text = PhoebeGlobalUtil.FormatFileSize(photo.FileSize);
      TextBlock dateTextBlock = this.m_PhotoEditShowAreaControl.FindName("ImageDateTextBlock") as TextBlock;
      if (dateTextBlock == null)
        return;
      dateTextBlock.Text = photo.FileDate.ToLongDateString();
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
      this.BackToPhoebe();
    }

    private void BackToPhoebe()
    {
      if (!this.CanReturnToPhoebe())
        return;
      this.ReturnPhoebe();
    }

    private bool CanReturnToPhoebe()
    {
      bool bCanReturn = true;
      if (!this.m_bHaveSaved)
      {
        EditAbortWindow editAbortWindow = new EditAbortWindow(this.Filename);
        editAbortWindow.Owner = Application.Current.MainWindow;
        PhoebeGlobalUtil.AdjustWindowStartUpLocation(editAbortWindow);
        editAbortWindow.ShowWindowAnimation();
        try
        {
          bool? dialogResult = editAbortWindow.ShowDialog();
          if (!dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            bCanReturn = false;
        }
        catch (Exception ex)
        {
          bCanReturn = false;
        }
        if (bCanReturn && editAbortWindow.NeedSaveFile)
          this.Save();
        if (bCanReturn)
        {
          this.m_PhotoEditShowAreaControl.GetShowBitMap().Dispose();
        }
      }
      if (bCanReturn)
      {
        string strTempDir = PhoebeGlobalUtil.GetAppDataPath() + "\\EditTempImageDir";
        if (Directory.Exists(strTempDir))
        {
          try
          {
            Directory.Delete(strTempDir, true);
          }
          catch (Exception ex)
          {
          }
        }
      }
      return bCanReturn;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      this.m_contentLoaded = true;
    }

    public override void OnRemoveControl(RoutedEventArgs e)
    {
      if (this.m_PhotoLeftEditsControl != null)
        this.m_PhotoLeftEditsControl.OnRemoveControl(e);
      if (this.m_PhotoEditToolBarAreaControl != null)
        this.m_PhotoEditToolBarAreaControl.OnRemoveControl(e);
      this.m_PhotoLeftEditsControl = null;
      this.m_PhotoEditShowAreaControl = null;
      this.m_PhotoEditToolBarAreaControl = null;
    }

    private void ReturnPhoebe()
    {
      this.ClearData();
      this.RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
      this.m_contentLoaded = false;
    }

    private void ClearData()
    {
      this.m_PhotoEditShowAreaControl.ClearData();
    }

    protected void Save()
    {
      if (OptionsManager.NotifySave)
      {
        SaveTipWindow saveTipWindow = new SaveTipWindow();
        saveTipWindow.Owner = Application.Current.MainWindow;
        PhoebeGlobalUtil.AdjustWindowStartUpLocation(saveTipWindow);
        saveTipWindow.ShowWindowAnimation();
        try
        {
          bool? dialogResult = saveTipWindow.ShowDialog();
          if (!dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            return;
        }
        catch (Exception ex)
        {
          return;
        }
        if (saveTipWindow.NoRemind)
        {
          OptionsManager.NotifySave = false;
          OptionsManager.SaveOptions();
        }
      }
      if (!this.m_PhotoEditShowAreaControl.SaveBitmap(this.m_PhotoEditShowAreaControl.GetShowBitMap(), this.m_sFilename))
        return;
      this.UpdateImageInfo();
      this.m_bHaveSaved = true;
    }

    protected void SaveAs()
    {
      Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
      saveFileDialog.CheckPathExists = true;
      string strExtension;
      if (this.m_PhotoEditShowAreaControl.GetShowBitMap().PixelFormat == PixelFormat.Format32bppArgb)
      {
        saveFileDialog.Filter = "PNG Files(*.png)|*.png";
        strExtension = ".png";
      }
      else
      {
        saveFileDialog.Filter = "JPG Files(*.jpg)|*.jpg;";
        strExtension = ".jpg";
      }
      string strPathWithoutExtension = this.m_sFilename.Substring(0, this.m_sFilename.LastIndexOf("."));
      int nIndex = 1;
      string strNewFileName = strPathWithoutExtension + "ephoto" + nIndex + strExtension;
      while (File.Exists(strNewFileName))
      {
        ++nIndex;
        strNewFileName = strPathWithoutExtension + "ephoto" + nIndex + strExtension;
      }
      saveFileDialog.FileName = strNewFileName;
      try
      {
        bool? dialogResult = saveFileDialog.ShowDialog(Application.Current.MainWindow);
        if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
          return;
        string fileName = saveFileDialog.FileName;
        if (!this.m_PhotoEditShowAreaControl.SaveBitmap(this.m_PhotoEditShowAreaControl.GetShowBitMap(), fileName))
          return;
        this.m_bHaveSaved = true;
      }
      catch (Exception ex)
      {
        PhoebeGlobalTrace.WriteMsgLog("DoSave As: " + ex.Message, true);
      }
    }

    private void InitOneKeyEffectList(PhotoEditConcretePhotoEffectOp op)
    {
      Bitmap showBitMap = this.m_PhotoEditShowAreaControl.GetShowBitMap();
      if (showBitMap == null || op == null)
        return;
      op.InitEffectList(showBitMap);
    }

    private void InitAdvancedAdjust(PhotoEditAdvancedAdjustOperation op)
    {
      if (op == null)
        return;
      op.InitAdvancedAdjust();
    }

    private void CropStackPanelExpand(bool IsExpanded)
    {
      if (IsExpanded)
      {
        this.m_PhotoEditShowAreaControl.SetImageToFitCanvas();
        this.m_PhotoEditShowAreaControl.IsClipingPhoto = true;
        this.m_PhotoEditShowAreaControl.InitCropContentData();
        this.m_PhotoLeftEditsControl.InitCropControlData();
      }
      else
      {
        this.m_PhotoEditShowAreaControl.IsClipingPhoto = false;
        this.m_PhotoEditShowAreaControl.OnExitCropEffect();
      }
    }

    protected void UnDo()
    {
      EditImageStruct editImageStruct;
      Bitmap bitmap = this.m_PhotoEditShowAreaControl.EditImageManager.Previous(out editImageStruct);
      if (bitmap == null)
        return;
      this.ReInitControlData(bitmap, editImageStruct, false);
      if (this.m_PhotoEditShowAreaControl.EditImageManager.IsFirstImage())
      {
        this.m_PhotoEditToolBarAreaControl.SetUndoButtonItemEnalbe(false);
        this.m_PhotoEditToolBarAreaControl.SetOrginPhotoButtonItemEnalbe(false);
      }
      this.m_PhotoEditToolBarAreaControl.SetRedoButtonItemEnalbe(true);
      this.UpdateImageInfo();
      this.m_bHaveSaved = false;
    }

    protected void Redo()
    {
      EditImageStruct editImageStruct;
      Bitmap bitmap = this.m_PhotoEditShowAreaControl.EditImageManager.Next(out editImageStruct);
      if (bitmap == null)
        return;
      this.ReInitControlData(bitmap, editImageStruct, false);
      if (this.m_PhotoEditShowAreaControl.EditImageManager.IsLastImage())
        this.m_PhotoEditToolBarAreaControl.SetRedoButtonItemEnalbe(false);
      this.m_PhotoEditToolBarAreaControl.SetUndoButtonItemEnalbe(true);
      this.m_PhotoEditToolBarAreaControl.SetOrginPhotoButtonItemEnalbe(true);
      this.UpdateImageInfo();
      this.m_bHaveSaved = false;
    }

    private void ReInitControlData(Bitmap bitmap, EditImageStruct editImageStruct, bool bIsOrginPhoto)
    {
      this.m_PhotoLeftEditsControl.UpdateOrginPhotoSizeToOp(new Size(bitmap.Width, bitmap.Height));
      this.ReInitRightControlData(bitmap, editImageStruct, bIsOrginPhoto);
      this.m_PhotoLeftEditsControl.InitCropControlData();
      this.ReInitLeftControlData(bitmap);
    }

    private void ReInitLeftControlData(Bitmap bitmap)
    {
      if (this.m_PhotoLeftEditsControl.IsSizeEffectPanelExpanded())
        this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.SIZE);
      if (this.m_PhotoLeftEditsControl.IsClipEffectPanelExpanded())
        this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.CLIP);
      if (this.m_PhotoLeftEditsControl.IsAdvanceEffectPanelExpanded())
        this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.Advance);
      if (!this.m_PhotoLeftEditsControl.IsOneKeyEffectPanelExpanded())
        return;
      this.InitOneKeyEffectList(this.m_PhotoLeftEditsControl.GetPhotoEditConcretePhotoEffectOp());
    }

    private void ReInitRightControlData(Bitmap bitmap, EditImageStruct editImageStruct, bool bIsOrginPhoto)
    {
      if (this.m_PhotoEditShowAreaControl.UpdateBitMapToImageSource(bitmap, editImageStruct, bIsOrginPhoto))
        return;
      PhoebeGlobalTrace.WriteMsgLog("ReInitRightControlData UpdateBitMapToImageSource failed ", false);
    }

    protected void OrginPhoto()
    {
      EditImageStruct editImageStruct;
      Bitmap bitmap = this.m_PhotoEditShowAreaControl.EditImageManager.Resume(out editImageStruct);
      if (bitmap == null)
        return;
      this.ReInitControlData(bitmap, editImageStruct, true);
      this.m_PhotoEditToolBarAreaControl.SetUndoButtonItemEnalbe(false);
      this.m_PhotoEditToolBarAreaControl.SetOrginPhotoButtonItemEnalbe(false);
      this.m_PhotoEditToolBarAreaControl.SetRedoButtonItemEnalbe(true);
      this.UpdateImageInfo();
      this.m_bHaveSaved = false;
    }

    private void OnInitShowPhotoCompletedHandler(object sender, RoutedEventArgs e)
    {
      Bitmap showBitMap = this.m_PhotoEditShowAreaControl.GetShowBitMap();
      if (showBitMap == null)
        return;
      Size size = new Size(showBitMap.Width, showBitMap.Height);
      this.m_PhotoLeftEditsControl.InitOrginPhotoSizeToOp(size);
    }

    private void OnOneKeyEffectEventHandler(object sender, RoutedEventArgs e)
    {
      OneKeyEffectEventArgs keyEffectEventArgs = e as OneKeyEffectEventArgs;
      this.m_PhotoEditShowAreaControl.OnOneKeyEffectHandler(keyEffectEventArgs.OneKeyEffectEnum);
      this.m_PhotoLeftEditsControl.IsOneKeyEffectInProcess = false;
      this.m_bHaveSaved = false;
    }

    private void OnRotateEffectHandler(object sender, RoutedEventArgs e)
    {
      RotateEffectEventArgs effectEventArgs = e as RotateEffectEventArgs;
      if (!this.m_PhotoEditShowAreaControl.OnRotateEffectHandler(effectEventArgs.rotateEnum))
        return;
      if (effectEventArgs.rotateEnum == RotateEnum.AntiClockWiseRotate || effectEventArgs.rotateEnum == RotateEnum.ClockWiseRotate)
      {
        Size orginSize = this.m_PhotoEditShowAreaControl.GetOrginSize();
        this.m_PhotoLeftEditsControl.UpdateOrginPhotoSizeToOp(orginSize);
      }
      this.m_bHaveSaved = false;
    }

    private void OnAdvanceAdjustEffectHandler(object sender, RoutedEventArgs e)
    {
      AdvanceAdjustEffectEventArgs adjustEffectEventArgs = e as AdvanceAdjustEffectEventArgs;
      if (adjustEffectEventArgs == null)
        return;
      AdvanceAdjustEnum advanceAdjustEnum = adjustEffectEventArgs.advancedData.AdvanceAdjustEnum;
      this.m_PhotoEditShowAreaControl.OnAdvancedAdjustEffectHandler(adjustEffectEventArgs.advancedData);
      if (advanceAdjustEnum == AdvanceAdjustEnum.Cancel || advanceAdjustEnum == AdvanceAdjustEnum.Apply)
        this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.Advance);
      if (advanceAdjustEnum != AdvanceAdjustEnum.Apply)
        return;
      this.m_bHaveSaved = false;
    }

    private void OnCropEffectHandler(object sender, RoutedEventArgs e)
    {
      CropEffectEventArgs effectEventArgs = e as CropEffectEventArgs;
      if (effectEventArgs == null)
        return;
      CropOperationData cropData = effectEventArgs.cropData;
      if (this.m_PhotoEditShowAreaControl.OnCropEffectHandler(cropData))
      {
        Bitmap showBitMap = this.m_PhotoEditShowAreaControl.GetShowBitMap();
        if (showBitMap != null)
          this.m_PhotoLeftEditsControl.SetCropData(showBitMap.Width, showBitMap.Height);
        this.m_bHaveSaved = false;
      }
      if (effectEventArgs.cropData.CropOperation != CropOperationEnum.Cancel && effectEventArgs.cropData.CropOperation != CropOperationEnum.Apply)
        return;
      this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.CLIP);
    }

    private void OnClipSizeChangedHandler(object sender, RoutedEventArgs e)
    {
      ClipFrameSizeChangedArgs frameSizeChangedArgs = e as ClipFrameSizeChangedArgs;
      if (frameSizeChangedArgs == null)
        return;
      this.m_PhotoLeftEditsControl.SetCropContentSize(frameSizeChangedArgs.clipData.Width, frameSizeChangedArgs.clipData.Height);
    }

    private void OnSizeEffectHandler(object sender, RoutedEventArgs e)
    {
      SizeEffectEventArgs effectEventArgs = e as SizeEffectEventArgs;
      if (effectEventArgs == null)
        return;
      if (effectEventArgs.sizeAdjustData.sizeAdjustEnum == SizeAdjustEnum.Apply)
      {
        if (this.m_PhotoEditShowAreaControl.OnSizeEffectHandler(effectEventArgs.sizeAdjustData))
          this.m_PhotoLeftEditsControl.UpdateOrginPhotoSizeToOp(effectEventArgs.sizeAdjustData.adjustSize);
        this.m_bHaveSaved = false;
      }
      this.m_PhotoLeftEditsControl.HidePanel(PhotoEditOptTypes.SIZE);
    }

    private void PhotoEditControl_KeyDown(object sender, KeyEventArgs e)
    {
      if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
      {
        if (e.Key != Key.S)
          return;
        this.SaveAs();
      }
      else
      {
        if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
          return;
        switch (e.Key)
        {
          case Key.Z:
            this.UnDo();
            break;
          case Key.S:
            this.Save();
            break;
          case Key.OemPlus:
            this.m_PhotoEditShowAreaControl.ScalePhoto(true);
            break;
          case Key.OemMinus:
            this.m_PhotoEditShowAreaControl.ScalePhoto(false);
            break;
        }
      }
    }

    private void OnMapClosed(object sender, RoutedEventArgs e)
    {
      this.m_PhotoEditShowAreaControl.HandleMapClosedEvent();
    }

    private void OnMapRectangleMoved(object sender, RoutedEventArgs e)
    {
      MapRectangleMovedArgs rectangleMovedArgs = e as MapRectangleMovedArgs;
      if (rectangleMovedArgs == null)
        return;
      this.m_PhotoEditShowAreaControl.MoveImageFromMap(rectangleMovedArgs.deltaMoveX, rectangleMovedArgs.deltaMoveY, rectangleMovedArgs.rectangleWidth, rectangleMovedArgs.rectangleHeight);
    }

    public bool SaveCurrentEditFile()
    {
      return this.m_PhotoEditShowAreaControl.SaveBitmap(this.m_PhotoEditShowAreaControl.GetShowBitMap(), this.m_sFilename);
    }

    public void InitFileFromPhoebeView(string sFileName)
    {
      this.m_sFilename = sFileName;
      this.m_bHaveSaved = true;
      this.m_PhotoLeftEditsControl.HideAllPanel();
      this.m_PhotoEditShowAreaControl.InitImageFromPhoebeView(sFileName);
    }

    private void OnCanvasSizeChangedEvent(object sender, RoutedEventArgs e)
    {
      this.m_PhotoEditShowAreaControl.OnCanvasSizeChanged();
    }
  }
}
