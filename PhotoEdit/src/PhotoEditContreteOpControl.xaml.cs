/*
 * A WPF control built from the XAML resource passed to the base constructor. It exposes an
 * Operation dependency property, which defaults to ROTATE. Once the template is applied, that
 * value is bound through a converter to a named text block. The inherited m_contentLoaded flag is
 * set on Loaded and cleared by OnRemoveControl, and a named stack panel can be emptied of its
 * child controls.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditContreteOpControl : PhotoControlBase
    {
        private TextBlock m_OpTxtBlock;
        private StackPanel m_PhotoEditConcreteOpControl;

        /// <summary>
        /// Both Operate_TxtBlock and PART_ContreteControl must be defined in this resource;
        /// otherwise FindName returns null, and the binding and clearing steps are skipped.
        /// </summary>
        private const string m_xaml = @"PhotoEditConcreteOpControlRes.xaml";
        public SetContreteOperationDelegate SetContreteOperation;

        public static readonly DependencyProperty OperationProperty =
            DependencyProperty.Register("Operation", typeof( PhotoEditOptTypes ), typeof(PhotoEditContreteOpControl),
                                        new FrameworkPropertyMetadata( PhotoEditOptTypes.ROTATE ));

        public PhotoEditContreteOpControl()
            : base( m_xaml )
        {
        }

        public PhotoEditOptTypes Operation
        {
            get{ return (PhotoEditOptTypes)GetValue( OperationProperty ); }
            set{ SetValue( OperationProperty, value ); }
        }

        public override void OnApplyTemplate()
        {
            m_OpTxtBlock = this.FindName( "Operate_TxtBlock" ) as TextBlock;
            m_PhotoEditConcreteOpControl = this.FindName( "PART_ContreteControl" ) as StackPanel;

            Loaded += new RoutedEventHandler( OnLoaded );
            if( m_OpTxtBlock != null )
            {
                // The binding source is the control itself, so each change to Operation updates
                // the text through the converter.
                Binding b = new Binding();
                b.Source = this;
                b.Path = new PropertyPath( "Operation" );
                b.Converter = new PhotoEditOpToTxtBlockContentConverter();
                m_OpTxtBlock.SetBinding( TextBlock.TextProperty, b );
            }
        }

        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            m_contentLoaded = true;
        }

        public override void OnRemoveControl( RoutedEventArgs e )
        {
            m_contentLoaded = false;
        }

        public void RemoveContreteControl()
        {
            // Clearing is skipped when the panel was not found or is already empty.
            if (m_PhotoEditConcreteOpControl != null && m_PhotoEditConcreteOpControl.Children.Count > 0)
            {
                m_PhotoEditConcreteOpControl.Children.Clear();
            }
        }
    }
}
