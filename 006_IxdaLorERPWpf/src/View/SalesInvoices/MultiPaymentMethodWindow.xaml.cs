/*
 * Lets the user split an invoice's paid amount across several payment accounts, using an editable
 * grid of rows held in the view model's MultiPayments collection. Loading the window, adding or
 * removing a row, changing an account and editing a value each end in RefreshTotals. RefreshTotals
 * shows the sum and the remaining balance, and enables Confirm only when the rows exactly cover
 * PaidValue. Confirm hands the first row's account id to PaymentMethodCommand. The window closes
 * on Cancel or when the view model raises CreateInvoiceComplete.
 */
namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using IxdaLor.ERP.Core.Shared;
    using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
    // Multi payment window: grid based, with live sum & remaining balance computation
    public partial class MultiPaymentMethodWindow : Window
    {
        /// <summary>
        /// Holds the rows, the paid amount and the payment command; the grid reaches it through
        /// DataContext.
        /// </summary>
        private readonly IMultiPaymentSource _viewModel;

        public MultiPaymentMethodWindow(IMultiPaymentSource viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;

            // Load available payment methods
            Loaded += async (s, e) => await _viewModel.GetPaymentMethodAsync();

            _viewModel.CreateInvoiceComplete += OnCreateInvoiceComplete;

            // This second Loaded handler runs once the async handler above has started, so the row
            // guard and the first totals do not wait for payment methods to load; rows already in
            // the collection are kept.
            Loaded += (s, e) =>
            {
                // Guarantee at least one row
                if (_viewModel.MultiPayments.Count == 0)
                {
                    _viewModel.MultiPayments.Add(new MultiPaymentRow());
                }
                RefreshTotals();
            };
        }

        #region UI Event Handlers
        private void AddRow_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.MultiPayments.Add(new MultiPaymentRow());
            RefreshTotals();
        }

        private void RemoveRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.DataContext is MultiPaymentRow row)
            {
                _viewModel.MultiPayments.Remove(row);
                RefreshTotals();
            }
        }

        private void PaymentAccountCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo && combo.DataContext is MultiPaymentRow row)
            {
                // Only the display name is copied here, from the pair's Value; the account id that
                // RefreshTotals checks comes from the row itself.
                if (combo.SelectedItem is KeyValuePair keyValuePair)
                {
                    row.PaymentAccountName = keyValuePair.Value;
                }
                RefreshTotals();
            }
        }

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshTotals();
        }
        #endregion

        #region Totals Logic
        /// <summary>
        /// Recomputes the sum and remaining balance and gates Confirm; called after every row add,
        /// remove, account change and value edit, and once after load.
        /// </summary>
        private void RefreshTotals()
        {
            var sum = _viewModel.MultiPayments.Sum(p => p.Value);
            var remaining = _viewModel.PaidValue - sum;

            TxtSum.Text = sum.ToString("N3");
            TxtRemaining.Text = remaining.ToString("N3");

            // Example: PaidValue 100 with rows of 60 and 40 on two different accounts gives
            // remaining 0 and enables Confirm. Using one account twice, leaving an account
            // unselected, entering a zero value or leaving a gap above 0.001 keeps Confirm
            // disabled.
            bool canConfirm = _viewModel.MultiPayments.Count > 0
                              && _viewModel.MultiPayments.All(p => p.PaymentAccountId != Guid.Empty && p.Value > 0)
                              && _viewModel.MultiPayments.GroupBy(p => p.PaymentAccountId).All(g => g.Count() == 1)
                              && Math.Abs(remaining) <= 0.001m;

            ConfirmButton.IsEnabled = canConfirm;
        }
        #endregion

        #region Confirm / Cancel / Close
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Confirm is only enabled with at least one row, so index 0 exists when the button
            // fires.
            var firstAccount = _viewModel.MultiPayments[0].PaymentAccountId;
            if (_viewModel.PaymentMethodCommand.CanExecute(firstAccount))
            {
                _viewModel.PaymentMethodCommand.Execute(firstAccount);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The collection belongs to the view model, so clearing it here also drops the rows
            // for whoever opened this window.
            _viewModel.MultiPayments.Clear();
            Close();
        }

        private void OnCreateInvoiceComplete()
        {
            Close();
        }
        #endregion
    }
}
