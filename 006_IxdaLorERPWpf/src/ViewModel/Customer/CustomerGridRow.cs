/*
 * Holds one customer's data for a bound grid row. Each settable property keeps a backing field and
 * calls the base class's OnPropertyChange, so bound cells refresh when a value changes. The three
 * flags are displayed through read-only Str* strings computed by Translate, and their setters
 * raise the notification under those Str* names. The start date is displayed as a short-date
 * string.
 */
using System;
using IxdaLor.ERP.Wpf.Extentions.SharedExtensions;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class CustomerGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-property: changing Id raises no notification.
        /// </summary>
        public Guid Id { get; set; }

        private string _name;
        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChange(this, nameof(Name)); }
        }

        private decimal _allowedValue;
        public decimal AllowedValue
        {
            get => _allowedValue;
            set { _allowedValue = value; OnPropertyChange(this, nameof(AllowedValue)); }
        }

        private int _maximumPaymentPeriod;
        public int MaximumPaymentPeriod
        {
            get => _maximumPaymentPeriod;
            set { _maximumPaymentPeriod = value; OnPropertyChange(this, nameof(MaximumPaymentPeriod)); }
        }

        private int _number;
        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChange(this, nameof(Number)); }
        }

        private string _phoneNumber;
        public string PhoneNumber
        {
            get => _phoneNumber;
            set { _phoneNumber = value; OnPropertyChange(this, nameof(PhoneNumber)); }
        }
        private string _secondPhoneNumber;
        public string SecondPhoneNumber
        {
            get => _secondPhoneNumber;
            set { _secondPhoneNumber = value; OnPropertyChange(this, nameof(SecondPhoneNumber)); }
        }

        private bool _isVIP;
        public bool IsVIP
        {
            get => _isVIP;
            // The notification names the display property StrIsVIP, because the grid shows the
            // translated text computed from this flag.
            set { _isVIP = value; OnPropertyChange(this, "StrIsVIP"); }
        }

        /// <summary>
        /// Recomputed from IsVIP on every read through the Translate extension; it has no backing
        /// field of its own.
        /// </summary>
        public string StrIsVIP => this.IsVIP.Translate();

        private bool _isCompletedData;
        public bool IsCompletedData
        {
            get => _isCompletedData;
            // Same pattern as IsVIP: the setter notifies the translated StrIsCompletedData rather
            // than the flag itself.
            set { _isCompletedData = value; OnPropertyChange(this, "StrIsCompletedData"); }
        }
        public string StrIsCompletedData => IsCompletedData.Translate();

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set { _isActive = value; OnPropertyChange(this, "StrIsActive"); }
        }

        public string StrIsActive => this.IsActive.Translate();

        private string _email;
        public string Email
        {
            get => _email; set { _email = value; OnPropertyChange(this, nameof(Email)); }
        }

        private string _note;
        public string Note
        {
            get => _note; set { _note = value; OnPropertyChange(this, nameof(Note)); }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate; set { _startDate = value; OnPropertyChange(this, nameof(StartDate)); }
        }

        /// <summary>
        /// Formatted on every read with the current culture's short date pattern.
        /// </summary>
        public string StrStartDate => StartDate.ToShortDateString();
    }
}
