/*
 * Code-behind for a transfer voucher entry form hosted as a user control. It creates a
 * FormViewModel for the given voucher type, binds it as the DataContext and starts its load when
 * the control is loaded. The bank and cash buttons open account lookup dialogs. Enter in a closed
 * lookup combo box moves focus to the next control. GetControles exposes a fixed list of controls
 * through IWindow.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.TransferVouchers
{
    public partial class TransferVoucherForm : System.Windows.Controls.UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;
        private readonly KeyValuePair _account;
        private readonly AccountType _accountType;

        public TransferVoucherForm(Core.Models.Enums.Vouchers.VoucherType type)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, type);
            this.DataContext = _viewModel;

            // Loaded handlers run in the order they were added, and this one returns at its first
            // incomplete await, so the focus handler below can run before LoadAsync has finished.
            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();

            };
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
        /// Closes the tab host that contains this control.
        /// </summary>
        private void _viewModel_SuccessCreate()
        {
            TabHost.CloseHost(this);
        }

        public List<object> GetControles()
        {
            return
            [
                TxtNumber,
                TxtValue,

            ];
        }

        /// <summary>
        /// Opens the accounts dialog modally for a fixed code string, with the shared background
        /// brush; the cash button differs only in the code it passes.
        /// </summary>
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

            // While the drop-down is open, Enter is left to the combo box so it can pick an item.
            // Only when the drop-down is closed is the key marked handled and turned into a move
            // to the next control, wrapping to the first control after the last.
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



    }
}
