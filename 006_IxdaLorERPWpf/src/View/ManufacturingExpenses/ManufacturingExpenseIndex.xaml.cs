/*
 * A window that lists manufacturing expenses, payment methods and target accounts through a view
 * model supplied by the caller. When the window loads, it fetches the three lists one after
 * another. Its account button opens the accounts screen as a tab and passes a callback that
 * fetches the target accounts again. Both close buttons only close the window.
 */
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Account;
using IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses;
using System;
using System.Collections.Generic;
using System.Windows;
namespace IxdaLor.ERP.Wpf.View.ManufacturingExpenses;

/// <summary>
/// Interaction logic for ManufacturingExpenseIndex.xaml
/// </summary>
public partial class ManufacturingExpenseIndex : Window,IWindow
{

    private FormViewModel _viewModel;
    public ManufacturingExpenseIndex(FormViewModel viewModel)
    {
        InitializeComponent();
        // The view model comes from the caller, so another owner may share it and this window does
        // not create it.
        _viewModel = viewModel;
        DataContext = _viewModel;

        // The three fetches run in this order, and each one waits for the previous one to finish.
        // If one of them throws, the fetches after it do not run.
        Loaded += async (s, e) =>
        {
            await _viewModel.GetExpensesAsync();
            await _viewModel.GetPaymentMethodsAsync();
            await _viewModel.GetTargetAccountsAsync();
        };
    }
    /// <summary>
    /// Only TxtName is returned, so this method exposes just the name box through IWindow.
    /// </summary>
    public List<object> GetControles()
    {
        return new List<object>
         {
             TxtName,
         };
    }
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private async void BtnAddAccount_Click(object sender, RoutedEventArgs e)
    {
        // The callback passed to TabHost.OpenThen fetches the target accounts again, so accounts
        // created in the AccountIndex tab can appear in this window's account list.
        TabHost.OpenThen("AccountIndex", new AccountIndex(),
            TranslationSource.Instance["AccountsTabTitle"],
            async () =>
            {
                await _viewModel.GetTargetAccountsAsync();
            }
        );
    }
}
