/*
 * Shows the accounts under a given account tree number and opens modal windows for the selected
 * one: a details view, or a voucher form for an exchange or a receipt. The search starts once the
 * window has loaded. Each button handler first checks SelectedAccount and shows the SelectAccount
 * message instead when no account is chosen.
 */
using System.Windows;
using System.Windows.Media;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Voucher;
using IxdaLor.ERP.Wpf.ViewModel.DisplayAccounts;

namespace IxdaLor.ERP.Wpf.View.DisplayAccounts
{
    /// <summary>
    /// Interaction logic for DisplayAccountsView.xaml
    /// </summary>
    public partial class DisplayAccountsView : Window
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        public DisplayAccountsView(string accountTreeNumber)
        {
            InitializeComponent();
            _service = new ERPServices();

            // The tree number is fixed for the window's lifetime and is passed only to the view
            // model, which uses it for the search.
            _viewModel = new IndexViewModel(accountTreeNumber);
            DataContext = _viewModel;
            Loaded += async (s, e) => _viewModel.SearchAccountAsync();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedAccount != null)
            {
                // The details view receives just the account's id and name, packed into a
                // key/value pair.
                var display = new DisplayAccountDetailsView(new KeyValuePair()
                {
                    Key = _viewModel.SelectedAccount.Id,
                    Value = _viewModel.SelectedAccount.Name
                });
                display.Background = BackgroundHelper.GetImageBrush();
                display.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }

        private void ExchangeVoucherClick(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedAccount != null)
            {
                // The voucher form is given the account as id and name, plus the account's type,
                // as separate arguments.
                var currentAccount = new CustomModel()
                {
                    Id = _viewModel.SelectedAccount.Id,
                    Name = _viewModel.SelectedAccount.Name,
                };
                // A new plain Window wraps the voucher form so it can be shown centered and modal.
                // ShowDialog waits until that window closes.
                var parentWindow = new Window
                {
                    Title = TranslationSource.Instance["ExchangeVoucherWindowTitle"],
                    Content = new VoucherForm(VoucherType.Exchange, currentAccount,_viewModel.SelectedAccount.Type),
                    Background = BackgroundHelper.GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                parentWindow.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }

        private void ReciveVoucherClick(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedAccount != null)
            {
                // Built the same way as the exchange voucher. Only the VoucherType.Receive
                // argument and the receipt window title differ.
                var currentAccount = new CustomModel()
                {
                    Id = _viewModel.SelectedAccount.Id,
                    Name = _viewModel.SelectedAccount.Name,
                };
                var parentWindow = new Window
                {
                    Title = TranslationSource.Instance["ReceiptVoucherWindowTitle"],
                    Content = new VoucherForm(VoucherType.Receive, currentAccount, _viewModel.SelectedAccount.Type),
                    Background = BackgroundHelper.GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                parentWindow.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }
    }
}
