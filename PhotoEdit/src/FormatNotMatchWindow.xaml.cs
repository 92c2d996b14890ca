/*
 * Shows the photos that the caller passed in as having a format that does not match, and asks
 * whether to go on. The list from the constructor is read only when the window loads, and each
 * photo is then added to the list view. The delete and cancel buttons set IsOKButtonProperty to
 * true or false and then start the hide animation, so that flag records which button ended the
 * window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.FileManager;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// FormatNotMatchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FormatNotMatchWindow : AnimationWindow
    {

        //发送或打印的文件格式不正确文件列表；
        private List<BasketPhoto> m_FormatNotMatchPhotosList = null;

        public FormatNotMatchWindow(List<BasketPhoto> FormatNotMatchPhotosList)
        {
            InitializeComponent();
            // The caller's list is kept by reference, so changes made to it before the window
            // loads are what the view shows.
            m_FormatNotMatchPhotosList = FormatNotMatchPhotosList;

        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null list leaves the view empty and raises no error.
                if (m_FormatNotMatchPhotosList!=null)
                {
                    //Display all error format files into the window.
                    foreach (BasketPhoto photo in m_FormatNotMatchPhotosList)
                    {
                        FormatNotMatchPreviewListView.Items.Add(photo);
                        DeleteButton.Focus();
                    }
                }
            }
            catch
            { 
            }
             

        }
    }
}
