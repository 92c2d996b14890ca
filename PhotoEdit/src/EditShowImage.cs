/*
 * Holds two GDI+ bitmaps behind a WPF image: the one being edited and a copy of the last applied
 * state. LoadImage and ConvertModifyToOrignal copy the edited bitmap into the applied copy and
 * refresh Source. ConvertOrignalToModify discards edits by cloning the applied copy back.
 * LoadImage, both Convert methods and ClearData dispose each bitmap they replace, so a replaced
 * bitmap must not be used afterwards.
 */
using System;
using System.Drawing;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Size = System.Windows.Size;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑区显示的图片：ShowBitMap 是正在修改的位图，另存一份最近一次应用后的原图，
    /// 预览类的调整（高级调整）总是从原图重新开始。
    /// </summary>
    public class EditShowImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// 正在修改的位图
        /// </summary>
        private Bitmap m_ShowBitMap;

        /// <summary>
        /// 最近一次应用后的原图
        /// </summary>
        private Bitmap m_OrignalBitMap;

        public Bitmap ShowBitMap
        {
            get { return m_ShowBitMap; }
            // The setter only swaps the reference: it neither disposes the previous bitmap nor
            // refreshes the display.
            set { m_ShowBitMap = value; }
        }

        /// <summary>
        /// 载入照片文件（不锁定文件，保存时可覆盖原文件）并显示
        /// </summary>
        public void LoadImage(Uri uri)
        {
            // Loading happens before anything is disposed, so if the file cannot be read, the
            // exception leaves the current bitmaps untouched.
            Bitmap bitmap = EditImgManager.LoadBitmap(uri.LocalPath);
            if (m_ShowBitMap != null)
            {
                m_ShowBitMap.Dispose();
            }
            m_ShowBitMap = bitmap;
            ConvertModifyToOrignal();
        }

        /// <summary>
        /// 位图的像素大小；没有位图时为 Size.Empty
        /// </summary>
        public Size GetImageSize()
        {
            if (m_ShowBitMap == null)
            {
                return Size.Empty;
            }
            return new Size(m_ShowBitMap.Width, m_ShowBitMap.Height);
        }

        /// <summary>
        /// 应用修改：修改后的位图成为新的原图，并刷新显示
        /// </summary>
        public bool ConvertModifyToOrignal()
        {
            if (m_ShowBitMap == null)
            {
                return false;
            }
            if (m_OrignalBitMap != null)
            {
                m_OrignalBitMap.Dispose();
            }
            // A clone, so later edits to the shown bitmap leave the applied state intact for
            // ConvertOrignalToModify to restore.
            m_OrignalBitMap = (Bitmap)m_ShowBitMap.Clone();
            UpdateSource();
            return true;
        }

        /// <summary>
        /// 放弃修改：从原图重新得到修改用的位图（显示由调用者刷新）
        /// </summary>
        public void ConvertOrignalToModify()
        {
            if (m_OrignalBitMap == null)
            {
                return;
            }
            if (m_ShowBitMap != null)
            {
                m_ShowBitMap.Dispose();
            }
            m_ShowBitMap = (Bitmap)m_OrignalBitMap.Clone();
        }

        /// <summary>
        /// 用修改中的位图刷新显示
        /// </summary>
        public void UpdateSource()
        {
            this.Source = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(m_ShowBitMap);
        }

        /// <summary>
        /// 释放位图，清空显示
        /// </summary>
        public void ClearData()
        {
            this.Source = null;
            if (m_ShowBitMap != null)
            {
                m_ShowBitMap.Dispose();
                m_ShowBitMap = null;
            }
            if (m_OrignalBitMap != null)
            {
                m_OrignalBitMap.Dispose();
                m_OrignalBitMap = null;
            }
        }
    }
}
