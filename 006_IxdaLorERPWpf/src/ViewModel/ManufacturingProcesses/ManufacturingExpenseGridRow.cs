/*
 * Holds one expense line with its amount, payment type, payment method, paid amount and target
 * account. While the payment type is cash, PaidValue follows Value. IsTargetAccountRequired is
 * true only for Delayed payments.
 */
using IxdaLor.ERP.Core.Models.Enums;
using PurchaseInvoice = IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses
{
    public class ManufacturingExpenseGridRow : NotifyPropertyChanged
    {
        private KeyValuePair? _expense;
        public KeyValuePair? Expense { get => _expense; set { _expense = value; OnPropertyChange(); } }

        private decimal _value;
        public decimal Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChange();
                // Cash means paid in full: setting Value to 150 under cash also sets PaidValue to
                // 150.
                if (PaymentType == PurchaseInvoice.PaymentType.cash)
                    PaidValue = value;
            }
        }

        /// <summary>
        /// Starts as cash, so a new row's paid amount tracks its value from the first edit.
        /// </summary>
        private PurchaseInvoice.PaymentType _paymentType = PurchaseInvoice.PaymentType.cash;
        public PurchaseInvoice.PaymentType PaymentType
        {
            get => _paymentType;
            set
            {
                _paymentType = value;
                OnPropertyChange();
                // IsTargetAccountRequired depends on the payment type, so it is announced here.
                OnPropertyChange(nameof(IsTargetAccountRequired));
                // Switching to cash resets PaidValue to Value. Switching away keeps the current
                // paid amount until it is edited, so with Value 150 a move to Delayed still shows
                // 150 paid.
                if (value == PurchaseInvoice.PaymentType.cash)
                    PaidValue = Value;
            }
        }

        private KeyValuePair? _paymentMethod;
        public KeyValuePair? PaymentMethod { get => _paymentMethod; set { _paymentMethod = value; OnPropertyChange(); } }

        private decimal _paidValue;
        public decimal PaidValue { get => _paidValue; set { _paidValue = value; OnPropertyChange(); } }

        private KeyValuePair? _targetAccount;
        public KeyValuePair? TargetAccount { get => _targetAccount; set { _targetAccount = value; OnPropertyChange(); } }

        public bool IsTargetAccountRequired => PaymentType == PurchaseInvoice.PaymentType.Delayed;

        public string PaymentTypeText => PaymentType.DisplayName();
    }
}
