/*
 * Holds one account row from the paged search results. Each setter raises a notification only when
 * the new value differs from the stored one, so assigning the same value again causes no refresh.
 * Percentage is stored unrounded and returned rounded to 3 decimals.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport
{
    public class OtherCreditorGridRow : NotifyPropertyChanged
    {
        private decimal _debtor;
        private decimal _creditor;
        private string? _number;
        private string? _name;
        private decimal _balance;
        private decimal _percentage;
        /// <summary>
        /// A private auto-property serves as the backing store for Type. It is compared and
        /// assigned like the other fields.
        /// </summary>
        private AccountType _type { get; set; }

        private DateTime? _lastPaymentDate;
        private DateTime? _lastInvoiceDate;

        /// <summary>
        /// Id has no backing field and raises no notification when it is set.
        /// </summary>
        public Guid Id { get; set; }

        public decimal Debtor
        {
            get => _debtor;
            set
            {
                // Every setter in this class follows this pattern: the change is stored and
                // announced only when the value differs.
                if (_debtor != value)
                {
                    _debtor = value;
                    OnPropertyChange(nameof(Debtor));
                }
            }
        }

        public decimal Creditor
        {
            get => _creditor;
            set
            {
                if (_creditor != value)
                {
                    _creditor = value;
                    OnPropertyChange(nameof(Creditor));
                }
            }
        }

        public string? Number
        {
            get => _number;
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChange(nameof(Number));
                }
            }
        }

        public string? Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChange(nameof(Name));
                }
            }
        }

        public decimal Balance
        {
            get => _balance;
            set
            {
                if (_balance != value)
                {
                    _balance = value;
                    OnPropertyChange(nameof(Balance));
                }
            }
        }

        public decimal Percentage
        {
            // Rounding happens on read, using decimal.Round's default to-even rule. Stored
            // 12.34561 reads as 12.346. The setter compares unrounded values, so setting 12.34562
            // still raises a change even though the displayed value stays the same.
            get => decimal.Round(_percentage, 3);
            set
            {
                if (_percentage != value)
                {
                    _percentage = value;
                    OnPropertyChange(nameof(Percentage));
                }
            }
        }

        public AccountType Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChange(nameof(Type));
                }
            }
        }

        public DateTime? LastPaymentDate
        {
            get => _lastPaymentDate;
            set
            {
                // Nullable comparison: null against null is equal, while null against any date
                // counts as a change and is announced.
                if (_lastPaymentDate != value)
                {
                    _lastPaymentDate = value;
                    OnPropertyChange(nameof(LastPaymentDate));
                }
            }
        }

        public DateTime? LastInvoiceDate
        {
            get => _lastInvoiceDate;
            set
            {
                if (_lastInvoiceDate != value)
                {
                    _lastInvoiceDate = value;
                    OnPropertyChange(nameof(LastInvoiceDate));
                }
            }
        }
    }
}
