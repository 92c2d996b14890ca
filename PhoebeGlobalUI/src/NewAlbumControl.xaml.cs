using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 新建相册面板: name, description, access level and password of a new net album. The
    /// upload settings window reads and checks its controls.
    /// </summary>
    public partial class NewAlbumControl : UserControl
    {
        private string m_sDefaultAlbumName = string.Empty;

        public NewAlbumControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 默认相册名称, written into the name box.
        /// </summary>
        public string DefaultAlbumNameProperty
        {
            get { return m_sDefaultAlbumName; }
            set
            {
                m_sDefaultAlbumName = value;
                NewAlbumNameTextBox.Text = m_sDefaultAlbumName;
            }
        }
    }
}
