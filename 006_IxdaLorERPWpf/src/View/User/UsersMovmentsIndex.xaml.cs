/*
 * Hosts the user-movements list, binding it to a new IndexViewModel and starting that view model's
 * asynchronous load whenever the control raises Loaded, without waiting for the load to finish.
 */
using IxdaLor.ERP.Wpf.ViewModel.UserLogs;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.User
{
	/// <summary>
	/// Interaction logic for UsersMovmentsIndex.xaml
	/// </summary>
	public partial class UsersMovmentsIndex : UserControl
	{
		private readonly IndexViewModel _viewModel;
		public UsersMovmentsIndex()
		{
			InitializeComponent();
			_viewModel = new IndexViewModel();
			DataContext = _viewModel;
			Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
		}
	}
}
