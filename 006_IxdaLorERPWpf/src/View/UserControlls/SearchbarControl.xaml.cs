using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.UserControlls
{
	/// <summary>
	/// Interaction logic for SearchbarControl.xaml
	/// </summary>
	public partial class SearchbarControl : UserControl
	{
		public SearchbarControl()
		{
			// Layout and bindings are defined entirely in the XAML.
			InitializeComponent();
		}
	}
}
