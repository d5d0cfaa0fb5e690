/*
 * Holds one account transfer for display, raising a change notification from every setter so bound
 * views refresh. Date and IsCancel also notify StrDate and StrIsCancel, because those two strings
 * are computed on each read rather than stored.
 */
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountTransfers
{
    public class AccountTransferGridRow : NotifyPropertyChanged
    {
        private int _number;
        private DateTime _date;
        private decimal _value;
        private string? _debitAccountName;
        private string? _creditAccountName;
        private bool _isCancel;

        /// <summary>
        /// Id is a plain auto-property and raises no notification, so a view bound to it is not
        /// refreshed when it is reassigned.
        /// </summary>
        public Guid Id { get; set; }
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(nameof(Number));
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange(nameof(Date));
                // StrDate is derived from Date on each read, so without this call a bound view
                // would keep showing the old date text.
                OnPropertyChange(nameof(StrDate));
            }
        }

        public decimal Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChange(nameof(Value));
            }
        }

        public string? DebitAccountName
        {
            get => _debitAccountName;
            set
            {
                _debitAccountName = value;
                OnPropertyChange(nameof(DebitAccountName));
            }
        }

        public string? CreditAccountName
        {
            get => _creditAccountName;
            set
            {
                _creditAccountName = value;
                OnPropertyChange(nameof(CreditAccountName));
            }
        }

        public bool IsCancel
        {
            get => _isCancel;
            set
            {
                _isCancel = value;
                OnPropertyChange(nameof(IsCancel));
                // StrIsCancel is chosen from IsCancel on each read, so it has to be re-announced
                // whenever the flag changes.
                OnPropertyChange(nameof(StrIsCancel));
            }
        }

        /// <summary>
        /// Custom format with a four-digit year and zero-padded month and day, so day 5 of month 3
        /// prints its month and day as "03-05".
        /// </summary>
        public string StrDate => Date.ToString("yyyy-MM-dd");
        /// <summary>
        /// The label comes from TranslationSource on every read, using one key for a cancelled
        /// transfer and another for an active one.
        /// </summary>
        public string StrIsCancel => IsCancel ? TranslationSource.Instance["AccountTransferCancelled"] : TranslationSource.Instance["AccountTransferActive"];
    }
}
