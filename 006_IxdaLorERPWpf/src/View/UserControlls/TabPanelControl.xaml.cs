using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.UserControlls
{
	/// <summary>
	/// Interaction logic for TabPanelControl.xaml
	/// </summary>
	public partial class TabPanelControl : UserControl
	{
		public TabPanelControl()
		{
			// Layout and bindings are defined entirely in the XAML.
			InitializeComponent();
		}

	}
}
