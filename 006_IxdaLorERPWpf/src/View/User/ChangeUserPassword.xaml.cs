/*
 * Hosts the change-password form, binding it to a ChangeUserPassVM that is created once per
 * control instance and reached from the XAML through DataContext.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.User;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.User
{
	/// <summary>
	/// Interaction logic for ChangeUserPassword.xaml
	/// </summary>
	public partial class ChangeUserPassword : UserControl
	{

		private readonly ChangeUserPassVM _viewModel;

		public ChangeUserPassword()
		{
			InitializeComponent();
			_viewModel = new ChangeUserPassVM();
			DataContext = _viewModel;
		}
	}
}
