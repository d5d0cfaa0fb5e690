/*
 * Represents one row of a transfer voucher grid as bindable properties. Most setters store the
 * value and raise a notification under the property's own name. Date instead announces StrDate,
 * its short date text. IsCancel announces both itself and StrIsCancel, a localized status text
 * that is looked up on every read. Id and Type are auto-properties and raise no notification.
 */
using IxdaLor.ERP.Wpf.Localization;
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.TransferVouchers
{
    public class TransferVoucherGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// Id and Type raise no change notification, so a bound view sees only the values present
        /// when it first reads them.
        /// </summary>
        public Guid Id { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The setters do not compare the old and new values, so assigning the value a property
        /// already holds still raises a notification.
        /// </summary>
        private int _number;
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange(this, "Number");
            }
        }
        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                // The change is announced under the name StrDate, the derived text that views
                // display, and not under the name Date.
                OnPropertyChange(this, "StrDate");
            }
        }
        public string StrDate
        {
            // The text is computed on each read with the current culture's short date pattern, and
            // the time of day is dropped.
            get { return Date.ToShortDateString(); }
        }
        private decimal _value;
        public decimal Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChange(this, "Value");
            }
        }
        private decimal _discount;
        public decimal Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                OnPropertyChange(this, "Discount");
            }
        }
        private decimal _paid;
        public decimal Paid
        {
            get { return _paid; }
            set
            {
                _paid = value;
                OnPropertyChange(this, "Paid");
            }
        }
        private string _targetAccountName;
        public string TargetAccountName
        {
            get { return _targetAccountName; }
            set
            {
                _targetAccountName = value;
                OnPropertyChange(this, "TargetAccountName");
            }
        }
        private string _paymentAccountName;
        public string PaymentAccountName
        {
            get { return _paymentAccountName; }
            set
            {
                _paymentAccountName = value;
                OnPropertyChange(this, "PaymentAccountName");
            }
        }
        private string _note;
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChange(this, "Note");
            }
        }
        private string _checkNumber;
        public string CheckNumber
        {
            get { return _checkNumber; }
            set
            {
                _checkNumber = value;
                OnPropertyChange(this, "CheckNumber");
            }
        }
        private string _bankName;
        public string BankName
        {
            get { return _bankName; }
            set
            {
                _bankName = value;
                OnPropertyChange(this, "BankName");
            }
        }
        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChange(this, "UserName");
            }
        }
        private decimal _balance;
        public decimal Balance
        {
            get { return _balance; }
            set
            {
                _balance = value;
                OnPropertyChange(this, "Balance");
            }
        }
        private bool _isCancel;
        public bool IsCancel
        {
            get { return _isCancel; }
            set
            {
                _isCancel = value;
                OnPropertyChange(this, "IsCancel");
                // StrIsCancel has no setter of its own, so this second notification is what makes
                // views re-read the status text.
                OnPropertyChange(this, "StrIsCancel");
            }
        }
        public string StrIsCancel
        {
            // The status text is fetched from TranslationSource under the key "CancelledStatus" or
            // "NotCancelledStatus" each time it is read, so it follows the current translation
            // lookup.
            get { return IsCancel ? TranslationSource.Instance["CancelledStatus"] : TranslationSource.Instance["NotCancelledStatus"]; }
        }
    }
}
