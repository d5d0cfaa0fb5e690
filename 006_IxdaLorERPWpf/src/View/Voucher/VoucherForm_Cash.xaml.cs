/*
 * Code-behind for a cash voucher entry form: it creates a FormViewModel for the given voucher
 * type, binds it as DataContext, and routes the autocomplete combo box's search text into the view
 * model's SearchTargetAccount. On Loaded it starts the view model's load without awaiting it and
 * puts focus on the value text box. Enter-key handlers move focus to the next control, wrapping
 * around at the end. The remaining buttons set SelectedTargetAccount from the clicked row and open
 * an account dialog or a per-account report tab, or open an account list dialog or the voucher
 * index tab.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Voucher
{
    /// <summary>
    /// Interaction logic for VoucherForm_Cash.xaml
    /// </summary>
    public partial class VoucherForm_Cash : UserControl, IWindow
    {
        /// <summary>
        /// Shared by the XAML bindings and the click handlers; the row buttons overwrite its
        /// SelectedTargetAccount before using it.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly ERPServices _service;
        /// <summary>
        /// Kept so the voucher index opened from this form starts filtered to the same type.
        /// </summary>
        private readonly VoucherType _voucherType;

        public VoucherForm_Cash(VoucherType type)
        {
            InitializeComponent();
            _voucherType = type;
            _service = new ERPServices();
            _viewModel = new FormViewModel(this, type);
            DataContext = _viewModel;

            // Each search string typed into the autocomplete box is written to the view model's
            // SearchTargetAccount.
            AutoCompleter.Setting = new IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting((s) => _viewModel.SearchTargetAccount = s);
            // Registered with handledEventsToo set to true, so Enter still reaches this handler
            // even when the combo box has already marked the key handled.
            AutoCompleter.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(AutoCompleter_PreviewKeyDown), true);

            // The load task is started but not awaited, so the focus handler registered below runs
            // before loading finishes.
            Loaded += (s, e) =>
            {
                _viewModel.LoadAsync().GetAwaiter();
            };

            Loaded += (s, e) => SetTxtBarcodeFocus();
        }

        private void SetTxtBarcodeFocus()
        {
            this.TxtValue.Focus();
        }

        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Queued at Background priority, so focus moves only after the current key
                // processing is complete; e.Handled is not set here, so the combo box still sees
                // the Enter.
                Dispatcher.BeginInvoke(() =>
                {
                    var request = new TraversalRequest(FocusNavigationDirection.Next);
                    // With wrapping, Enter on the last control in the tab order moves focus back
                    // to the first.
                    request.Wrapped = true;
                    AutoCompleter.MoveFocus(request);
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void PaymentAccountCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the drop-down is open, Enter is left to the combo box to commit the selection;
            // only Enter with the list closed advances focus.
            if (e.Key != Key.Enter || PaymentAccountCombo.IsDropDownOpen)
                return;

            // Marked handled so the combo box does not process this Enter as well.
            e.Handled = true;

            var request = new TraversalRequest(FocusNavigationDirection.Next);
            request.Wrapped = true;
            PaymentAccountCombo.MoveFocus(request);
        }

        private void BankCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || BankCombo.IsDropDownOpen)
                return;

            e.Handled = true;

            var request = new TraversalRequest(FocusNavigationDirection.Next);
            request.Wrapped = true;
            BankCombo.MoveFocus(request);
        }

        /// <summary>
        /// Builds a new list on each call, in the order number, value, discount.
        /// </summary>
        public List<object> GetControles()
        {
            var items = new List<object>
            {
                TxtNumber,
                TxtValue,
                TxtDiscount
            };

            return items;
        }

        private void BtnVoucherIndex_Click(object sender, RoutedEventArgs e)
        {
            TabHost.Open("VoucherIndex", new VoucherIndex(_voucherType), TranslationSource.Instance["ExchangeVouchersTabTitle"], true);
        }

        private void BtnBank_Click(object sender, RoutedEventArgs e)
        {
            // Same as the cash button except for the account code string passed to the dialog; the
            // dialog is modal.
            var window = new DisplayAccountsView("10202")
            {
                Background = BackgroundHelper.GetImageBrush()
            };
            window.ShowDialog();
        }

        private void BtnCash_Click(object sender, RoutedEventArgs e)
        {
            var window = new DisplayAccountsView("10201")
            {
                Background = BackgroundHelper.GetImageBrush()
            };
            window.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the row item; if it is not a CustomModel, the selection
            // becomes null and the message branch runs.
            var button = (Button)sender;
            _viewModel.SelectedTargetAccount = button.DataContext as CustomModel;

            if (_viewModel.SelectedTargetAccount != null)
            {
                var updatePurchase = new KeyValuePair
                {
                    Key = _viewModel.SelectedTargetAccount.Id,
                    Value = _viewModel.SelectedTargetAccount.Name
                };
                var window = new DisplayAccountDetailsView(updatePurchase)
                {
                    Background = BackgroundHelper.GetImageBrush()
                };
                window.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            _viewModel.SelectedTargetAccount = button.DataContext as CustomModel;
            if (_viewModel.SelectedTargetAccount != null)
            {
                // One tab per account: for example, account 42 gives the key
                // "CounterpartyReport:42", and a second click selects that tab instead of opening
                // a duplicate.
                var tabKey = $"CounterpartyReport:{_viewModel.SelectedTargetAccount.Id}";
                var vm = TabPanelViewModel.Current;
                // With no current tab panel, existingTab is null and a new tab is opened.
                var existingTab = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == tabKey);

                if (existingTab != null)
                {
                    vm.SelectedWorkspaceTab = existingTab;
                    return;
                }

                var purchaseReport = new KeyValuePair
                {
                    Key = _viewModel.SelectedTargetAccount.Id,
                    Value = _viewModel.SelectedTargetAccount.Name
                };
                var window = new SupplierReportIndex(purchaseReport)
                {
                    Background = BackgroundHelper.GetImageBrush()
                };

                // Opened under the same key that the lookup above searches for, so later clicks
                // find it.
                TabHost.Open(tabKey, window, TranslationSource.Instance["CounterpartyReportTabTitle"], true);
            }
            else
            {
                _service.DisplayMessage(Messages.SelectAccount);
            }
        }
    }
}
