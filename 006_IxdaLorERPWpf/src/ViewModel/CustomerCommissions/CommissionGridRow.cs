/*
 * Holds one commission row for the payout grid, with change notifications so edits refresh the
 * view. IndexViewModel sends the rows whose IsSelected is true, keyed by Id with their
 * SalesInvoiceNumber, and groups them by Account.Key.
 */
using IxdaLor.ERP.Core.Shared;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.CustomerCommissions
{
    public class CommissionGridRow : NotifyPropertyChanged
    {
        private int _salesInvoiceNumber;
        private KeyValuePair _account;
        private decimal _commissionValue;
        private bool _isSelected;

        public Guid Id { get; set; }
        public int SalesInvoiceNumber
        {
            get => _salesInvoiceNumber;
            set
            {
                _salesInvoiceNumber = value;
                OnPropertyChange(this, nameof(SalesInvoiceNumber));
            }
        }
        public KeyValuePair Account
        {
            get => _account;
            set
            {
                _account = value;
                // Raises the change for AccountName, the read-only text taken from Account.Value,
                // so the displayed name refreshes.
                OnPropertyChange(this, nameof(this.AccountName));
            }
        }
        public string AccountName => this.Account.Value;
        public decimal CommissionValue
        {
            get => _commissionValue;
            set
            {
                _commissionValue = value;
                OnPropertyChange(this, nameof(CommissionValue));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChange(this, nameof(IsSelected));
            }
        }
    }
}
