/*
 * Holds one sales invoice as a row for a grid, with setters raising change notifications through
 * the base class so bound cells refresh. Display-only properties such as StrType, StrDate,
 * StatusText, IsReversed and IsDraft are computed on each read from stored values. The setters of
 * the values they depend on raise notifications under those computed names. The ids and the ship,
 * port and currency names are plain auto-properties that raise no notification.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    public class InvoiceGridRow : NotifyPropertyChanged
    {
        private int _number;
        private IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType _type;
        private bool _hasRecovered;
        private decimal _totalValue;
        private decimal _totalReduction;
        private decimal _netValue;
        private decimal _paidValue;
        private DateTime _date;
        private string _note;
        private string? _targetAccountName;
        private string? _paymentAccountName;
        private string? _userName;
        private string? _inventoryName;

        /// <summary>
        /// These auto-properties raise no notification, so a grid already showing them won't
        /// refresh when they change.
        /// </summary>
        public Guid Id { get; set; }
        public Guid? InventoryId { get; set; }
        public Guid? ShipId { get; set; }
        public string? ShipName { get; set; }
        public Guid? PortId { get; set; }
        public string? PortName { get; set; }
        public Guid? CurrencyId { get; set; }
        public string? CurrencyName { get; set; }
        public string? InventoryName { get => _inventoryName; set { _inventoryName = value; OnPropertyChange(this); } }
        public int Number { get => _number; set { _number = value; OnPropertyChange(this); } }
        public IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType Type
        {
            get { return _type; }
            // Notifies under StrType, the text the grid shows, because StrType has no setter of
            // its own to raise it.
            set { _type = value; OnPropertyChange(this, nameof(StrType)); }
        }
        public string StrType
        {
            // Recomputed from Type on every read, so the view only picks up a new value when a
            // StrType notification is raised.
            get { return Type.DisplayName(); }
        }
        /// <summary>
        /// Also notifies IsReversed and StatusText, both derived from Status, which would otherwise
        /// show stale values.
        /// </summary>
        public IxdaLor.ERP.Core.Models.Enums.SalesInvoice.SalesInvoiceStatus Status { get => _status; set { _status = value; OnPropertyChange(this); OnPropertyChange(this, nameof(IsReversed)); OnPropertyChange(this, nameof(StatusText)); } }
        /// <summary>
        /// New rows start Active, so IsReversed is false until Status is set.
        /// </summary>
        private IxdaLor.ERP.Core.Models.Enums.SalesInvoice.SalesInvoiceStatus _status = IxdaLor.ERP.Core.Models.Enums.SalesInvoice.SalesInvoiceStatus.Active;
        public bool IsReversed => Status == IxdaLor.ERP.Core.Models.Enums.SalesInvoice.SalesInvoiceStatus.Reversed;
        public bool IsCertified { get => _isCertified; set { _isCertified = value; OnPropertyChange(this); OnPropertyChange(this, nameof(IsDraft)); OnPropertyChange(this, nameof(StatusText)); } }
        /// <summary>
        /// New rows count as certified, so StatusText starts with the certified text rather than
        /// the draft text.
        /// </summary>
        private bool _isCertified = true;
        public bool IsDraft => !IsCertified;

        public string StatusText
        {
            get
            {
                // Drafts show the draft text whatever their Status; only certified rows tell
                // reversed from certified. For example, IsCertified false with Status Reversed
                // gives SalesInvoiceStatusDraft, while IsCertified true with Status Reversed gives
                // StatusCancelled.
                if (!IsDraft)
                    return IsReversed ? TranslationSource.Instance["StatusCancelled"]  : TranslationSource.Instance["SalesInvoiceStatusCertified"];
                return TranslationSource.Instance["SalesInvoiceStatusDraft"];
            }
        }
        public bool HasRecovered { get => _hasRecovered; set { _hasRecovered = value; OnPropertyChange(this); } }
        public decimal TotalValue { get => _totalValue; set { _totalValue = value; OnPropertyChange(this); } }

        public decimal TotalReduction { get => _totalReduction; set { _totalReduction = value; OnPropertyChange(this); } }
        public decimal NetValue { get => _netValue; set { _netValue = value; OnPropertyChange(this); } }
        public decimal PaidValue { get => _paidValue; set { _paidValue = value; OnPropertyChange(this); } }
        public DateTime Date
        {
            get { return _date; }
            // Notifies StrDate, the formatted string the grid binds to.
            set { _date = value; OnPropertyChange(this, nameof(StrDate)); }
        }
        public string StrDate
        {
            // ToShortDateString formats with the current culture's short date pattern.
            get { return Date.ToShortDateString(); }
        }
        public string? Note { get => _note; set { _note = value; OnPropertyChange(this, nameof(Note)); } }
        public string? TargetAccountName
        {
            get { return _targetAccountName; }
            set { _targetAccountName = value; OnPropertyChange(this, nameof(TargetAccountName)); }
        }
        public string? PaymentAccountName
        {
            get { return _paymentAccountName; }
            set { _paymentAccountName = value; OnPropertyChange(this, nameof(PaymentAccountName));   }
        }
        public string? UserName { get => _userName; set { _userName = value; OnPropertyChange(this, nameof(UserName)); } }
    }

}
