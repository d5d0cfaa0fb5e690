/*
 * A bindable summary row for one purchase invoice in a list grid. It holds the account, payment
 * method, numbers, totals, dates, status, notes and certification. Enum, date, number and flag
 * values have string companions, such as StrPaymentType, StrStatus, StrDate, StrPolicyNumber and
 * StrIsCertified, which are computed on read. For Type, Status, ExpectedArravalDate, PolicyNumber
 * and ExpectedExitDate, the setter raises a notice only under the string companion's name. A
 * binding to the string form therefore refreshes when they change. Unset dates and a zero policy
 * number are shown as a localized none label.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class PurchaseInvoiceGridRow : NotifyPropertyChanged
    {
        private string _accountName;
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                OnPropertyChange(this, "AccountName");
            }
        }
        private string _paymentMethod;
        public string PaymentMethod
        {
            get { return _paymentMethod; }
            set
            {
                _paymentMethod = value;
                OnPropertyChange(this, "PaymentMethod");
            }
        }
        private string _supplierInvoiceNumber;
        public string SupplierInvoiceNumber
        {
            get { return _supplierInvoiceNumber; }
            set
            {
                _supplierInvoiceNumber = value;
                OnPropertyChange(this, "SupplierInvoiceNumber");
            }
        }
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
        private decimal _totel;
        public decimal Totel
        {
            get { return _totel; }
            set
            {
                _totel = value;
                OnPropertyChange(this, "Totel");
            }
        }
        private DateTime _date;
        /// <summary>
        /// Backing field for Type, declared next to the date field.
        /// </summary>
        private PaymentType _type;
        public PaymentType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // Only StrPaymentType is notified, not Type.
                OnPropertyChange(this, "StrPaymentType");
            }
        }
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                // Date notifies both itself and StrDate, unlike the setters that notify only their
                // string companion.
                OnPropertyChange(this, "Date");
                OnPropertyChange(this, "StrDate");
            }
        }
        public string StrDate
        {
            get { return Date.ToShortDateString(); }
        }
        public string StrPaymentType
        {
            // The text comes from the DisplayName extension on the enum value; StrStatus below
            // reads Status the same way.
            get { return Type.DisplayName(); }
        }
        private Guid _id;
        public Guid Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChange(this, "Id");
            }
        }
        private InvoiceStatus _status;
        public InvoiceStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChange(this, "StrStatus");
            }
        }
        public string StrStatus
        {
            get { return Status.DisplayName(); }
        }
        private DateTime _expectedArravalDate;
        public DateTime ExpectedArravalDate
        {
            get { return _expectedArravalDate; }
            set
            {
                _expectedArravalDate = value;
                // Only StrExpectedArravalDate is notified, not ExpectedArravalDate.
                OnPropertyChange(this, "StrExpectedArravalDate");
            }
        }
        public string StrExpectedArravalDate
        {
            get
            {
                // default(DateTime) marks "no date". For example, a row whose arrival date was
                // never set shows the NoneLabelSpaced text, and any other date shows as a short
                // date in the current culture.
                if (ExpectedArravalDate != default(DateTime))
                {
                    return ExpectedArravalDate.ToShortDateString();
                }
                else
                {
                    return TranslationSource.Instance["NoneLabelSpaced"];
                }
            }
        }
        private int _policyNumber;

        public int PolicyNumber
        {
            get { return _policyNumber; }
            set { 
                    _policyNumber = value;
                    // Only StrPolicyNumber is notified, not PolicyNumber.
                    OnPropertyChange(this, "StrPolicyNumber");
                }
        }
        public string StrPolicyNumber
        {
            get
            {
                // Zero marks "no policy". For example, 0 shows the NoneLabelSpaced text and 125
                // shows "125"; any other value, negatives included, goes through ToString.
                if(PolicyNumber == 0)
                    return TranslationSource.Instance["NoneLabelSpaced"];

                return PolicyNumber.ToString();
            }
        }


        private DateTime _expectedExitDate;

        public DateTime ExpectedExitDate
        {
            get { return _expectedExitDate; }
            set {
                _expectedExitDate = value;
                // Only StrExpectedExitDate is notified, not ExpectedExitDate.
                OnPropertyChange(this, "StrExpectedExitDate");
            }
        }
        public string StrExpectedExitDate
        {
            get { 
                // The same default-date check as the arrival date: an unset exit date shows the
                // none label.
                if(ExpectedExitDate != default(DateTime))
                {
                    return ExpectedExitDate.ToShortDateString();
                }
                else
                {
                    return TranslationSource.Instance["NoneLabelSpaced"];
                }
            }

        }

        /// <summary>
        /// The IsExpectedArravalDate and IsExpectedExitDate flags are set on their own. Nothing in
        /// this class ties them to whether the matching date holds a value.
        /// </summary>
        private bool isExpectedArravalDate;

        public bool IsExpectedArravalDate
        {
            get { return isExpectedArravalDate; }
            set { 
                    isExpectedArravalDate = value;
                    OnPropertyChange(this, "IsExpectedArravalDate");
                }
        }

        private bool _isExpectedExitDate;
        public bool IsExpectedExitDate
        {
            get { return _isExpectedExitDate; }
            set {
                _isExpectedExitDate = value;
                OnPropertyChange(this, "IsExpectedExitDate"); 
                }
        }


        /// <summary>
        /// The exchange rate and the totals below it are stored as given, with no calculation
        /// between them in this class.
        /// </summary>
        private decimal _newExchangeRata;
        public decimal NewExchangeRata
        {
            get { return _newExchangeRata; }
            set
            {
                _newExchangeRata = value;
                OnPropertyChange(this, "NewExchangeRata");
            }
        }
        private decimal _totelLiby;
        public decimal TotelLiby
        {
            get { return _totelLiby; }
            set
            {
                _totelLiby = value;
                OnPropertyChange(this, "TotelLiby");
            }
        }
        private decimal _totelReduction;
        public decimal TotelReduction
        {
            get { return _totelReduction; }
            set
            {
                _totelReduction = value;
                OnPropertyChange(this, "TotelReduction");
            }
        }
        private decimal _totelExpenses;
        public decimal TotelExpenses
        {
            get { return _totelExpenses; }
            set
            {
                _totelExpenses = value;
                OnPropertyChange(this, "TotelExpenses");
            }
        }
        private decimal _paidValue;
        public decimal PaidValue
        {
            get { return _paidValue; }
            set
            {
                _paidValue = value;
                OnPropertyChange(this, "PaidValue");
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
        private string _classification;
        public string Classification
        {
            get { return _classification; }
            set
            {
                _classification = value;
                OnPropertyChange(this, "Classification");
            }
        }
        private string _inventoryName;
        public string InventoryName
        {
            get { return _inventoryName; }
            set
            {
                _inventoryName = value;
                OnPropertyChange(this, "InventoryName");
            }
        }
        /// <summary>
        /// The supplier's invoice date is held as a string, so it is shown exactly as supplied,
        /// without culture date formatting.
        /// </summary>
        private string _supplierInvoiceDate;
        public string SupplierInvoiceDate
        {
            get { return _supplierInvoiceDate; }
            set
            {
                _supplierInvoiceDate = value;
                OnPropertyChange(this, "SupplierInvoiceDate");
            }
        }
        private string _currencyName;
        public string CurrencyName
        {
            get { return _currencyName; }
            set
            {
                _currencyName = value;
                OnPropertyChange(this, "CurrencyName");
            }
        }
        private string _paymentAccountName;

        public string PaymentAccountName
        {
            get { return _paymentAccountName; }
            set { 
                _paymentAccountName = value;    
                OnPropertyChange(this , "PaymentAccountName"); 
                }
        }
        private bool _certified;

        public bool IsCertified
        {
            get { return _certified; }
            set { 
                _certified = value; 
                // Also notifies StrIsCertified, because its text depends on this flag.
                OnPropertyChange(this , "IsCertified");
                OnPropertyChange(this ,"StrIsCertified");
                }
        }

        public string StrIsCertified
        {
            get
            {
                // False reads the PurchaseInvoiceNotCertified key and true reads the
                // PurchaseInvoiceCertified key from the translation source.
                if (!IsCertified)
                    return TranslationSource.Instance["PurchaseInvoiceNotCertified"];
                else
                    return TranslationSource.Instance["PurchaseInvoiceCertified"];
            }
        }

    }
}
