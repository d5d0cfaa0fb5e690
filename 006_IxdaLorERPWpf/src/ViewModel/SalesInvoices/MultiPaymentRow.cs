/*
 * Pairs a payment account's id and name with a decimal amount for one payment line. Each setter
 * raises a change notification through the base class so bound editors refresh.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    public class MultiPaymentRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        private Guid _paymentAccountId;
        private string? _paymentAccountName;
        private decimal _value;

        public Guid PaymentAccountId { get => _paymentAccountId; set { _paymentAccountId = value; OnPropertyChange(this); } }
        public string? PaymentAccountName { get =>_paymentAccountName; set {  _paymentAccountName = value; OnPropertyChange(this); } }
        public decimal Value { get => _value; set { _value = value; OnPropertyChange(this); } }
    }
}
