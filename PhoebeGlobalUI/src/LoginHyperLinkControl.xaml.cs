/*
 * A WPF user control that exposes one string dependency property, HyperLinkText, which XAML can
 * set or bind, and loads its markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal.FileManager;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
	/// <summary>
	/// LoginHyperLinkControl.xaml 的交互逻辑
	/// </summary>
	public partial class LoginHyperLinkControl : UserControl
	{
		#region secondHyperLink
		/// <summary>
		/// The default is an empty string rather than null, so reads before any value is set return
		/// "".
		/// </summary>
		public static readonly DependencyProperty HyperLinkTextProperty = DependencyProperty.Register("HyperLinkText", typeof(string), typeof(LoginHyperLinkControl), new PropertyMetadata(""));
		public string HyperLinkText
		{
			get
			{
				// The wrapper only forwards to GetValue and SetValue, so bindings that skip it
				// still see the same value.
				return (string)GetValue(HyperLinkTextProperty);
			}
			set
			{
				SetValue(HyperLinkTextProperty, value);
			}
		}
		#endregion
		public LoginHyperLinkControl()
		{
			// Loads the control's XAML markup.
			this.InitializeComponent();
		}

	}
}
