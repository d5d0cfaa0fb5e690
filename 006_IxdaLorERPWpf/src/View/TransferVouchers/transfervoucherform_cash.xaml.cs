/*
 * Cash variant of the transfer voucher entry form. It adds the discount box and an auto-complete
 * box for the target account: text typed there is pushed into the view model's
 * SearchTargetAccount, and Enter there moves focus onward once the box has finished its own key
 * handling. Account lookup buttons, the Enter handling for closed combo boxes and the two Loaded
 * handlers work as in the other entry form.
 */
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.TransferVouchers
{
    public partial class TransferVoucherForm_Cash : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        public TransferVoucherForm_Cash(VoucherType type)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, type);
            this.DataContext = _viewModel;
            // The setting's callback gets the search text from the auto-complete control and
            // stores it in SearchTargetAccount, which is how the view model learns what to search
            // for.
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s =>
            {
                _viewModel.SearchTargetAccount = s;
            });
            // Added with handledEventsToo so this handler still runs when the auto-complete
            // control has already marked the Enter key handled itself.
            AutoCompleter.AddHandler(
            PreviewKeyDownEvent,
            new KeyEventHandler(AutoCompleter_PreviewKeyDown),
            handledEventsToo: true);

            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();

            };
            // Runs after the load handler has reached its first await, so focus can land on
            // TxtValue before the view model's data has arrived.
            this.Loaded += (s, e) =>
            {
                SetTxtBarcodeFocus();
            };
        }

        private void SetTxtBarcodeFocus()
        {
            TxtValue.Focus();
        }

        /// <summary>
        /// Unlike the other entry form, this list also includes TxtDiscount.
        /// </summary>
        public List<object> GetControles()
        {
            return
            [
                TxtNumber,
                TxtValue,
                TxtDiscount,
            ];
        }

        private void BtnBank_Click(object sender, RoutedEventArgs e)
        {
            DisplayAccountsView displayAccounts = new DisplayAccountsView("10202");
            displayAccounts.Background = BackgroundHelper.GetImageBrush();
            displayAccounts.ShowDialog();
        }

        private void BtnCash_Click(object sender, RoutedEventArgs e)
        {
            DisplayAccountsView displayAccounts = new DisplayAccountsView("10201");
            displayAccounts.Background = BackgroundHelper.GetImageBrush();
            displayAccounts.ShowDialog();
        }

        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not ComboBox comboBox) return;

            // Enter with the drop-down open stays with the combo box; with it closed, focus moves
            // on and wraps around after the last control.
            if (e.Key == Key.Enter && !comboBox.IsDropDownOpen)
            {
                e.Handled = true;

                var request = new TraversalRequest(FocusNavigationDirection.Next)
                {
                    Wrapped = true
                };

                comboBox.MoveFocus(request);
            }
        }

        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In WPF, Key.Enter and Key.Return are the same key value, so only Enter gets past
            // this check.
            if (e.Key is not (Key.Enter or Key.Return))
                return;

            // ينتظر انتقال الفوكس الطبيعي أولاً
            Dispatcher.BeginInvoke(() =>
            {
                var request = new TraversalRequest(FocusNavigationDirection.Next)
                {
                    Wrapped = true
                };
                // The move is posted at Background priority so it runs after pending input and
                // layout work. Wrapped sends focus back to the first control when there is no next
                // one.
                AutoCompleter.MoveFocus(request);
            },
            System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
