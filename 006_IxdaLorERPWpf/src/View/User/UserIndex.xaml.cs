/*
 * Hosts the user form. It hands itself to a FormViewModel as an IWindow, so the view model can
 * reach the name, password and group inputs through GetControles, and it starts the view model's
 * asynchronous load whenever the control raises Loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.User;

namespace IxdaLor.ERP.Wpf.View.User
{
	/// <summary>
	/// Interaction logic for UserIndex.xaml
	/// </summary>
	public partial class UserIndex : UserControl, IWindow
	{

		private readonly FormViewModel _viewModel;
		public UserIndex()
		{
			InitializeComponent();
			_viewModel = new FormViewModel(this);
			DataContext = _viewModel;
			// Loaded can fire again when the control is put back into the visual tree, and each
			// time it starts another load.
			Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
		}

		/// <summary>
		/// Builds a new list on every call holding the name box, password box and group selector,
		/// in that order.
		/// </summary>
		public List<object> GetControles()
		{
			return new List<object>
			{
				TxtName, TxtPassword, GroupId
			};
		}

	}
}
