/*
 * Shows the account index bound to an IndexViewModel, copies the tree view's selection into that
 * view model, and opens an account statement tab for the selected account. The view model loads
 * once the control's Loaded event fires.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.AccountDetail;
using IxdaLor.ERP.Wpf.ViewModel.Account;

namespace IxdaLor.ERP.Wpf.View.Account;

public partial class AccountIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;
    public AccountIndex()
    {
        InitializeComponent();
        _service = new ERPServices(this);
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync();
    }

    public List<Object> GetControles() => [];

    private void AccountTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // The cast assumes every tree item is an AccountsTreeNode; a null NewValue passes through
        // as null.
        _viewModel.SelectedAccountTree = (ViewModel.AccountsTree.AccountsTreeNode)e.NewValue;

    }
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedAccount != null)
        {
            // The statement view gets the whole view model, not just the selected account.
            TabHost.Open("AccountStatement", new AccountDetailIndex(_viewModel), TranslationSource.Instance["AccountStatementTitle"], true);
        }
        else
            _service.DisplayMessage(Core.Resources.Messages.SelectAccount);
    }
}
