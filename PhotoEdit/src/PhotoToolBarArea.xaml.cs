/*
 * A photo-editing toolbar with save, save as, undo, redo and original-photo buttons, together with
 * a header button that can make a linked shadow copy of itself. The toolbar finds its buttons by
 * name when its template is applied and wires each click to a forwarder. Each forwarder invokes
 * the matching public delegate field if it is set, so owners add behaviour by assigning those
 * fields. Undo, redo and original start disabled and are switched through the Set methods, and a
 * loaded flag is set on Loaded and cleared on removal.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.IO;
using System.Windows.Data;

using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
       #region NEC_PhotoEditToolBarAreaControl

        public class PhotoEditToolBarAreaControl : PhotoControlBase,System.Windows.Markup.IComponentConnector
        {
            #region ResourceAddress

            /// <summary>
            /// Name of the XAML resource passed to the base constructor.
            /// </summary>
            private const string m_xaml = @"PhotoEditToolBarAreaRes.xaml";

            #endregion

            #region UI

            /// <summary>
            /// Buttons cached from the template; each stays null until OnApplyTemplate runs, or
            /// stays null if its part is missing, and every use checks for null.
            /// </summary>
            private ButtonItem m_SaveButtonItem = null;
            private ButtonItem m_SaveAsButtonItem = null;
            private ButtonItem m_UndoButtonItem = null;
            private ButtonItem m_RedoButtonItem = null;
            private ButtonItem m_OrginPhotoButtonItem = null;

            /// <summary>
            /// Click targets for the five buttons. They are read at click time, so they can be
            /// assigned before or after the template is applied, and one left unassigned makes its
            /// click do nothing.
            /// </summary>
            public GlobalDelegateWithNoArgs m_SaveButtonDelegate = null;
            public GlobalDelegateWithNoArgs m_SaveAsButtonDelegate = null;
            public GlobalDelegateWithNoArgs m_UnDoButtonDelegate = null;
            public GlobalDelegateWithNoArgs m_RedoButtonDelegate = null;
            public GlobalDelegateWithNoArgs m_OrginButtonDelegate = null;

            #endregion

            #region Constructor
            public PhotoEditToolBarAreaControl()
                : base(m_xaml)
            {
            }
            #endregion

            #region InitializeComponent

            void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
            {

            }

            /// <summary>
            /// Has no effect before OnApplyTemplate has cached the button, so a state set earlier
            /// is lost, and every later OnApplyTemplate disables undo again.
            /// </summary>
            public void SetUndoButtonItemEnalbe(bool enable)
            {
                if (m_UndoButtonItem != null)
                {
                    m_UndoButtonItem.IsEnabled = enable;
                }
            }

            /// <summary>
            /// Follows the same rules as the undo setter: it does nothing until the redo button is
            /// cached, and a new template disables redo again.
            /// </summary>
            public void SetRedoButtonItemEnalbe(bool enable)
            {
                if (m_RedoButtonItem != null)
                {
                    m_RedoButtonItem.IsEnabled = enable;
                }
            }

            public void SetOrginPhotoButtonItemEnalbe(bool enable)
            {
                if (m_OrginPhotoButtonItem != null)
                {
                    m_OrginPhotoButtonItem.IsEnabled = enable;
                }
            }
       
            #endregion

            #region Loaded
            /// <summary>
            /// Missing parts are skipped rather than failing. Each handler is removed before it is
            /// added, so a second call does not fire each click twice.
            /// </summary>
            public override void OnApplyTemplate()
            {
                m_SaveButtonItem = this.FindName("PART_SaveBtn") as ButtonItem;
                m_SaveAsButtonItem = this.FindName("PART_SaveAsBtn") as ButtonItem;
                m_UndoButtonItem = this.FindName("PART_UnDoBtn") as ButtonItem;
                m_RedoButtonItem = this.FindName("PART_ReDoBtn") as ButtonItem;
                m_OrginPhotoButtonItem = this.FindName("PART_OrginalPhotoBtn") as ButtonItem;
            
                this.Loaded -= OnLoaded;
                this.Loaded += OnLoaded;
 
                if (m_SaveButtonItem != null)
                {
                    m_SaveButtonItem.Click -= SaveButtonItem_Click;
                    m_SaveButtonItem.Click += SaveButtonItem_Click;
                }
            
                if (m_SaveAsButtonItem != null)
                {
                    m_SaveAsButtonItem.Click -= SaveAsButtonItem_Click;
                    m_SaveAsButtonItem.Click += SaveAsButtonItem_Click;
                }
            
                if (m_UndoButtonItem != null)
                {
                    // Undo, redo and original start disabled each time the template is applied;
                    // save and save as keep whatever enabled state the template gives them.
                    m_UndoButtonItem.IsEnabled = false;
                    m_UndoButtonItem.Click -= UndoButtonItem_Click;
                    m_UndoButtonItem.Click += UndoButtonItem_Click;

                }

                if (m_RedoButtonItem != null)
                {
                    m_RedoButtonItem.IsEnabled = false;
                    m_RedoButtonItem.Click -= RedoButtonItem_Click;
                    m_RedoButtonItem.Click += RedoButtonItem_Click;

                }

                if (m_OrginPhotoButtonItem != null)
                {
                    m_OrginPhotoButtonItem.IsEnabled = false;
                    m_OrginPhotoButtonItem.Click -= OrginPhotoButtonItem_Click;
                    m_OrginPhotoButtonItem.Click += OrginPhotoButtonItem_Click;

                }


                
            }

            /// <summary>
            /// Each forwarder ignores the sender and the event data and calls its delegate with no
            /// arguments.
            /// </summary>
            void OrginPhotoButtonItem_Click(object sender, RoutedEventArgs e)
            {
                if (m_OrginButtonDelegate != null)
                    m_OrginButtonDelegate.Invoke();
            }
            void RedoButtonItem_Click(object sender, RoutedEventArgs e)
            {
                if (m_RedoButtonDelegate != null)
                    m_RedoButtonDelegate.Invoke();
            }
            void UndoButtonItem_Click(object sender, RoutedEventArgs e)
            {
                if (m_UnDoButtonDelegate != null)
                    m_UnDoButtonDelegate.Invoke();
            }

            void SaveButtonItem_Click(object sender, RoutedEventArgs e)
            {
                if (m_SaveButtonDelegate != null)
                    m_SaveButtonDelegate.Invoke();
            }
            void SaveAsButtonItem_Click(object sender, RoutedEventArgs e)
            {
                if (m_SaveAsButtonDelegate != null)
                    m_SaveAsButtonDelegate.Invoke();
            }
 
            #endregion

            #region OnLoaded_OnRemoveControl

            /// <summary>
            /// The flag is true from the Loaded event until OnRemoveControl runs.
            /// </summary>
            private void OnLoaded(object sender, RoutedEventArgs e)
            {
                m_contentLoaded = true;
            }


            public override void OnRemoveControl(RoutedEventArgs e)
            {
                m_contentLoaded = false;
            }


            #endregion
        }

        #endregion
        
        #region NEC_PhotoPersonalitiesFirstLevelHeaderButton

        /// <summary>
        /// A header button that can create a second, collapsed copy of itself whose IsExpanded
        /// follows this one.
        /// </summary>
        public class PhotoPersonalitiesFirstLevelHeaderButton : FirstLevelHeaderButton
        {
            #region Property

            public RadioButton m_ParallelStyleButton = null;

            public RadioButton m_TreeStyleButton = null;

            public Button m_ImportLocalButton = null;

            /// <summary>
            /// This class's own reference to the shadow; ShadowCopy sets it together with the base
            /// class's ShadowHeader so that both point to the same copy.
            /// </summary>
            private PhotoPersonalitiesFirstLevelHeaderButton m_ShadowHeader = null;
            public PhotoPersonalitiesFirstLevelHeaderButton ShadowHeader
            {
                get { return m_ShadowHeader; }
                set { m_ShadowHeader = value; }
            }

            #endregion

            #region Constructor

            public PhotoPersonalitiesFirstLevelHeaderButton()
            {
            }

            #endregion

            #region Method

            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
            }

            /// <summary>
            /// Each call builds a new shadow and replaces this header's links to the old one. The
            /// copy shares this header's Content and Style, starts collapsed at 92% opacity, is
            /// named with a Shadow suffix, and takes IsExpanded through a binding whose source is
            /// this button. The last steps link the pair both ways, so each header's ShadowHeader
            /// names the other.
            /// </summary>
            public override void ShadowCopy()
            {
                m_ShadowHeader = new PhotoPersonalitiesFirstLevelHeaderButton();
                m_ShadowHeader.Content = this.Content;
                m_ShadowHeader.Style = this.Style;
                m_ShadowHeader.Visibility = Visibility.Collapsed;
                m_ShadowHeader.Opacity = 0.92;
                m_ShadowHeader.Name = this.Name + "Shadow";
                Binding myBinding = new System.Windows.Data.Binding();
                myBinding.Source = this;
                myBinding.Path = new System.Windows.PropertyPath("IsExpanded");
                m_ShadowHeader.SetBinding(IsExpandedProperty, myBinding);
                m_ShadowHeader.ShadowHeader = this;
                base.ShadowHeader = m_ShadowHeader;
                base.ShadowHeader.ShadowHeader = this;
            }
           
            #endregion

        }
        #endregion

}
