/*
 * Hosts the account tree report on a view model supplied by the caller, and starts its search when
 * the control loads. The buttons act on the view model's OtherCreditor rows. One prints a
 * summation report when any rows exist. Another shows the selected row's account details. Two more
 * open exchange or receipt vouchers, filled in with the selected row's id, name and type. Each row
 * action shows a select-account message instead when no row is selected.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Account.Report;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.View.Voucher;
using IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport;

namespace IxdaLor.ERP.Wpf.View.Account;

public partial class AccountsReportForm : UserControl
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;
    /// <summary>
    /// The view model is not created here, so the caller owns it and may share it with other views.
    /// </summary>
    public AccountsReportForm(IndexViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        DataContext = _viewModel;
        _service = new ERPServices();
        Loaded += (s, e) => _viewModel.SearchAsync();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // An empty row set shows the no-data message instead of opening an empty report.
        if (_viewModel.OtherCreditorRows.Count() > 0)
            new AccountSummationReport(_viewModel).Show();
        else
            _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        if (_viewModel.OtherCreditorSelectedRow != null)
        {
            // The account details dialog takes a key/value pair, so the row's Id becomes the key
            // and its Name the value.
            Core.Shared.KeyValuePair selectedAccount = new();
            selectedAccount.Key = _viewModel.OtherCreditorSelectedRow.Id;
            selectedAccount.Value = _viewModel.OtherCreditorSelectedRow.Name;
            var win = new DisplayAccountDetailsView(selectedAccount);
            win.Background = BackgroundHelper.GetImageBrush();
            win.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectAccount);
        }
    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        if (_viewModel.OtherCreditorSelectedRow != null)
        { 
            // The exchange and receipt handlers build the same model; only the voucher type and
            // the window title differ.
            var selectedAccount = new Core.Models.AccountingModels.AccountModels.CustomModel
            {
                Id = _viewModel.OtherCreditorSelectedRow.Id,
                Name = _viewModel.OtherCreditorSelectedRow.Name
            };
            var wind = new Window
            {
                Title = Localization.TranslationSource.Instance["ExchangeVoucherWindowTitle"],
                Content = new VoucherForm(Core.Models.Enums.Vouchers.VoucherType.Exchange, selectedAccount, _viewModel.OtherCreditorSelectedRow.Type),
                Background = BackgroundHelper.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // The window is modal, so this handler returns only after the voucher dialog closes.
            wind.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectAccount);
        }
    }

    private void BtnPrint12_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.OtherCreditorSelectedRow != null)
        {
            var selectedAccount = new Core.Models.AccountingModels.AccountModels.CustomModel
            {
                Id = _viewModel.OtherCreditorSelectedRow.Id,
                Name = _viewModel.OtherCreditorSelectedRow.Name
            };
            var wind = new Window
            {
                Title = Localization.TranslationSource.Instance["ReceiptVoucherWindowTitle"],
                Content = new VoucherForm(Core.Models.Enums.Vouchers.VoucherType.Receive, selectedAccount, _viewModel.OtherCreditorSelectedRow.Type),
                Background = BackgroundHelper.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            wind.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectAccount);
        }
    }
}
