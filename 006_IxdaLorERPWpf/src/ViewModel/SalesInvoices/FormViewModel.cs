/*
 * Drives the sales-invoice form. It loads the cash customer, inventories and departments, then
 * builds detail rows from barcode, weight-barcode and name searches. It keeps row and invoice
 * totals in step and sends the result to the server through ERPServices and ERPApp. Rows added
 * while the form is uncertified are saved silently as a draft: the draft is created once, then
 * edited through the remembered _salesInvoceId. A payment-method or cash button then certifies
 * that draft, creates a new invoice, or edits an approved one, and each of these saves is checked
 * against IdempotentId. Totals flow from the rows to TotalValue, then the invoice reduction is
 * spread over the rows, then NetValue and PaidValue follow, so the calculation helpers must run in
 * that order.
 */
using IxdaLor.ERP.Core.Models.Inventorys;
using System;
using System.Linq;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Helpers.WhatsApp;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    /// <summary>
    /// Serves as the IMultiPaymentSource through MultiPayments and the sums derived from it.
    /// Whenever that collection holds any row, each create, draft and edit model built here gets a
    /// Payments list copied from it, in addition to the single PaymentAccountId argument.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged, IMultiPaymentSource
    {
        /// <summary>
        /// Created from the window in both constructors. Each server call opens an ERPApp with
        /// InitializeAsync inside a using block and reads the response after the block ends.
        /// Messages, confirmations and error logging also go through this object.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Optional list view behind this tab. It stays null when the form is built with the first
        /// constructor, so every refresh call below checks it for null before reloading the list.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;

        // Pay-from account for drafts on this sales invoice.
        // Seeded by LoadAsync from the default payment method. Not bound to UI — purely a server-call param.
        private Guid _defaultPaymentAccountId;

        /// <summary>
        /// Filled from the create, certify and edit responses just before SalesInvoiceReport is
        /// built from this view model. It is a plain auto-property and raises no change
        /// notification.
        /// </summary>
        public string PaymentAccountName { get; set; }
        /// <summary>
        /// Constructor for a brand-new invoice. _salesInvoceId stays Guid.Empty, so the first added
        /// row creates a fresh draft. EditCommand is not created here and stays null.
        /// HandelPaidValue runs last so that PaidValue and its enabled state match the configured
        /// default payment type.
        /// </summary>
        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            RemoveSalesDetailRowCommand = new RelayCommand(RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new RelayCommand(SafeCreateWithCashAsync, CanCreate);
            PaymentMethodCommand = new RelayCommand<Guid>(SafeCreateWithPaymentMethodAsync, CanCreate);
            // Each form starts with its own id. The save handlers compare the id captured at click
            // time with this value, and ClearAsync replaces it after each successful create.
            IdempotentId = Guid.NewGuid();
            HandelPaidValue();
        }
        /// <summary>
        /// Constructor for an invoice that already exists on the server. It only stores the id and
        /// the optional list view. The invoice data is loaded later by GetSalesInvoiceAsync, which
        /// reads the _salesInvoceId set here.
        /// </summary>
        public FormViewModel(Guid salesInvoceId, IWindow window, IndexViewModel indexViewModel = null)
        {
            _services = new ERPServices(window);
            _indexViewModel = indexViewModel;

            RemoveSalesDetailRowCommand = new RelayCommand(RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new RelayCommand(SafeCreateWithCashAsync, CanCreate);
            PaymentMethodCommand = new RelayCommand<Guid>(SafeCreateWithPaymentMethodAsync, CanCreate);
            EditCommand = new RelayCommand<Guid>(SafeEditAsync, CanCreate);
            _salesInvoceId = salesInvoceId;
            IdempotentId = Guid.NewGuid();
            HandelPaidValue();
        }

        /// <summary>
        /// Shared current user. It is used for the department check, the price-edit and create
        /// permissions, and the UserId copied into every model sent to the server.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Settings are copied into these readonly fields once, when the form is constructed. A
        /// setting changed later does not reach a form that is already open. Every input and edit
        /// model sent to the server carries these commission values.
        /// </summary>
        private readonly Guid _treasuryAccountId = ERPSettingProperty.TreasuryAccountId;
        private readonly decimal _directSellingCommission = ERPSettingProperty.DirectSellingCommission;
        private readonly decimal _ordersCommission = ERPSettingProperty.OrdersCommission;
        private readonly decimal _jumletAljumlaCommission = ERPSettingProperty.JumletAljumlaCommission;
        private readonly decimal _jumlaCommission = ERPSettingProperty.JumlaCommission;
        private readonly decimal _sectoralCommission = ERPSettingProperty.SectoralCommission;

        /// <summary>
        /// Guid.Empty means no server row exists yet for this form. The constructor,
        /// CreateUncertifiedAsync and CreateAsync (which resets it to Empty) set it. It decides
        /// between creating or editing a draft, and between CreateAsync and SetCertifiedAsync.
        /// </summary>
        public Guid _salesInvoceId = Guid.Empty;

        // Command
        public RelayCommand RemoveSalesDetailRowCommand { get; }
        /// <summary>
        /// CashCommand saves through the configured treasury account. PaymentMethodCommand and
        /// EditCommand receive the chosen payment account id as their parameter.
        /// </summary>
        public RelayCommand CashCommand { get; }
        public RelayCommand<Guid> PaymentMethodCommand { get; }
        public RelayCommand<Guid> EditCommand { get; }
        /// <summary>
        /// Token for one save attempt. Handlers capture it before calling SafeExcuteAsync, and the
        /// inner method does nothing if the two values differ, for example after ClearAsync has
        /// issued a new one.
        /// </summary>
        public Guid IdempotentId { get; private set; }

        // Multi payment
        public ObservableCollection<MultiPaymentRow> MultiPayments { get; } = new();
        /// <summary>
        /// Recomputed on every read. Adding or removing payment rows does not notify bindings of
        /// these derived values.
        /// </summary>
        public decimal MultiPaymentsSum => MultiPayments.Sum(p => p.Value);
        /// <summary>
        /// Example: PaidValue 500 with payment rows of 200 and 150 gives 500 - 350 = 150 still to
        /// be split.
        /// </summary>
        public decimal MultiPaymentsRemaining => PaidValue - MultiPaymentsSum;
        /// <summary>
        /// True as soon as one payment row exists. From then on, every save path attaches the rows
        /// as model.Payments.
        /// </summary>
        public bool IsMultiPaymentMode => MultiPayments.Count > 0;

        // Behavior
        public event Action PaymentMethodLoaded = () => { };
        /// <summary>
        /// These events start with empty handlers, so the raise helpers can call them without a
        /// null check. CloseFrom, further down, has no default handler and is checked for null
        /// before each use.
        /// </summary>
        protected virtual void OnPaymentMethodLoaded()
        {
            PaymentMethodLoaded();
        }
        public event Action RemoveSalesDetailRowComplete = () => { };
        protected virtual void OnRemoveSalesDetailRowComplete()
        {
            RemoveSalesDetailRowComplete();
        }
        public event Action CreateInvoiceComplete = () => { };
        protected virtual void OnCreateInvoiceComplete()
        {
            CreateInvoiceComplete();
        }
        /// <summary>
        /// Raised after an inventory is chosen, after search or stock failures, and after rows are
        /// added or replaced, so the view can return focus to the item box.
        /// </summary>
        public event Action SelectAndFoucsItemCmb = () => { };
        protected virtual void OnSelectAndFoucsItemCmb()
        {
            SelectAndFoucsItemCmb();
        }
        /// <summary>
        /// OnItemAdded is raised each time a non-null detail row becomes selected.
        /// OnSearchSelectedItemChange is raised when ChangeSelectedItem moves through the result
        /// list.
        /// </summary>
        public event EventHandler OnItemAdded = (s, e) => { };
        public event EventHandler OnSearchSelectedItemChange = (s, e) => { };
        /// <summary>
        /// Carries the matches, converted to key/value pairs, when one barcode finds several items.
        /// ItemRows is filled with the same matches first, so SetSelectedItem can look up the key
        /// that was picked.
        /// </summary>
        public event EventHandler<ObservableCollection<KeyValuePair>> OpenItemsSameBarcodeView = (s, e) => { };
        public event EventHandler OnEditeInvoiceSucceded = (s, e) => { };
        /// <summary>
        /// Raised with a null argument after a successful edit or certification of an existing
        /// invoice. It has no default handler, so callers check it for null.
        /// </summary>
        public event EventHandler CloseFrom;

        // Properties
        private ObservableCollection<KeyValuePair> _departmentRows = new();
        /// <summary>
        /// Filled in LoadAsync only for main-department users. For other users it stays empty.
        /// </summary>
        public ObservableCollection<KeyValuePair> DepartmentRows
        {
            get => _departmentRows;
            set { _departmentRows = value; OnPropertyChange(this, nameof(DepartmentRows)); }
        }
        private KeyValuePair _selectedDepartmentRow;
        public KeyValuePair SelectedDepartmentRow
        {
            get => _selectedDepartmentRow;
            set { _selectedDepartmentRow = value; OnPropertyChange(this, nameof(SelectedDepartmentRow)); }
        }
        /// <summary>
        /// Restricts DepartmentId selection to main-department users only.
        /// Departments own their own warehouses (Inventory.DepartmentId), so picking a department
        /// the user can't write to must be locked at the UI level. Sub-department users still
        /// record sales for themselves.
        /// </summary>
        public bool IsDepartmentVisible => _currentUser.IsMainDepartment;

        bool _isEditSalesPrice;
        /// <summary>
        /// The getter always returns whether the current user has the SalesInvoice_EditPrice
        /// permission. A value passed to the setter is stored in _isEditSalesPrice but never
        /// returned.
        /// </summary>
        public bool IsEditSalesPrice { get => _currentUser.HasPermission(EnumPermission.SalesInvoice_EditPrice); set => _isEditSalesPrice = value; }

        /// <summary>
        /// Set to true around code-driven assignments of SelectedTargetAccount, in load, restore
        /// and clear. While it is false, picking an account that has a DefaultSaleType overwrites
        /// SelectedType and, through it, PaidValue.
        /// </summary>
        bool _suppressAutoSaleType;

        /// <summary>
        /// Starts from the print setting. After each successful create, certification or edit, a
        /// true value builds a SalesInvoiceReport from this view model.
        /// </summary>
        bool _isPrint = ERPSettingProperty.PrintSalesInvoices;
        public bool IsPrint
        {
            get => _isPrint;
            set
            {
                _isPrint = value;
                OnPropertyChange(this, nameof(IsPrint));
            }
        }
        private bool _isEditProcess;
        /// <summary>
        /// While true, PaymentMethodCommand routes to EditAsync instead of
        /// CreateWithPaymentMethodAsync. VisibilityEditProcess is its negation and is notified
        /// together with it.
        /// </summary>
        public bool IsEditProcess
        {
            get => _isEditProcess;
            set
            {
                _isEditProcess = value;
                OnPropertyChange(this, nameof(IsEditProcess));
                OnPropertyChange(this, nameof(VisibilityEditProcess));
            }
        }
        public bool VisibilityEditProcess => !IsEditProcess;

        bool _certified;
        /// <summary>
        /// IsDraft and InvoiceHeaderDisplay are derived from this flag, so the setter also notifies
        /// them.
        /// </summary>
        public bool Certified
        {
            get => _certified;
            set
            {
                _certified = value;
                OnPropertyChange(this, nameof(Certified));
                OnPropertyChange(this, nameof(IsDraft));
                OnPropertyChange(this, nameof(InvoiceHeaderDisplay));
            }
        }

        // Two-state lifecycle. True = sitting as an isCertified=false draft: not yet given
        // a Number, not subtracted from inventory, not an actual sale. False = approved sale.
        public bool IsDraft => !Certified;
        // Tab header text. Draft → "فاتورة مبيعات غير معتمدة" (no number assigned
        // yet). Approved with a Number → "فاتورة مبيعات رقم: 1234". Two-branch so the
        // draft state never displays "رقم 0".
        public string InvoiceHeaderDisplay
        {
            // CreateAsync sets Certified to true for the report, then back to false with Number 0
            // after clearing. The tab therefore returns to the draft header for the next invoice.
            get => (Certified && Number > 0)
                ? string.Format(Localization.TranslationSource.Instance["InvoiceNumberHeaderFormat"], Number)
                : Localization.TranslationSource.Instance["DraftNotApprovedHeader"];
        }

        /// <summary>
        /// Invoice as loaded by GetSalesInvoiceAsync. EditAsync takes the target account from this
        /// object rather than from SelectedTargetAccount, so the edit request keeps the account the
        /// invoice was loaded with.
        /// </summary>
        IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel _invoice;

        /// <summary>
        /// Set to false while a save request is in flight. The finally blocks of the save methods
        /// set it back to true.
        /// </summary>
        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange(this, nameof(CanExcute));
            }
        }

        bool _isMeasureUnitEditQuantityVisbilty;
        /// <summary>
        /// Setting this notifies both itself and its negation. SetVisibiltyEditQuantity sets it
        /// from the selected row's unit.
        /// </summary>
        public bool IsMeasureUnitEditQuantityVisbilty
        {
            get => _isMeasureUnitEditQuantityVisbilty;
            set { _isMeasureUnitEditQuantityVisbilty = value; OnPropertyChange(this, nameof(IsMeasureUnitEditQuantityVisbilty)); OnPropertyChange(this, nameof(IsNotMeasureUnitEditQuantityVisbilty)); }
        }
        bool _isNotMeasureUnitEditQuantityVisbilty;
        /// <summary>
        /// The getter is always the negation of IsMeasureUnitEditQuantityVisbilty. Its setter
        /// stores a field the getter does not read, and only raises the notification.
        /// </summary>
        public bool IsNotMeasureUnitEditQuantityVisbilty
        {
            get => !IsMeasureUnitEditQuantityVisbilty;
            set { _isNotMeasureUnitEditQuantityVisbilty = value; OnPropertyChange(this, nameof(IsNotMeasureUnitEditQuantityVisbilty)); }
        }

        bool _canExcute = true;

        ObservableCollection<KeyValuePair> _paymentAccounts = new();
        ObservableCollection<KeyValuePair> _paymentMethodAccounts = new();
        ObservableCollection<CustomerAccountModel> _targetAccounts = new();
        ObservableCollection<CustomerAccountModel> _marketerAccounts = new();
        ObservableCollection<SalesModel> _itemRows = new();
        ObservableCollection<InputDetailGridRow> _salesDetailRows = new();
        ObservableCollection<InvSalesModel> _inventories = new();
        /// <summary>
        /// Barcode search is the default mode. The SelectedProductSearch setter switches which
        /// input is visible.
        /// </summary>
        private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
        private bool _cmbBarcodeVisibility = true;
        private bool _isDecimalAllowed;

        /// <summary>
        /// Default payment type comes from a numeric setting cast to PaymentType.
        /// </summary>
        private PaymentType _selectedType = (PaymentType)ERPSettingProperty.SalesPaymentType;
        /// <summary>
        /// Taken when the form is built, and taken again on each ClearAsync.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private decimal _totalValue;
        private decimal _totalReduction;
        private decimal _paidValue;
        private string _note;
        private CustomerAccountModel _selectedTargetAccount;
        private CustomerAccountModel _cashCustomer;
        private CustomerAccountModel _selectedMarketerAccount;
        private bool _isMarketerVisible;
        private string _searchTargetAccount;
        private string _searchMarketerAccount;
        private SalesModel _selectedItem;
        private bool _isListBoxVisible;
        private InputDetailGridRow _selectedSalesDetail;
        private decimal _invoiceReduction;
        private decimal _netValue;
        private decimal _newQuantity;
        private decimal _newPrice;
        private decimal _newDiscount;
        private bool _isPaidValueEnable;
        private decimal _invoiceReductionPercentage;
        private bool _cmbNameVisibility;
        private InvSalesModel _selectedInventory;
        /// <summary>
        /// Piece stock of the selected detail row, filled by GetItemAvailableQuantityAsync. The
        /// getter trims it with TrimDecimal before returning it.
        /// </summary>
        private decimal _piceAvailableQuantity;
        private int _boxAvailableQuantity;
        private bool _isInventorySelected;
        private bool _canChangeInventory = true;
        private string _searchItemName;
        private bool _canDisplayItems;
        private bool _includeZeroQuantities;
        private bool _includeSpace;
        private bool _anyWord;
        private bool _isSearching;
        /// <summary>
        /// Backing value for ItemsCount. It is public, so it can be read or written without a
        /// change notification.
        /// </summary>
        public int itemsCount;

        /// <summary>
        /// Each of the three search-option setters reruns the name search when there is search
        /// text, and otherwise empties the result list. The search is started without being
        /// awaited: calling GetAwaiter does not wait. AdvancedSearchItemAsync catches and logs its
        /// own exceptions.
        /// </summary>
        public bool IncludeZeroQuantities
        {
            get => _includeZeroQuantities;
            set
            {
                _includeZeroQuantities = value;
                OnPropertyChange(this, nameof(IncludeZeroQuantities));
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                    AdvancedSearchItemAsync().GetAwaiter();
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                // The new value is written back to the shared setting on every change.
                ERPSettingProperty.SalesSearchIncludeZeroQuantity = value;
            }
        }
        /// <summary>
        /// Same pattern as IncludeZeroQuantities, for the include-space option.
        /// </summary>
        public bool IncludeSpace
        {
            get => _includeSpace;
            set
            {
                _includeSpace = value;
                OnPropertyChange(this, nameof(IncludeSpace));
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                    AdvancedSearchItemAsync().GetAwaiter();
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchIncludeSpace = value;
            }
        }
        /// <summary>
        /// Same pattern as IncludeZeroQuantities, for the any-word option.
        /// </summary>
        public bool AnyWord
        {
            get => _anyWord;
            set
            {
                _anyWord = value;
                OnPropertyChange(this, nameof(AnyWord));
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                    AdvancedSearchItemAsync().GetAwaiter();
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchAnyWord = value;
            }
        }
        /// <summary>
        /// The setter ignores the value it is given and copies ItemRows.Count instead. Any
        /// assignment therefore simply refreshes the count.
        /// </summary>
        public int ItemsCount
        {
            get => itemsCount;
            set
            {
                itemsCount = ItemRows.Count;
                OnPropertyChange(this, nameof(ItemsCount));
            }
        }
        public int Number { get; set; }
        /// <summary>
        /// Changing the type reapplies the paid-value rule. Delayed unlocks PaidValue and sets it
        /// to 0; any other type locks it and sets it to NetValue.
        /// </summary>
        public PaymentType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                OnPropertyChange(this, nameof(SelectedType));
                HandelPaidValue();
            }
        }
        /// <summary>
        /// Rounded to 4 decimals, for example 10.123456 becomes 10.1235. The setter then calls
        /// OnTotalValueChange.
        /// </summary>
        public decimal TotalValue
        {
            get => _totalValue;
            set
            {
                _totalValue = decimal.Round(value, 4);
                OnPropertyChange(this, nameof(TotalValue));
                OnTotalValueChange();
            }
        }
        /// <summary>
        /// The absolute value is stored, so an assignment of -5 becomes 5, rounded to 4 decimals.
        /// </summary>
        public decimal TotalReduction
        {
            get => _totalReduction;
            set
            {
                _totalReduction = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(this, nameof(TotalReduction));
            }
        }
        /// <summary>
        /// For cash, or whenever the net is 0, PaidValue follows NetValue. Example: a delayed
        /// invoice with 40 paid keeps 40 while the net changes, but if the net drops to 0 then
        /// PaidValue becomes 0.
        /// </summary>
        public decimal NetValue
        {
            get => _netValue;
            set
            {
                _netValue = decimal.Round(value, 4);
                OnPropertyChange(this, nameof(NetValue));
                if (SelectedType == PaymentType.cash || NetValue == 0)
                    PaidValue = NetValue;
            }
        }
        /// <summary>
        /// Rounded to 4 decimals. CreateAsync and the edit paths reject a value below 0 or above
        /// NetValue.
        /// </summary>
        public decimal PaidValue
        {
            get => _paidValue;
            set
            {
                _paidValue = decimal.Round(value, 4);
                OnPropertyChange(this, nameof(PaidValue));
            }
        }
        public bool IsPaidValueEnable
        {
            get => _isPaidValueEnable;
            set { _isPaidValueEnable = value; OnPropertyChange(this, nameof(IsPaidValueEnable)); }
        }
        public DateTime Date
        {
            get => _date;
            set { _date = value; OnPropertyChange(this, nameof(Date)); }
        }
        public string Note
        {
            get => _note;
            set { _note = value; OnPropertyChange(this, nameof(Note)); }
        }
        /// <summary>
        /// Assigning the percentage directly only stores it. The InvoiceReduction setter keeps it
        /// in step by computing it from the amount.
        /// </summary>
        public decimal InvoiceReductionPercentage
        {
            get => _invoiceReductionPercentage;
            set { _invoiceReductionPercentage = value; OnPropertyChange(this, nameof(InvoiceReductionPercentage)); }
        }
        /// <summary>
        /// An amount, stored as an absolute value. While TotalValue is 0 it is forced to 0.
        /// Example: TotalValue 200 and an assigned 30 give 15 percent. OnInvoiceReductionChange
        /// then spreads the amount over the rows and recomputes TotalReduction and NetValue.
        /// </summary>
        public decimal InvoiceReduction
        {
            get => _invoiceReduction;
            set
            {
                _invoiceReduction = TotalValue != 0 ? decimal.Round(Math.Abs(value), 4) : 0.000m;
                OnPropertyChange(this, nameof(InvoiceReduction));
                // The backing field is set directly, which avoids the public setter; that setter
                // does not recompute the amount anyway.
                _invoiceReductionPercentage = TotalValue != 0 ? _invoiceReduction / TotalValue * 100 : 0.000m;
                OnPropertyChange(this, nameof(InvoiceReductionPercentage));
                OnInvoiceReductionChange();
            }
        }
        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get => _paymentAccounts;
            set { _paymentAccounts = value; OnPropertyChange(this, nameof(PaymentAccounts)); }
        }
        public ObservableCollection<KeyValuePair> PaymentMethodAccounts
        {
            get => _paymentMethodAccounts;
            set { _paymentMethodAccounts = value; OnPropertyChange(this, nameof(PaymentMethodAccounts)); }
        }
        public ObservableCollection<CustomerAccountModel> TargetAccounts
        {
            get => _targetAccounts;
            set { _targetAccounts = value; OnPropertyChange(this, nameof(TargetAccounts)); }
        }
        /// <summary>
        /// Distributors and customers show the marketer picker. For any other account type the
        /// picker is hidden and its list is emptied. A null account changes nothing beyond the
        /// notification.
        /// </summary>
        public CustomerAccountModel SelectedTargetAccount
        {
            get => _selectedTargetAccount;
            set
            {
                _selectedTargetAccount = value;
                OnPropertyChange(this, nameof(SelectedTargetAccount));
                if (SelectedTargetAccount is not null)
                {
                    if (SelectedTargetAccount.Type == AccountType.Distributor || SelectedTargetAccount.Type == AccountType.Customer)
                        IsMarketerVisible = true;
                    else
                    {
                        IsMarketerVisible = false;
                        MarketerAccounts.Clear();
                    }
                    // A DefaultSaleType changes SelectedType, which in turn resets PaidValue
                    // through HandelPaidValue.
                    if (!_suppressAutoSaleType && SelectedTargetAccount.DefaultSaleType.HasValue)
                        SelectedType = SelectedTargetAccount.DefaultSaleType.Value;
                }
            }
        }
        public ObservableCollection<CustomerAccountModel> MarketerAccounts
        {
            get => _marketerAccounts;
            set { _marketerAccounts = value; OnPropertyChange(this, nameof(MarketerAccounts)); }
        }
        public CustomerAccountModel SelectedMarketerAccount
        {
            get => _selectedMarketerAccount;
            set { _selectedMarketerAccount = value; OnPropertyChange(this, nameof(SelectedMarketerAccount)); }
        }
        public bool IsMarketerVisible
        {
            get => _isMarketerVisible;
            set { _isMarketerVisible = value; OnPropertyChange(this, nameof(IsMarketerVisible)); }
        }
        public ObservableCollection<InvSalesModel> Inventories
        {
            get => _inventories;
            set { _inventories = value; OnPropertyChange(this, nameof(Inventories)); }
        }
        /// <summary>
        /// A non-null inventory marks the form ready for item entry and asks the view to focus the
        /// item box. Clearing it marks the form not ready.
        /// </summary>
        public InvSalesModel SelectedInventory
        {
            get => _selectedInventory;
            set
            {
                _selectedInventory = value;
                OnPropertyChange(this, nameof(SelectedInventory));
                if (SelectedInventory is not null)
                {
                    IsInventorySelected = true;
                    OnSelectAndFoucsItemCmb();
                    return;
                }
                IsInventorySelected = false;
            }
        }
        public bool CanChangeInventory
        {
            get => _canChangeInventory;
            set { _canChangeInventory = value; OnPropertyChange(this, nameof(CanChangeInventory)); }
        }
        public decimal PiceAvailableQuantity
        {
            get => _piceAvailableQuantity.TrimDecimal();
            set { _piceAvailableQuantity = value; OnPropertyChange(this, nameof(PiceAvailableQuantity)); }
        }
        public int BoxAvailableQuantity
        {
            get => _boxAvailableQuantity;
            set { _boxAvailableQuantity = value; OnPropertyChange(this, nameof(BoxAvailableQuantity)); }
        }
        public ObservableCollection<InputDetailGridRow> SalesDetailRows
        {
            get => _salesDetailRows;
            set { _salesDetailRows = value; OnPropertyChange(this, nameof(SalesDetailRows)); }
        }
        /// <summary>
        /// Selecting a row copies its quantity, price and reduction into the editing fields, then
        /// fetches that item's stock without awaiting. Selecting null resets the cached stock
        /// values through ClearItemQuantity.
        /// </summary>
        public InputDetailGridRow SelectedSalesDetail
        {
            get => _selectedSalesDetail;
            set
            {
                _selectedSalesDetail = value;
                OnPropertyChange(this, nameof(SelectedSalesDetail));
                if (SelectedSalesDetail is not null)
                {
                    NewQuantity = SelectedSalesDetail.Quantity;
                    // Decimal quantities are refused only for the unit whose name equals this
                    // fixed string; every other unit allows them.
                    IsDecimalAllowed = SelectedSalesDetail.MeasureUnit.Value != "قطعة";
                    // The editor shows the price rounded to 3 decimals, for example 12.34567
                    // becomes 12.346. OnNewPriceChange writes NewPrice back, so committing an edit
                    // keeps the rounded value.
                    NewPrice = decimal.Round(SelectedSalesDetail.Price, 3);
                    NewReduction = SelectedSalesDetail.Reduction;
                    OnItemAdded?.Invoke(this, null);
                    OnSelectedSalesDetailChange().GetAwaiter();
                    return;
                }
                ClearItemQuantity().GetAwaiter();
            }
        }
        public ObservableCollection<SalesModel> ItemRows
        {
            get => _itemRows;
            set { _itemRows = value; OnPropertyChange(this, nameof(ItemRows)); }
        }
        public SalesModel SelectedItem
        {
            get => _selectedItem;
            set { _selectedItem = value; OnPropertyChange(this, nameof(SelectedItem)); }
        }
        public bool IsListBoxVisible
        {
            get => _isListBoxVisible;
            set { _isListBoxVisible = value; OnPropertyChange(this, nameof(IsListBoxVisible)); }
        }
        public bool IsInventorySelected
        {
            get => _isInventorySelected;
            set { _isInventorySelected = value; OnPropertyChange(this, nameof(IsInventorySelected)); }
        }
        public bool CanDisplayItems
        {
            get => _canDisplayItems;
            set { _canDisplayItems = value; OnPropertyChange(this, nameof(CanDisplayItems)); }
        }
        public bool IsSearching
        {
            get => _isSearching;
            set { _isSearching = value; OnPropertyChange(this, nameof(IsSearching)); }
        }
        /// <summary>
        /// Non-blank text starts an account search without awaiting it. Blank text leaves the
        /// previous results in place.
        /// </summary>
        public string SearchTargetAccount
        {
            get => _searchTargetAccount;
            set
            {
                _searchTargetAccount = value;
                OnPropertyChange(this, nameof(SearchTargetAccount));
                if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
                    OnSearchTargetAccountChange().GetAwaiter();
            }
        }
        /// <summary>
        /// Same pattern as SearchTargetAccount, for marketer accounts.
        /// </summary>
        public string SearchMarketerAccount
        {
            get => _searchMarketerAccount;
            set
            {
                _searchMarketerAccount = value;
                OnPropertyChange(this, nameof(SearchMarketerAccount));
                if (!string.IsNullOrWhiteSpace(SearchMarketerAccount))
                    OnSearchMarketerAccountChange().GetAwaiter();
            }
        }
        /// <summary>
        /// Text made only of digits starts no name search and empties the result list, as blank
        /// text does. GetItemByBarCodeAsync reads the same text for barcode lookups. Example:
        /// "12345" starts no search here, while "milk 1" does.
        /// </summary>
        public string SearchItemName
        {
            get => _searchItemName;
            set
            {
                _searchItemName = value;
                OnPropertyChange(this, nameof(SearchItemName));
                if (!string.IsNullOrWhiteSpace(_searchItemName) && !_searchItemName.All(char.IsDigit))
                {
                    AdvancedSearchItemAsync().GetAwaiter();
                    return;
                }
                ItemRows.Clear();
                CanDisplayItems = false;
            }
        }
        /// <summary>
        /// SelectedProductSearch raises no change notification for itself. Both branches flip the
        /// two input visibilities and raise CreateInvoiceComplete.
        /// </summary>
        public ProductSearch SelectedProductSearch
        {
            get => _selectedProductSearch;
            set
            {
                _selectedProductSearch = value;
                if (SelectedProductSearch == ProductSearch.ByBarcode)
                {
                    CmbBarcodeVisibility = true;
                    CmbNameVisibility = false;
                    OnCreateInvoiceComplete();
                    return;
                }
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
                OnCreateInvoiceComplete();
            }
        }
        public bool CmbBarcodeVisibility
        {
            get => _cmbBarcodeVisibility;
            set { _cmbBarcodeVisibility = value; OnPropertyChange(this, nameof(CmbBarcodeVisibility)); }
        }
        public bool CmbNameVisibility
        {
            get => _cmbNameVisibility;
            set { _cmbNameVisibility = value; OnPropertyChange(this, nameof(CmbNameVisibility)); }
        }
        public decimal NewQuantity
        {
            get => _newQuantity;
            set { _newQuantity = value; OnPropertyChange(this, nameof(NewQuantity)); }
        }
        public bool IsDecimalAllowed
        {
            get => _isDecimalAllowed;
            set { _isDecimalAllowed = value; OnPropertyChange(this, nameof(IsDecimalAllowed)); }
        }
        public decimal NewPrice
        {
            get => _newPrice;
            set { _newPrice = Math.Abs(value); OnPropertyChange(this, nameof(NewPrice)); }
        }
        public decimal NewReduction
        {
            get => _newDiscount;
            set { _newDiscount = value; OnPropertyChange(this, nameof(NewReduction)); }
        }
        /// <summary>
        /// The getter reads whether a session id is active. Assigning any value only raises the
        /// notification, which makes bindings read the session state again.
        /// </summary>
        public bool IsWindowEnable
        {
            get => ERPSettingProperty.ActiveSessionId != Guid.Empty;
            set => OnPropertyChange(this, nameof(IsWindowEnable));
        }

        /// <summary>
        /// Prepares a new form. It fetches the preload data, and the departments for
        /// main-department users, in one ERPApp scope. It then seeds the cash customer, the default
        /// payment account, the inventories and the default inventory. Without an open session it
        /// returns silently.
        /// </summary>
        public async Task LoadAsync()
        {
            if (!_services.IsSessionOpen()) return;

            try
            {
                Response<PreLoadModel> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.LoadAsync();
                    // A department list that fails to load is ignored. The form still loads with
                    // an empty department list.
                    if (_currentUser.IsMainDepartment)
                    {
                        var departmentsResponse = await app.Department.IndexAsync();
                        if (departmentsResponse.IsValid)
                            DepartmentRows.Replace(departmentsResponse.Model);
                    }
                }

                // The preload response is checked only after the ERPApp scope has been disposed.
                // Nothing below runs if it is invalid.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                _cashCustomer = response.Model.CashCustomer;
                TargetAccounts = new ObservableCollection<CustomerAccountModel> { _cashCustomer };
                // Suppression keeps the cash customer's DefaultSaleType from replacing the
                // configured default payment type.
                _suppressAutoSaleType = true;
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                _suppressAutoSaleType = false;
                // With no default payment method, this stays Guid.Empty, and draft creation falls
                // back to the treasury account.
                _defaultPaymentAccountId = response.Model.DefaultPaymentMethod?.Key ?? Guid.Empty;
                Inventories = new ObservableCollection<InvSalesModel>(response.Model.Inventories);
                // The inventory flagged IsDefault is chosen. If none is flagged, nothing is
                // selected and IsInventorySelected stays false.
                SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();
                // On a fresh form the row list is empty, so this assigns null and resets the
                // cached stock values.
                SelectedSalesDetail = SalesDetailRows.LastOrDefault();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / LoadAsync", null, ex);
            }
        }

        /// <summary>
        /// Restores a saved invoice into this already-constructed form. Certified flows from
        /// the loaded model's IsCertified so a draft loads back as a draft.
        /// </summary>
        public async Task GetSalesInvoiceAsync()
        {

            // Guard: don't call the server until login has opened a session.
            if (!_services.IsSessionOpen()) return;

            // Preload data and the invoice are fetched in the same ERPApp scope, then each
            // response is checked in turn. Either invalid response shows its message and leaves
            // the form unchanged.
            try
            {
                ERPApp app;
                Response<PreLoadModel> response;
                Response<IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel> salesInvoceResponse;

                using (app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.LoadAsync();
                    salesInvoceResponse = await app.SalesInvoices.GetSalesInvoiceAsync(_salesInvoceId);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                if (!salesInvoceResponse.IsValid)
                {
                    _services.DisplayMessage(salesInvoceResponse);
                    return;
                }

                _invoice = salesInvoceResponse.Model;
                IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel extendOutput = salesInvoceResponse.Model;

                // Initialize Properties
                Certified = extendOutput.IsCertified;
                // Certified is set before Number so the header is recomputed from the loaded
                // state. A draft that already carries a Number still shows the draft header.
                Number = extendOutput.Number;
                Inventories = new ObservableCollection<InvSalesModel>(response.Model.Inventories);
                SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();
                // The saved type is applied before the account. Together with the suppression
                // below, this keeps the account's DefaultSaleType from replacing it.
                SelectedType = extendOutput.SelectedType;
                Date = extendOutput.Date;
                Note = extendOutput.Note;
                TargetAccounts = new ObservableCollection<CustomerAccountModel> { extendOutput.SelectedTargetAccount };
                _suppressAutoSaleType = true;
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                _suppressAutoSaleType = false;
                if (extendOutput.SelectedMarketerAccount is not null)
                {
                    MarketerAccounts = new ObservableCollection<CustomerAccountModel> { extendOutput.SelectedMarketerAccount };
                    SelectedMarketerAccount = MarketerAccounts.FirstOrDefault();
                }

                // The order matters. The NetValue setter may copy NetValue into PaidValue for cash
                // invoices, so the saved PaidValue is assigned afterwards and wins.
                TotalValue = extendOutput.TotalValue;
                TotalReduction = extendOutput.TotalReduction;
                NetValue = extendOutput.NetValue;
                PaidValue = extendOutput.PaidValue;
                // Each saved detail becomes a grid row carrying its Id. Later recalculations use
                // that Id to record the row in _editedInvoiceDetails.
                SalesDetailRows = new ObservableCollection<InputDetailGridRow>(extendOutput.InvoiceDetails.Select(sd => new InputDetailGridRow
                {
                    Id = sd.Id,
                    Item = sd.Item,
                    MeasureUnites = sd.MeasureUnites,
                    MeasureUnit = new KeyValuePair { Key = sd.MeasureUnit.Key, Value = sd.MeasureUnit.Value },
                    Quantity = sd.Quantity,
                    Price = sd.Price,
                    TotalPrice = sd.TotalPrice,
                    Reduction = sd.Reduction,
                    InvoicePercentageReduction = sd.InvoicePercentageReduction,
                    NetValue = sd.NetValue,
                }).ToList());
                // Selecting the last row fills the editors and fetches its stock.
                SelectedSalesDetail = SalesDetailRows.LastOrDefault();

                // The invoice-level reduction is recovered as the total reduction minus the row
                // reductions. Example: 50 total and rows of 20 and 10 give 20. Assigning it
                // redistributes that amount over the rows and recomputes TotalReduction and
                // NetValue.
                decimal generalReduction = SalesDetailRows.Sum(sd => sd.Reduction);
                InvoiceReduction = TotalReduction - generalReduction;

                // The redistribution above marked every saved row as edited. Clearing the lists
                // here means a freshly loaded invoice starts with no tracked changes.
                ClearEditeLists();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetSalesInvoiceAsync ", null, ex);
            }
        }
        

        #region Payment

        /// <summary>
        /// The id is captured before the call. CreateWithCashAsync compares it with the current
        /// IdempotentId, so a run started for an invoice that has since been saved and cleared does
        /// nothing.
        /// </summary>
        private async Task SafeCreateWithCashAsync()
        {
            var id = IdempotentId;
            await _services.SafeExcuteAsync(CreateWithCashAsync, id);
        }

        // "الخزنة" tab = treasury account. Reject immediately when no treasury account is
        // configured — otherwise CreateAsync(Guid.Empty) would send a request that always
        // fails server-side with a confusing message. Better UX to fail here with a clear
        // "no approved treasury" alert.
        private async Task CreateWithCashAsync(Guid idempotentId)
        {
            // A captured id that no longer matches means the form has moved on, so nothing is
            // sent.
            if (idempotentId != IdempotentId) return;
            if (_treasuryAccountId != Guid.Empty)
            {
                // Disables the save buttons for the duration of the call. They are enabled again
                // once CreateAsync returns.
                CanExcute = false;
                await CreateAsync(_treasuryAccountId);
                CanExcute = true;
            }
            else
                _services.DisplayMessage(Messages.NoApprovedTreasury);
        }
        /// <summary>
        /// Outside edit mode this creates an invoice, or certifies a draft through CreateAsync.
        /// Inside edit mode it goes through EditAsync.
        /// </summary>
        private async Task SafeCreateWithPaymentMethodAsync(Guid paymentMethodId)
        {
            var id = IdempotentId;
            if (IsEditProcess)
                await _services.SafeExcuteAsync(EditAsync, id, paymentMethodId);
            else
                await _services.SafeExcuteAsync(CreateWithPaymentMethodAsync, id, paymentMethodId);

        }
        /// <summary>
        /// CreateInvoiceComplete and RemoveSalesDetailRowComplete are raised whatever CreateAsync's
        /// outcome, including after a validation message.
        /// </summary>
        private async Task CreateWithPaymentMethodAsync(Guid idempotentId, Guid paymentMethodId)
        {
            if (idempotentId != IdempotentId) return;
            CanExcute = false;
            await CreateAsync(paymentMethodId);
            CanExcute = true;
            OnCreateInvoiceComplete();
            OnRemoveSalesDetailRowComplete();
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, each showing its own message.
        /// Example: TotalValue 100 with TotalReduction 120 stops at the first reduction check.
        /// NetValue 80 with PaidValue 90 stops at the last check.
        /// </summary>
        private async Task CreateAsync(Guid paymentAccountId)
        {
            if (SelectedTargetAccount is null) { _services.DisplayMessage(Messages.SelectTargetAccount); return; }
            if (SalesDetailRows.Count == 0) { _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice); return; }
            if (TotalReduction > TotalValue) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
            if (NetValue < 0) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
            if (PaidValue < 0) { _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore); return; }
            if (PaidValue > NetValue) { _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue); return; }

            #region Input Initialize
            // The model is built from the current form state plus the commission values and
            // session id taken from settings. It matches what BuildInputModel produces.
            InputModel model = new InputModel
            {
                Type = SelectedType,
                Date = Date,
                Note = Note,
                TargetAccount = SelectedTargetAccount,
                PaymentAccountId = paymentAccountId,
                InventoryId = SelectedInventory.Id,
                MarketerAccount = SelectedMarketerAccount,
                UserId = _currentUser.Id,
                TotalValue = TotalValue,
                TotalReduction = TotalReduction,
                NetValue = NetValue,
                PaidValue = PaidValue,
                InvoiceDetails = SalesDetailRows.ToModels(),
                DirectSellingCommission = _directSellingCommission,
                OrdersCommission = _ordersCommission,
                JumletAljumlaCommission = _jumletAljumlaCommission,
                JumlaCommission = _jumlaCommission,
                SectoralCommission = _sectoralCommission,
                SessionId = IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.ActiveSessionId,
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater
            };
            // In multi-payment mode each payment row is copied into model.Payments next to
            // PaymentAccountId.
            if (IsMultiPaymentMode)
                model.Payments = MultiPayments.Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList();
            #endregion

            ERPApp app = null;
            Response<KeyValuePair<int, string>> response;

            try
            {
                // The same validated model goes either to SetCertifiedAsync with the draft id or
                // to CreateAsync, depending on the draft check below.
                using (app = await _services.InitializeAsync())
                {
                    // A draft is completed by SetCertifiedAsync (promote + assign Number +
                    // deduct inventory), NOT by CreateAsync. Detect the draft by its existing Id.
                    response = (!Certified && _salesInvoceId != Guid.Empty)
                        ? await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId)
                        : await app.SalesInvoices.CreateAsync(model);
                }

                // On an invalid response the form keeps its rows and state, so the user can
                // correct them and retry.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Number = response.Model.Key;  // Key	1234 (InvoiceNumber)
                PaymentAccountName = response.Model.Value;
                // Certified and PaymentAccountName are set before the report is built, so the
                // report sees the approved number and account name.
                Certified = true;
                if (IsPrint)
                    new SalesInvoiceReport(this);
                // The WhatsApp send is started and not awaited. Its table argument is built here,
                // before ClearAsync empties the rows, so it holds this invoice's lines.
                _ = SendInvoiceViaWhatsAppAsync(Number, model.TargetAccount.AccountId, WhatsAppPdfHelper.BuildSalesInvoiceTable(this));

                // Reset for next invoice without closing this tab.
                await ClearAsync();
                // After clearing, the form returns to the new-invoice state: no server id,
                // uncertified, Number 0. The next added row therefore creates a fresh draft.
                _salesInvoceId = Guid.Empty;
                Certified = false;
                Number = 0;
                _services.DisplayMessage(response.Message);
                OnRemoveSalesDetailRowComplete();
                // The list behind the tab is reloaded so the newly saved invoice appears in it.
                if (_indexViewModel != null)
                    await _indexViewModel.LoadAsync();
            }
            catch (Exception ex)
            {
                // The input model is logged with the exception.
                _services.LogError("SalesInvoice / FormViewModel / CreateAsync", model, ex);
            }
            finally
            {
                // Runs on every path after validation, so the buttons never stay disabled. The
                // callers enable them again after validation returns.
                CanExcute = true;
            }
        }

        /// <summary>
        /// Silently add a draft row (isCertified=false, no Number, no inventory). No print,
        /// no clear. A draft with this id already exists → update it; otherwise create a new
        /// one and remember its Id + Number so the next change updates the same row.
        /// </summary>
        private async Task AutoDraftAsync()
        {
            // Approved invoices are never auto-saved, so row changes on them reach the server only
            // through EditAsync. Without an id a draft is created; with one, the existing draft is
            // updated.
            if (Certified) return;
            if (_salesInvoceId == Guid.Empty)
                await CreateUncertifiedAsync();
            else
                await EditUncertifiedAsync();
        }

        /// <summary>
        /// Builds the same model as CreateAsync's inline version. It does no validation; callers
        /// must already have checked SelectedTargetAccount, the rows and SelectedInventory.
        /// </summary>
        private InputModel BuildInputModel(Guid paymentAccountId)
        {
            var model = new InputModel
            {
                Type = SelectedType,
                Date = Date,
                Note = Note,
                TargetAccount = SelectedTargetAccount,
                PaymentAccountId = paymentAccountId,
                InventoryId = SelectedInventory.Id,
                MarketerAccount = SelectedMarketerAccount,
                UserId = _currentUser.Id,
                TotalValue = TotalValue,
                TotalReduction = TotalReduction,
                NetValue = NetValue,
                PaidValue = PaidValue,
                InvoiceDetails = SalesDetailRows.ToModels(),
                DirectSellingCommission = _directSellingCommission,
                OrdersCommission = _ordersCommission,
                JumletAljumlaCommission = _jumletAljumlaCommission,
                JumlaCommission = _jumlaCommission,
                SectoralCommission = _sectoralCommission,
                SessionId = ERPSettingProperty.ActiveSessionId,
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater
            };
            if (IsMultiPaymentMode)
                model.Payments = MultiPayments.Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList();
            return model;
        }

        /// <summary>
        /// Runs automatically after rows change. It returns without any message when there is no
        /// account, no row, no inventory, or a reduction above the total. The paid-value checks are
        /// made only when the invoice is saved through a payment button.
        /// </summary>
        private async Task CreateUncertifiedAsync()
        {
            if (SelectedTargetAccount is null) return;
            if (SalesDetailRows.Count == 0) return;
            if (SelectedInventory is null) return;
            if (TotalReduction > TotalValue) return;

            // Draft default pay-account: prefer the default payment method when loaded,
            // fall back to global treasury, then Guid.Empty.
            Guid paymentAccountId = _defaultPaymentAccountId != Guid.Empty
                ? _defaultPaymentAccountId
                : (_treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty);
            // Payment rows, when present, are attached by BuildInputModel.
            InputModel model = BuildInputModel(paymentAccountId);
            try
            {
                CanExcute = false;
                Response<KeyValuePair<int, Guid>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.CreateUncertifiedAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // The response's Key is the number and its Value the new id. Keeping the id makes
                // the next AutoDraftAsync call edit this draft instead of creating another one.
                Number = response.Model.Key;
                _salesInvoceId = response.Model.Value;
                Certified = false;
                // Refresh the index grid behind the tab so the unapproved draft appears in
                // the row list as soon as it's created — otherwise the user has no visible
                // confirmation that the draft exists until they manually reload.
                if (_indexViewModel != null)
                    await _indexViewModel.LoadAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / CreateUncertifiedAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Updates the existing draft with the current rows and any rows removed since loading or
        /// clearing. Unlike CreateUncertifiedAsync, it takes the treasury account as the pay
        /// account and ignores _defaultPaymentAccountId.
        /// </summary>
        private async Task EditUncertifiedAsync()
        {
            if (_salesInvoceId == Guid.Empty) return;
            if (SelectedTargetAccount is null) return;
            if (SalesDetailRows.Count == 0) return;
            if (SelectedInventory is null) return;
            if (TotalReduction > TotalValue) return;

            Guid paymentAccountId = _treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty;
            // Edit models carry the row Ids through ToEditModels and list removed rows separately,
            // so the server can tell updates from deletions.
            EditModel model = new EditModel
            {
                Id = _salesInvoceId,
                TargetAccount = SelectedTargetAccount,
                InventoryId = SelectedInventory.Id,
                UserId = _currentUser.Id,
                TotalValue = TotalValue,
                TotalReduction = TotalReduction,
                NetValue = NetValue,
                PaidValue = PaidValue,
                InvoiceDetails = SalesDetailRows.ToEditModels(),
                RemovedDetails = _removedInvoiceDetails,
                DirectSellingCommission = _directSellingCommission,
                OrdersCommission = _ordersCommission,
                JumletAljumlaCommission = _jumletAljumlaCommission,
                JumlaCommission = _jumlaCommission,
                SectoralCommission = _sectoralCommission,
                Date = Date,
                SessionId = ERPSettingProperty.ActiveSessionId,
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                Note = Note,
                Type = SelectedType,
                PaymentAccountId = paymentAccountId
            };
            if (IsMultiPaymentMode)
                model.Payments = MultiPayments.Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList();
            try
            {
                CanExcute = false;
                ERPApp app;
                Response<Guid> response;
                using (app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.EditUncertifiedAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Refresh the index grid behind the tab — see CreateUncertifiedAsync's mirrored
                // call. Without it a freshly-updated draft would land in the DB but never reach
                // the visible row list until some other refresh trigger fired.
                if (_indexViewModel != null)
                    await _indexViewModel.LoadAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / EditUncertifiedAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Best-effort delivery of the invoice PDF. Nothing is sent when the customer has no phone
        /// number. Every failure is logged without showing a message. The temporary PDF is deleted
        /// in finally, whether sending succeeded or not.
        /// </summary>
        private async Task SendInvoiceViaWhatsAppAsync(int invoiceNumber, Guid accountId, System.Data.DataTable invoiceReportTable)
        {
            string pdfPath = null;
            try
            {
                string phoneNumber = null;
                using (var app = await _services.InitializeAsync())
                {
                    // An invalid phone response leaves the number null, and the method returns
                    // quietly.
                    var phoneResponse = await app.SalesInvoices.GetCustomerPhoneAsync(accountId);
                    if (phoneResponse.IsValid)
                        phoneNumber = phoneResponse.Model;
                }

                if (string.IsNullOrWhiteSpace(phoneNumber))
                    return; // Don't send if customer has no phone

                // The PDF is built from the table captured when the send started, not from the
                // form's current rows.
                pdfPath = WhatsAppPdfHelper.CreateSalesInvoicePdf(invoiceReportTable, invoiceNumber);

                // The sender is resolved from the application's service provider, and
                // GetRequiredService throws if none is registered. That exception is caught and
                // logged below.
                var whatsAppService = ServiceProviderHelper.ServiceProvider.GetRequiredService<IWhatsAppService>();
                var result = await whatsAppService.SendDocumentAsync(phoneNumber, pdfPath, $"فاتورة_بيع_{invoiceNumber}.pdf");

                // A failed send is logged with the phone number replaced by a mask.
                if (!result.Success)
                    _services.LogErrorWithoutDisplayMessage("SalesInvoice / WhatsApp / SendDocumentAsync", new { InvoiceNumber = invoiceNumber, PhoneNumber = "***" }, new Exception(result.ErrorMessage));
            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("SalesInvoice / SendInvoiceViaWhatsAppAsync", new { InvoiceNumber = invoiceNumber }, ex);
            }
            finally
            {
                // Clean up temporary PDF file
                if (pdfPath != null && File.Exists(pdfPath))
                {
                    // Any error while deleting the temporary file is swallowed, so cleanup never
                    // raises.
                    try { File.Delete(pdfPath); } catch { }
                }
            }
        }

        /// <summary>
        /// Unlike the load methods, this does not check for an open session first. It replaces the
        /// contents of PaymentAccounts instead of assigning a new collection, then raises
        /// PaymentMethodLoaded.
        /// </summary>
        public async Task GetPaymentMethodAsync()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetPaymentMethodAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                PaymentAccounts.Replace(response.Model);
                OnPaymentMethodLoaded();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetPaymentMethodAsync", null, ex);
            }
        }

        /// <summary>
        /// Payment-method-only projection of the treasury dropdown. Used by the per-row
        /// "دفع جزئي" picker (and multi-payment partial), where unspecified cash is forbidden
        /// and the row needs an explicit method-bound treasury.
        /// </summary>
        public async Task GetPaymentMethodsOnlyAsync()
        {
            // Fills PaymentMethodAccounts the same way and raises the same PaymentMethodLoaded
            // event, so a handler cannot tell which of the two lists has just loaded.
            try
            {
                Response<IEnumerable<KeyValuePair>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetPaymentMethodsOnlyAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                PaymentMethodAccounts.Replace(response.Model);
                OnPaymentMethodLoaded();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetPaymentMethodsOnlyAsync", null, ex);
            }
        }
        #endregion

        #region Edite
        /// <summary>
        /// Target of EditCommand. The id is captured before branching, so each branch hands the
        /// same token to SafeExcuteAsync.
        /// </summary>
        private async Task SafeEditAsync(Guid paymentMethodId)
        {
            var id = IdempotentId;
            // Three save paths depending on whether this form is editing a draft or an approved
            // invoice.
            //   • New draft (no Id yet):  CreateWithPaymentMethod — same as clicking a payment-method
            //                              button on the new-form.
            //   • Existing draft:          EditSaveUnCertified — certify with the user's
            //                              payment-method selection baked in.
            //   • Existing approved:       Edit.
            if (_salesInvoceId == Guid.Empty)
                await _services.SafeExcuteAsync(CreateWithPaymentMethodAsync, id, paymentMethodId);
            else if (Certified)
                await _services.SafeExcuteAsync(EditAsync, id, paymentMethodId);
            else
                await _services.SafeExcuteAsync(EditSaveUnCertifiedAsync, id, paymentMethodId);
        }

        // Save the currently-open draft as a real (certified) invoice in one round-trip. We bake
        // the chosen payment method into the payload itself, so the invoice ends up at
        // PaymentAccountId=expectedPayAccount AND IsCertified=true atomically — the user sees the
        // draft close with a fresh Number, ready to print if they want.
        private async Task EditSaveUnCertifiedAsync(Guid idempotentId, Guid paymentMethodId)
        {
            // A stale token stops the call before any validation or request.
            if (idempotentId != IdempotentId) return;

            // Re-run the same generic checks as Create before sending — otherwise the
            // user can click a payment-method button while the invoice still has an empty target,
            // no detail rows, or a net total reduction greater than the total value.
            if (SelectedTargetAccount is null) { _services.DisplayMessage(Messages.SelectTargetAccount); return; }
            if (SalesDetailRows.Count == 0) { _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice); return; }
            if (TotalReduction > TotalValue) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
            if (NetValue < 0) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
            if (PaidValue < 0) { _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore); return; }
            if (PaidValue > NetValue) { _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue); return; }

            // The chosen payment method becomes the model's PaymentAccountId. Payment rows are
            // attached when multi-payment mode is on.
            InputModel model = BuildInputModel(paymentMethodId);

            Response<KeyValuePair<int, string>> response;
            try
            {
                CanExcute = false;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    // The draft's existing id is sent with the model, so the server promotes that
                    // row instead of inserting a new one.
                    response = await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Unlike CreateAsync, the form is not cleared here. It keeps the certified state
                // and is closed through CloseFrom once the list has been reloaded.
                Number = response.Model.Key;
                PaymentAccountName = response.Model.Value;
                Certified = true;
                if (IsPrint)
                    new SalesInvoiceReport(this);
                _services.DisplayMessage(response.Message);
                if (_indexViewModel != null)
                    await _indexViewModel.LoadAsync();

                OnCreateInvoiceComplete();
                OnEditeInvoiceSucceded(this, new EventArgs());
                // CloseFrom has no default handler, so it is raised only when something has
                // subscribed.
                if (CloseFrom != null)
                    CloseFrom(this, null);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / EditSaveUnCertifiedAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// A form that is still a draft goes to EditSaveUnCertifiedAsync instead. Only approved
        /// invoices reach the EditAsync request below.
        /// </summary>
        private async Task EditAsync(Guid idempotentId, Guid paymentMethodId)
        {
            if (idempotentId != IdempotentId) return;
            if (!Certified)
            {
                await EditSaveUnCertifiedAsync(idempotentId, paymentMethodId);
                return;
            }

            // CanExcute is cleared before the try block. The validation returns sit inside the
            // try, so the finally block re-enables it on every path.
            CanExcute = false;
            // The model starts as an empty instance so the catch block can log it even when the
            // failure happens before the real model is built.
            EditModel model = new EditModel();
            try
            {
                if (SelectedTargetAccount is null) { _services.DisplayMessage(Messages.SelectTargetAccount); return; }
                if (SalesDetailRows.Count == 0) { _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice); return; }
                if (TotalReduction > TotalValue) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
                if (NetValue < 0) { _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal); return; }
                if (PaidValue < 0) { _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore); return; }
                if (PaidValue > NetValue) { _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue); return; }

                #region input Model  
                // The target account comes from the loaded invoice, and PaymentAccountId is the
                // payment method that was clicked.
                model = new EditModel
                {
                    Id = _salesInvoceId,
                    TargetAccount = _invoice.SelectedTargetAccount,
                    InventoryId = SelectedInventory.Id,
                    UserId = _currentUser.Id,
                    TotalValue = TotalValue,
                    TotalReduction = TotalReduction,
                    NetValue = NetValue,
                    PaidValue = PaidValue,
                    InvoiceDetails = SalesDetailRows.ToEditModels(),
                    RemovedDetails = _removedInvoiceDetails,
                    DirectSellingCommission = _directSellingCommission,
                    OrdersCommission = _ordersCommission,
                    JumletAljumlaCommission = _jumletAljumlaCommission,
                    JumlaCommission = _jumlaCommission,
                    SectoralCommission = _sectoralCommission,
                    Date = Date,
                    SessionId = ERPSettingProperty.ActiveSessionId,
                    CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                    Note = Note,
                    Type = SelectedType,
                    PaymentAccountId = paymentMethodId
                };
                if (IsMultiPaymentMode)
                    model.Payments = MultiPayments.Select(p => new PaymentInputModel
                    {
                        PaymentAccountId = p.PaymentAccountId,
                        Value = p.Value
                    }).ToList();
                #endregion

                ERPApp app;
                Response<string> response;

                using (app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.EditAsync(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // For an edit, the response model is only the payment account name.
                PaymentAccountName = response.Model;

                if (IsPrint)
                    new SalesInvoiceReport(this);

                _services.DisplayMessage(response.Message);
                if (_indexViewModel != null)
                    await _indexViewModel.LoadAsync();
                OnCreateInvoiceComplete();
                OnEditeInvoiceSucceded(this, new EventArgs());
                if (CloseFrom != null)
                    CloseFrom(this, null);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / EditAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        #endregion

        #region Target Account

        /// <summary>
        /// Replaces the visible account list with the search results. A failed response shows its
        /// message and keeps the previous list.
        /// </summary>
        private async Task OnSearchTargetAccountChange()
        {
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.SearchAccountsAsync(SearchTargetAccount);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                
                TargetAccounts.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, ex);
            }
        }
        /// <summary>
        /// Same flow as OnSearchTargetAccountChange, for marketer accounts.
        /// </summary>
        private async Task OnSearchMarketerAccountChange()
        {
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.SearchMarketerAccountsAsync(SearchMarketerAccount);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                MarketerAccounts.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / OnSearchMarketerAccountChange ", SearchMarketerAccount, ex);
            }
        }

        #endregion

        #region Item
        /// <summary>
        /// Returns false only when the lookup succeeded with no match. Every other case returns
        /// true: an item added, a message shown, the picker opened, or an error logged. Text that
        /// starts with the configured weight prefix is handed to HandelWeightItemAsync instead.
        /// </summary>
        public async Task<bool> GetItemByBarCodeAsync()
        {
            if (!SearchItemName.StartsWith(ERPSettingProperty.BeginningNumberOfBarcode.ToString()))
            {
                try
                {
                    IsSearching = true;
                    // The previous selection is cleared first, so a stale item is never added when
                    // the lookup finds nothing.
                    SelectedItem = null;
                    Response<IEnumerable<SalesModel>> response;

                    using (ERPApp app = await _services.InitializeAsync())
                    {
                        response = await app.SalesInvoices.GetItemByBarCodeAsync(SearchItemName, SelectedInventory.Id);
                    }

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return true;
                    }
                    else
                    {
                        if (response.Model.Count() == 1)
                        {
                            SelectedItem = response.Model.FirstOrDefault();
                        }
                        else if (response.Model.Count() > 1)
                        {
                            // When several items share the barcode, one whose name equals the
                            // typed text wins, ignoring case and surrounding spaces. Example: "
                            // Milk " matches "milk".
                            var newResponse = response.Model.FirstOrDefault(m => string.Equals(m.Item.Value?.Trim(), SearchItemName?.Trim(), StringComparison.OrdinalIgnoreCase));
                            if (newResponse != null)
                                SelectedItem = newResponse;
                            else
                            {
                                // The matches are placed in ItemRows before the picker event is
                                // raised, so SetSelectedItem can find the chosen key among them.
                                ItemRows.Replace(response.Model);
                                OpenItemsSameBarcodeView(this, response.Model.ConverSalesModelToKeyValuePair());
                                return true;
                            }
                        }
                        // SelectedItem is null here when nothing matched uniquely, so nothing is
                        // added.
                        if (SelectedItem is not null)
                        {
                            await OnSelectedItemChange();
                            return true;
                        }
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _services.LogError("SalesInvoice / FormViewModel / GetItemByBarCodeAsync ", SearchItemName, ex);
                    return true;
                }
                finally
                {
                    // The searching flag is lowered on every exit path, including early returns
                    // and errors.
                    IsSearching = false;
                }
            }
            else
                return await HandelWeightItemAsync();
        }

        /// <summary>
        /// Handles weight-embedded barcodes.
        /// Token starts with BeginningNumberOfBarcode.
        /// </summary>
        private async Task<bool> HandelWeightItemAsync()
        {
            // The reader splits the scanned text into an item barcode and a quantity, or returns a
            // message to show when the text is not a valid weight barcode.
            var (isValid, barcode, quantity, message) = IxdaLor.ERP.Wpf.Helpers.BarcodeReader.ReadWeightItemBarcode(SearchItemName);
            if (!isValid)
            {
                _services.DisplayMessage(message);
                OnSelectAndFoucsItemCmb();
                return true;
            }

            try
            {
                Response<IEnumerable<SalesModel>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetItemByBarCodeAsync(barcode, SelectedInventory.Id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return true;
                }

                // Only an exact single match is accepted. With several matches, no item is
                // selected.
                SelectedItem = response.Model.Count() == 1 ? response.Model.FirstOrDefault() : null;
                // No match, or several matches, returns false and adds nothing.
                if (SelectedItem is null)
                {
                    return false;
                }

                // The row takes the scanned quantity. Example: unit price 20 and quantity 0.750
                // give a total and net of 15.
                var salesDetailRow = CreateWeightSalesDetailRowBySelectedItem(quantity);
                // A row for the same item and unit absorbs the scanned quantity. This branch
                // returns before DisplayNotifyRow, CheckCanChangeInventory and AutoDraftAsync run.
                if (IsDetailRowExist(salesDetailRow))
                {
                    var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
                    var pieceQuantity = detailRow.MeasureUnites.Where(mu => mu.Id == detailRow.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                    detailRow.Quantity += quantity;
                    CalculateRowTotalPrice(detailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateRowNetValue(detailRow);
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = detailRow;

                    await ClearItemRowsAsync();
                    return true;
                }
                else
                {
                    // Batch picks are attached for the scanned quantity before the row enters the
                    // grid.
                    await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, quantity);
                    SalesDetailRows.Add(salesDetailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();

                    await ClearItemRowsAsync();
                }
                DisplayNotifyRow();
                CheckCanChangeInventory();
                await AutoDraftAsync();
                return true;
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / HandelWeightItemAsync ", SearchItemName, ex);
                return true;
            }
        }

        /// <summary>
        /// The key is looked up in ItemRows. The picked entry therefore has to come from the
        /// current result list.
        /// </summary>
        public async Task SetSelectedItem(KeyValuePair item)
        {
            SelectedItem = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
            await OnSelectedItemChange();
        }
        /// <summary>
        /// Fills ItemRows from a plain item search and shows the list box only when something was
        /// found. Without a selected inventory, Guid.Empty is sent as the inventory id.
        /// </summary>
        private async Task OnSearchNameOrBarcodeChange()
        {
            try
            {
                Response<IEnumerable<SalesModel>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.SearchItemAsync(SearchItemName, SelectedInventory?.Id ?? Guid.Empty);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                ItemRows.Replace(response.Model);

                if (ItemRows.Count > 0)
                    IsListBoxVisible = true;
                else
                    IsListBoxVisible = false;
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / OnSearchNameOrBarcodeChange ", SearchItemName, ex);
            }
        }

        /// <summary>
        /// State shared by consecutive searches: the token source of the newest run, and a
        /// completion that WaitForCurrentSearchAsync hands to callers.
        /// </summary>
        CancellationTokenSource _searchCancellationTokenSource;
        TaskCompletionSource<bool> _currentSearchCompletion;
        /// <summary>
        /// Debounced name search. Each call cancels the previous one and waits 350 ms before
        /// contacting the server. Example: typing "a", "ab", "abc" within that window sends only
        /// "abc". Results fill ItemRows, and the first result is preselected.
        /// </summary>
        public async Task AdvancedSearchItemAsync()
        {
            // Cancel previous search
            _searchCancellationTokenSource?.Cancel();
            // The old token source is disposed once it has been cancelled. The new source then
            // belongs to this run.
            _searchCancellationTokenSource?.Dispose();
            _searchCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _searchCancellationTokenSource.Token;

            // Anyone waiting on the previous search is released with false, which marks that
            // search as superseded.
            _currentSearchCompletion?.TrySetResult(false);
            TaskCompletionSource<bool> myCompletion = new TaskCompletionSource<bool>();
            _currentSearchCompletion = myCompletion;

            try
            {
                // Add debounce delay
                await Task.Delay(350, cancellationToken);

                // Check if still the latest request
                cancellationToken.ThrowIfCancellationRequested();

                IsSearching = true;

                // The old results are cleared before the request, so the list is empty while the
                // search runs.
                ItemRows.Clear();
                ItemsCount = 0;

                Response<IEnumerable<SalesModel>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.AdvancedSearchItemMAsync(
                        SearchItemName,
                        SelectedInventory.Id,
                        IncludeZeroQuantities,
                        IncludeSpace,
                        AnyWord,
                        cancellationToken);
                }

                // Check cancellation again after async call
                cancellationToken.ThrowIfCancellationRequested();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // ItemsCount reads its value from ItemRows whatever is assigned to it, so these
                // assignments only refresh the count.
                ItemRows.Replace(response.Model);
                ItemsCount = ItemRows.Count;

                if (response.Model.Count() > 0)
                {
                    SelectedItem = response.Model.FirstOrDefault();
                    ItemsCount = ItemRows.Count;
                    CanDisplayItems = true;
                }
                else
                {
                    ItemsCount = 0;
                    CanDisplayItems = false;
                }
                return;
            }
            catch (OperationCanceledException)
            {
                // Cancellation means a newer search took over. This run exits without logging
                // anything.
                return; // Expected cancel
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException || ex is TaskCanceledException)
                    return;
                _services.LogError("SalesInvoice / FormViewModel / AdvancedSearchItemAsync ", SearchItemName, ex);
            }
            finally
            {
                // A cancelled run leaves IsSearching alone, because the newer run now owns that
                // flag.
                if (!cancellationToken.IsCancellationRequested)
                    IsSearching = false;
                // TrySetResult does nothing if a newer call has already completed this source with
                // false.
                myCompletion.TrySetResult(true);
            }
        }
        /// <summary>
        /// Returns an already completed task when no search has been started yet.
        /// </summary>
        public Task WaitForCurrentSearchAsync()
        {
            return _currentSearchCompletion?.Task ?? Task.CompletedTask;
        }
        /// <summary>
        /// Adds the selected search result. It first fetches its stock. Zero stock, or pieces
        /// already in the table reaching that stock, leads to the offer of a replacement from the
        /// item's group. Otherwise one unit is added to a matching row, or a new row is created,
        /// and the totals are recomputed.
        /// </summary>
        public async Task OnSelectedItemChange()
        {
            try
            {
                await GetItemAvailableQuantityBeforeAddAsync();
                if (_searchItemAvailableQuantity == 0)
                {
                    await GetOtherItemsInGroupBeforeAddAsync();
                    return;
                }
                var salesDetailRow = CreateSalesDetailRowBySelectedItem();
                if (IsDetailRowExist(salesDetailRow))
                {
                    // Quantities already in the table are counted in pieces across all units.
                    // Example: stock 10 with one box of 12 already listed gives 12 ≥ 10, so a
                    // replacement is offered.
                    if (TryGetExistItemQuantity(salesDetailRow.Item.Key) >= _searchItemAvailableQuantity)
                    {
                        await GetOtherItemsInGroupBeforeAddAsync();
                        return;
                    }
                    var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
                    var pieceQuantity = detailRow.MeasureUnites.Where(mu => mu.Id == detailRow.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                    var requiredQuantity = 1;
                    if (!CheckRequiredQuantityIsAvailable(requiredQuantity, _searchItemAvailableQuantity, Messages.RequiredQuantityGreatherThanAvailable, salesDetailRow.Item.Value))
                        return;
                    detailRow.Quantity += 1;
                    CalculateRowTotalPrice(detailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateRowNetValue(detailRow);
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = detailRow;

                    await ClearItemRowsAsync();
                    return;
                }
                else
                {
                    if (TryGetExistItemQuantity(salesDetailRow.Item.Key) >= _searchItemAvailableQuantity)
                    {
                        await GetOtherItemsInGroupBeforeAddAsync();
                        return;
                    }
                    await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                    SalesDetailRows.Add(salesDetailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();

                    await ClearItemRowsAsync();
                }
                // Reached only when a new row was added. It colours flagged rows, locks the
                // inventory and saves the draft.
                DisplayNotifyRow();
                CheckCanChangeInventory();
                await AutoDraftAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / OnSelectedItemChange ", SelectedItem, ex);
            }
        }
        /// <summary>
        /// The single-piece unit is used, and the price comes from CommissionHelper for the current
        /// customer. The new row has quantity 1, and its total and net equal that price.
        /// </summary>
        private InputDetailGridRow CreateSalesDetailRowBySelectedItem()
        {
            var measureUnit = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
            decimal calculatedPrice = IxdaLor.ERP.Wpf.Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, measureUnit.Price, measureUnit);

            return new InputDetailGridRow
            {
                Item = SelectedItem.Item,
                MeasureUnit = new KeyValuePair { Key = measureUnit.Id, Value = measureUnit.Name },
                Quantity = 1,
                Price = calculatedPrice,
                TotalPrice = calculatedPrice,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = calculatedPrice,
                MeasureUnites = SelectedItem.MeasureUnites,
                IsAlertInSale = SelectedItem.IsAlertInSale
            };
        }

        /// <summary>
        /// Same as CreateSalesDetailRowBySelectedItem except for the quantity. Total and net are
        /// price × quantity.
        /// </summary>
        private InputDetailGridRow CreateWeightSalesDetailRowBySelectedItem(decimal quantity)
        {
            var measureUnit = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
            decimal calculatedPrice = IxdaLor.ERP.Wpf.Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, measureUnit.Price, measureUnit);

            return new InputDetailGridRow
            {
                Item = SelectedItem.Item,
                MeasureUnit = new KeyValuePair { Key = measureUnit.Id, Value = measureUnit.Name },
                Quantity = quantity,
                Price = calculatedPrice,
                TotalPrice = calculatedPrice * quantity,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = calculatedPrice * quantity,
                MeasureUnites = SelectedItem.MeasureUnites,
                IsAlertInSale = SelectedItem.IsAlertInSale
            };
        }

        /// <summary>
        /// Builds a single-piece row for a group item returned by the server, priced for the
        /// current customer.
        /// </summary>
        private InputDetailGridRow CreateSalesDetailRowByModel(GroupItemSalesModel model)
        {
            var measureUnit = model.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
            decimal calculatedPrice = IxdaLor.ERP.Wpf.Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, measureUnit.Price, measureUnit);

            return new InputDetailGridRow
            {
                Item = model.Item,
                MeasureUnit = new KeyValuePair { Key = measureUnit.Id, Value = measureUnit.Name },
                Quantity = 1,
                Price = calculatedPrice,
                TotalPrice = calculatedPrice,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = calculatedPrice,
                MeasureUnites = model.MeasureUnites,
                IsAlertInSale = model.IsAlertInSale
            };
        }

        /// <summary>
        /// Uses the first unit whose piece count is not 1. This is the box unit in the group-split
        /// logic below.
        /// </summary>
        private InputDetailGridRow CreateSalesDetailRowByModelInBoxUnit(GroupItemSalesModel model)
        {
            var measureUnit = model.MeasureUnites.Where(m => m.PiceQuantity != 1).FirstOrDefault();
            decimal calculatedPrice = IxdaLor.ERP.Wpf.Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, measureUnit.Price, measureUnit);

            return new InputDetailGridRow
            {
                Item = model.Item,
                MeasureUnit = new KeyValuePair { Key = measureUnit.Id, Value = measureUnit.Name },
                Quantity = 1,
                Price = calculatedPrice,
                TotalPrice = calculatedPrice,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = calculatedPrice,
                MeasureUnites = model.MeasureUnites,
                IsAlertInSale = model.IsAlertInSale
            };
        }
        #endregion

        #region Invoice Detail
        private async Task OnSelectedSalesDetailChange()
        {
            await GetItemAvailableQuantityAsync();
        }

        /// <summary>
        /// Shows the box quantity editor when the selected row's unit holds more than one piece.
        /// </summary>
        public void SetVisibiltyEditQuantity()
        {
            if (SelectedSalesDetail.MeasureUnites.FirstOrDefault(d => d.Id == SelectedSalesDetail.MeasureUnit.Key).PiceQuantity > 1)
            {
                IsMeasureUnitEditQuantityVisbilty = true;
            }
            else
            {
                IsMeasureUnitEditQuantityVisbilty = false;
            }
        }
        /// <summary>
        /// Caches the stock of SelectedItem in _searchItemAvailableQuantity. When no inventory is
        /// selected, or the request fails, the cached value is left unchanged.
        /// </summary>
        private async Task GetItemAvailableQuantityBeforeAddAsync()
        {
            if (SelectedInventory is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            try
            {
                Response<ItemQuantityModel> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedItem.Item.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                else
                {
                    _searchItemAvailableQuantity = response.Model.AvailableQuantity.TrimDecimal();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetItemAvailableQuantityBeforeAddAsync ", new { SelectedInventory, SelectedItem }, ex);
            }
        }

        /// <summary>
        /// Stock of the item being added, and stock of the selected row's item. Both are compared
        /// against quantities converted to pieces.
        /// </summary>
        private decimal _searchItemAvailableQuantity;
        private decimal _selectedInvDetailAvailableQuantity;
        /// <summary>
        /// Besides the total used for checks, stores the piece and box breakdown that the view
        /// displays for the selected row.
        /// </summary>
        private async Task GetItemAvailableQuantityAsync()
        {
            if (SelectedInventory is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            try
            {
                Response<ItemQuantityModel> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedSalesDetail.Item.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                else
                {
                    _selectedInvDetailAvailableQuantity = response.Model.AvailableQuantity.TrimDecimal();
                    PiceAvailableQuantity = response.Model.PiceQuantity;
                    BoxAvailableQuantity = response.Model.BoxQuantity;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetItemAvailableQuantityAsync ", new { SelectedInventory, SelectedItem }, ex);
            }
        }
        /// <summary>
        /// Asks before substituting another item of the same group. A refusal only returns focus.
        /// Otherwise the loop handles at most one group item: items with no stock left after what
        /// the table holds are skipped, and the first item with stock gets one piece, added to an
        /// existing row or as a new row.
        /// </summary>
        private async Task GetOtherItemsInGroupBeforeAddAsync()
        {
            if (!_services.Confirm(string.Format(Messages.ProductNotAvailableDoYouWantToReplace, SelectedItem.Item.Value)))
            {
                OnSelectAndFoucsItemCmb();
                return;
            }

            try
            {
                Response<List<GroupItemSalesModel>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetOtherItemsInGroupAsync(SelectedInventory.Id, SelectedItem.Item);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    OnSelectAndFoucsItemCmb();
                    return;
                }
                else
                {
                    // Stays 1 only when every group item was skipped, which triggers the "nothing
                    // available" message. Example: A has 5 in stock with 5 listed, so it is
                    // skipped; B has 3 and none listed, so it gets a new row.
                    int tallyItem = 1;
                    foreach (var item in response.Model)
                    {
                        var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                        if (existQuantity > 0)
                        {
                            // ما لديه الكمية المتاحة بعد استبعاد الكمية الموجودة قيد البيع
                            if (item.AvailableQuantity - existQuantity <= 0)
                                continue;
                            else
                            {
                                // Only a row in the single-piece unit is incremented. A box-unit
                                // row of the same item leads to a new piece row instead.
                                var existSaleDetailRow = SalesDetailRows.Where(sd => sd.Item.Key == item.Item.Key && sd.MeasureUnites.Any(mu => mu.Id == sd.MeasureUnit.Key && mu.PiceQuantity == 1)).FirstOrDefault();
                                if (existSaleDetailRow is not null)
                                {
                                    existSaleDetailRow.Quantity += 1;
                                    CalculateRowTotalPrice(existSaleDetailRow);
                                    CalculateInvoiceTotalValue();
                                    DistributionInvoiceDiscountOnSalesDetailRows();
                                    CalculateRowNetValue(existSaleDetailRow);
                                    CalculateInvoiceNetValue();
                                    SelectedSalesDetail = existSaleDetailRow;
                                    tallyItem = 0;
                                }
                                else
                                {
                                    var newSalesDetailRow = CreateSalesDetailRowByModel(item);
                                    await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSalesDetailRow, newSalesDetailRow.Quantity);
                                    SalesDetailRows.Add(newSalesDetailRow);
                                    CalculateInvoiceTotalValue();
                                    DistributionInvoiceDiscountOnSalesDetailRows();
                                    CalculateInvoiceNetValue();
                                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == newSalesDetailRow).FirstOrDefault();
                                }
                                tallyItem = 0;
                            }
                        }
                        else
                        {
                            var newSalesDetailRow = CreateSalesDetailRowByModel(item);
                            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSalesDetailRow, newSalesDetailRow.Quantity);
                            SalesDetailRows.Add(newSalesDetailRow);
                            CalculateInvoiceTotalValue();
                            DistributionInvoiceDiscountOnSalesDetailRows();
                            CalculateInvoiceNetValue();
                            SelectedSalesDetail = SalesDetailRows.Where(sd => sd == newSalesDetailRow).FirstOrDefault();
                            tallyItem = 0;
                        }
                        // Ends the loop after the first item that was not skipped.
                        break;
                    }
                    if (tallyItem > 0)
                    {
                        _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                    }
                    // Runs whether or not anything was added. It clears the search, returns focus
                    // and saves the draft.
                    await ClearItemRowsAsync();
                    OnSelectAndFoucsItemCmb();
                    await AutoDraftAsync();
                }

            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetOtherItemsInGroupBeforeAddAsync ", new { SelectedInventory, SelectedItem }, ex);
            }
        }
        /// <summary>
        /// Called when a quantity edit exceeds stock. It removes the selected row and spreads the
        /// requested quantity over the item and others in its group, in pieces or whole boxes. If
        /// the group cannot cover it, the original row is restored. Returns true only when the
        /// replacement was applied.
        /// </summary>
        private async Task<bool> GetAllItemsInGroupOnChangeQuantityAsync()
        {
            if (!_services.Confirm(string.Format(Messages.ProductNotAvailableDoYouWantToReplace, SelectedSalesDetail.Item.Value)))
            {
                OnSelectAndFoucsItemCmb();
                return false;
            }
            // Holds the removed original row until a replacement is committed. The catch block
            // uses it to put the row back.
            InputDetailGridRow removedSalesDetail = null;
            try
            {
                Response<List<GroupItemSalesModel>> response;

                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.SalesInvoices.GetAllItemsInGroupAsync(SelectedInventory.Id, SelectedSalesDetail.Item);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    OnSelectAndFoucsItemCmb();
                    return false;
                }

                List<InputDetailGridRow> temporarySalesDetails = new List<InputDetailGridRow>();
                List<GroupItemSalesModel> items = response.Model;
                int pieceQuantity = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                // Requested quantity in pieces. Example: 3 boxes of 12 give 36.
                decimal requiredQuantity = NewQuantity * pieceQuantity;
                var selectedSaleDetailItem = items.Where(p => p.Item.Key == SelectedSalesDetail.Item.Key).FirstOrDefault();
                string currentItemName = SelectedSalesDetail.Item.Value;
                // The original row and quantity are kept, because removing the row changes
                // SelectedSalesDetail and NewQuantity.
                var oldSelectedSalesDetail = SelectedSalesDetail;
                var oldNewQuantity = NewQuantity;

                // If the whole group's stock is below the request, the method stops here and
                // nothing has been changed yet.
                var totalQuantity = items.Sum(i => i.AvailableQuantity);
                if (requiredQuantity > totalQuantity)
                {
                    _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                    return false;
                }

                // The original row is removed before the stock checks. From here on, its own
                // quantity no longer counts as already in the table.
                await RemoveSalesDetailRowAsync();
                removedSalesDetail = oldSelectedSalesDetail;

                // Piece path. The edited item is filled first, then the other group items in list
                // order, until the request is covered.
                if (pieceQuantity == 1)
                {
                    if (selectedSaleDetailItem is not null)
                    {
                        var saleDetailRow = CreateSalesDetailRowByModel(selectedSaleDetailItem);
                        var existQuantity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);
                        // Pieces already listed for this item are subtracted. Example: 10 in stock
                        // with 2 listed leaves 8.
                        selectedSaleDetailItem.AvailableQuantity -= existQuantity;
                        // The item alone covers the request, so one row replaces the original and
                        // the method finishes early.
                        if (selectedSaleDetailItem.AvailableQuantity >= requiredQuantity)
                        {
                            saleDetailRow.Quantity = requiredQuantity;
                            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, saleDetailRow, saleDetailRow.Quantity);
                            SalesDetailRows.Add(saleDetailRow);
                            removedSalesDetail = null;
                            CalculateRowTotalPrice(saleDetailRow);
                            CalculateInvoiceTotalValue();
                            DistributionInvoiceDiscountOnSalesDetailRows();
                            CalculateRowNetValue(saleDetailRow);
                            CalculateInvoiceNetValue();
                            SelectedSalesDetail = saleDetailRow;
                            await AutoDraftAsync();
                            return true;
                        }
                        else if (selectedSaleDetailItem.AvailableQuantity > 0)
                        {
                            // The item gives all it has. The rest of the request moves to the
                            // other items, and this item is dropped from the list.
                            saleDetailRow.Quantity = selectedSaleDetailItem.AvailableQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity -= selectedSaleDetailItem.AvailableQuantity;
                            items.Remove(selectedSaleDetailItem);
                        }
                        else if (selectedSaleDetailItem.AvailableQuantity <= 0)
                        {
                            items.Remove(selectedSaleDetailItem);
                        }
                    }

                    // Each item gives up to the rest of the request. The first one that covers it
                    // ends the loop.
                    foreach (var item in items)
                    {
                        var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                        item.AvailableQuantity -= existQuantity;
                        var saleDetailRow = CreateSalesDetailRowByModel(item);

                        if (item.AvailableQuantity >= requiredQuantity)
                        {
                            saleDetailRow.Quantity = requiredQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity = 0;
                            break;
                        }
                        else if (item.AvailableQuantity > 0)
                        {
                            saleDetailRow.Quantity = item.AvailableQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity -= item.AvailableQuantity;
                        }
                    }
                }
                else
                {
                    // Removing the original row moved the selection, and the SelectedSalesDetail
                    // setter overwrote NewQuantity. The requested box count is restored here.
                    NewQuantity = oldNewQuantity;
                    if (selectedSaleDetailItem is not null)
                    {
                        // Box path. Whole boxes are taken from the edited item first.
                        var saleDetailRow = CreateSalesDetailRowByModelInBoxUnit(selectedSaleDetailItem);
                        var existQuatity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);
                        selectedSaleDetailItem.AvailableQuantity -= existQuatity;
                        // Only whole boxes count. For example, 30 pieces in boxes of 12 is 2; the
                        // 6 pieces left are used by the piece pass below.
                        var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(selectedSaleDetailItem.AvailableQuantity, pieceQuantity);
                        if (availableQuantityInBoxUnit >= NewQuantity)
                        {
                            saleDetailRow.Quantity = NewQuantity;
                            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, saleDetailRow, saleDetailRow.Quantity);
                            SalesDetailRows.Add(saleDetailRow);
                            removedSalesDetail = null;
                            CalculateRowTotalPrice(saleDetailRow);
                            CalculateInvoiceTotalValue();
                            DistributionInvoiceDiscountOnSalesDetailRows();
                            CalculateRowNetValue(saleDetailRow);
                            CalculateInvoiceNetValue();
                            SelectedSalesDetail = saleDetailRow;
                            await AutoDraftAsync();
                            return true;
                        }
                        else if (availableQuantityInBoxUnit > 0)
                        {
                            saleDetailRow.Quantity = availableQuantityInBoxUnit;
                            temporarySalesDetails.Add(saleDetailRow);
                            // Example: 2 boxes of 12 take 24 pieces off the request and off the
                            // item's stock, and NewQuantity drops by 2 boxes.
                            var requiredQuantityInPieceUnit = availableQuantityInBoxUnit * pieceQuantity;
                            requiredQuantity -= requiredQuantityInPieceUnit;
                            selectedSaleDetailItem.AvailableQuantity -= requiredQuantityInPieceUnit;
                            NewQuantity -= availableQuantityInBoxUnit;
                        }
                        else if (selectedSaleDetailItem.AvailableQuantity <= 0)
                        {
                            items.Remove(selectedSaleDetailItem);
                        }
                    }

                    // Whole boxes are taken from each group item in turn. The edited item's listed
                    // quantity was already subtracted, so it is not subtracted again.
                    foreach (var item in items)
                    {
                        var existQuatity = item == selectedSaleDetailItem ? 0 : TryGetExistItemQuantity(item.Item.Key);
                        item.AvailableQuantity -= existQuatity;
                        var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(item.AvailableQuantity, pieceQuantity);
                        var saleDetailRow = CreateSalesDetailRowByModelInBoxUnit(item);
                        if (availableQuantityInBoxUnit >= NewQuantity)
                        {
                            saleDetailRow.Quantity = NewQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity = 0;
                            break;
                        }
                        else if (availableQuantityInBoxUnit > 0)
                        {
                            saleDetailRow.Quantity = availableQuantityInBoxUnit;
                            temporarySalesDetails.Add(saleDetailRow);
                            var requiredQuantityInPieceUnit = availableQuantityInBoxUnit * pieceQuantity;
                            requiredQuantity -= requiredQuantityInPieceUnit;
                            item.AvailableQuantity -= requiredQuantityInPieceUnit;
                            NewQuantity -= availableQuantityInBoxUnit;
                        }
                    }
                    // Pieces that whole boxes could not cover are filled with single-piece rows
                    // from the stock left over. Example: 36 needed, A gives 2 boxes and keeps 6
                    // pieces, B has 8 pieces; then A gives 6 and B gives 6.
                    if (requiredQuantity > 0)
                    {
                        totalQuantity = items.Sum(i => i.AvailableQuantity);
                        if (requiredQuantity > totalQuantity)
                        {
                            // The removal record of the original row is dropped and the row is
                            // added back, so the invoice returns to its state before the edit.
                            _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                            await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                            _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                            return false;
                        }
                        foreach (var item in items)
                        {
                            var saleDetailRow = CreateSalesDetailRowByModel(item);
                            if (item.AvailableQuantity >= requiredQuantity)
                            {
                                saleDetailRow.Quantity = requiredQuantity;
                                temporarySalesDetails.Add(saleDetailRow);
                                requiredQuantity = 0;
                                break;
                            }
                            else if (item.AvailableQuantity > 0)
                            {
                                saleDetailRow.Quantity = item.AvailableQuantity;
                                temporarySalesDetails.Add(saleDetailRow);
                                requiredQuantity -= item.AvailableQuantity;
                            }
                        }
                    }
                }

                // Same restore step for a request that is still not covered after the passes
                // above.
                if (requiredQuantity > 0)
                {
                    _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                    await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                    _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                    return false;
                }
                // From here the replacement is committed. Each temporary row is merged into a row
                // with the same item and unit, or added as a new row, and each add also saves the
                // draft.
                removedSalesDetail = null;
                foreach (var item in temporarySalesDetails)
                {
                    if (IsDetailRowExist(item))
                        await AddExistSalesDetailRowAsync(item);
                    else
                        await AddSalesDetailRowAsync(item);
                }

                OnSelectAndFoucsItemCmb();

                return true;
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetAllItemsInGroupOnChangeQuantityAsync ", new { SelectedInventory, SelectedItem }, ex);
                // The original row is put back only if it is no longer in the table.
                if (removedSalesDetail != null && !SalesDetailRows.Contains(removedSalesDetail))
                {
                    _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == removedSalesDetail.Id));
                    await AddSalesDetailRowAsync(removedSalesDetail);
                }
                return false;
            }
        }

        /// <summary>
        /// Converts pieces to whole boxes. Example: 30 pieces with 12 per box give 2.
        /// </summary>
        private decimal GetAvailableQuantityInBoxUnit(decimal quantity, decimal piceQuantity)
        {
            // Rounded down to whole boxes. A piece quantity of 0 would throw.
            return Math.Floor(quantity / piceQuantity);
        }

        /// <summary>
        /// Rows match only on both item and unit, so one item can appear once in pieces and once in
        /// boxes.
        /// </summary>
        private bool IsDetailRowExist(InputDetailGridRow salesDetailRow)
        {
            return SalesDetailRows.Any(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key);
        }
        /// <summary>
        /// Example: 3 × 12.5 give a total of 37.5, and the row's net values follow straight away.
        /// </summary>
        private void CalculateRowTotalPrice(InputDetailGridRow salesDetailRow)
        {
            salesDetailRow.TotalPrice = salesDetailRow.Quantity * salesDetailRow.Price;
            CalculateRowNetValue(salesDetailRow);
        }
        /// <summary>
        /// Example: total 100, row reduction 10, invoice share 5 give a net of 85 and a net without
        /// the invoice reduction of 90.
        /// </summary>
        private void CalculateRowNetValue(InputDetailGridRow salesDetailRow)
        {
            salesDetailRow.NetValue = salesDetailRow.TotalPrice - salesDetailRow.Reduction - salesDetailRow.InvoicePercentageReduction;
            salesDetailRow.NetValueWithoutInvoiceReduction = salesDetailRow.TotalPrice - salesDetailRow.Reduction;
        }

        /// <summary>
        /// Uses the current TotalValue, so CalculateInvoiceTotalValue must run first. Rows that
        /// already have an Id are recorded as edited each time.
        /// </summary>
        private void DistributionInvoiceDiscountOnSalesDetailRows()
        {
            foreach (var item in SalesDetailRows)
            {
                item.InvoicePercentageReduction = CalculateItemPercentageFromInvoiceTotalValue(item.TotalPrice);
                CalculateRowNetValue(item);
                AddToEditedInvoiceDetails(item);
            }
        }
        /// <summary>
        /// Returns an amount, not a percentage: the row's share of the invoice reduction in
        /// proportion to its total. Example: a row of 60 out of 200 with a reduction of 30 gets 9.
        /// A TotalValue of 0 or below gives 0.
        /// </summary>
        private decimal CalculateItemPercentageFromInvoiceTotalValue(decimal value)
        {
            if (TotalValue > 0)
            {
                return (value / TotalValue) * InvoiceReduction;
            }
            else
                return 0;
        }
        /// <summary>
        /// The sum of row totals. Through the setter it is rounded to 4 decimals.
        /// </summary>
        private void CalculateInvoiceTotalValue()
        {
            TotalValue = SalesDetailRows.Sum(s => s.TotalPrice);
        }
        /// <summary>
        /// Row reductions plus the invoice-level reduction. Example: 10 + 5 + 30 = 45.
        /// </summary>
        private void CalculateInvoiceReduction()
        {
            TotalReduction = SalesDetailRows.Sum(s => s.Reduction);
            TotalReduction += InvoiceReduction;
        }
        /// <summary>
        /// Through the NetValue setter, PaidValue follows for cash invoices.
        /// </summary>
        private void CalculateInvoiceNetValue()
        {
            NetValue = SalesDetailRows.Sum(s => s.NetValue);
        }
        /// <summary>
        /// Spreads the reduction first, so the row nets include it before TotalReduction and
        /// NetValue are summed.
        /// </summary>
        private void OnInvoiceReductionChange()
        {
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }

        /// <summary>
        /// Returns false only when no row is selected or the quantity is not positive. Otherwise it
        /// returns true, even when stock fell short and a group replacement was attempted.
        /// </summary>
        public async Task<bool> OnNewQuantityChange()
        {
            if (SelectedSalesDetail is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return false;
            }
            if (NewQuantity <= 0)
            {
                _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
                return false;
            }
            var measureUnit = SelectedSalesDetail.MeasureUnites.Where(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();
            // Example: 2 boxes of 12 need 24 pieces. With stock 30 and another row of the same
            // item holding 10 pieces, only 20 are available, so the group replacement is
            // attempted.
            var requiredQuantity = NewQuantity * measureUnit.PiceQuantity;

            var existQuanity = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
            var availableQuantity = _selectedInvDetailAvailableQuantity;
            availableQuantity -= existQuanity;

            if (!await CheckRequiredQuantityIsAvailableOnNewQuantityChange(requiredQuantity, availableQuantity))
            {
                CheckCanChangeInventory();
                // The editor is reset to the quantity of whatever row is now selected, or to 1
                // when none is.
                NewQuantity = SelectedSalesDetail is not null ? SelectedSalesDetail.Quantity : 1;
                return true;
            }

            SelectedSalesDetail.Quantity = NewQuantity;
            CalculateRowTotalPrice(SelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceNetValue();
            CheckCanChangeInventory();

            return true;
        }

        /// <summary>
        /// Writes the edited price into the selected row, then recomputes the row, the invoice
        /// total, the reduction shares and the net.
        /// </summary>
        public void OnNewPriceChange()
        {
            if (SelectedSalesDetail is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            if (NewPrice < 0)
            {
                _services.DisplayMessage(Messages.PriceShouldBeZeroOrMore);
                return;
            }
            SelectedSalesDetail.Price = NewPrice;
            CalculateRowTotalPrice(SelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceNetValue();
        }

        /// <summary>
        /// Changes only the selected row's reduction. TotalValue is unaffected, so the invoice
        /// reduction is not spread again.
        /// </summary>
        public void OnNewReductionChange()
        {
            if (SelectedSalesDetail is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            if (NewReduction < 0)
            {
                _services.DisplayMessage(Messages.DiscountShouldBeZeroOrMore);
                return;
            }
            SelectedSalesDetail.Reduction = NewReduction;
            // Reductions must adjust NetValue and NetValueWithoutInvoiceReduction
            // before the row is re-saved.
            CalculateRowNetValue(SelectedSalesDetail);
            AddToEditedInvoiceDetails(SelectedSalesDetail);
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }

        public void OnTotalValueChange()
        {
        }
        /// <summary>
        /// Switches the row to the first other unit while keeping the quantity figure. Example: 3
        /// pieces become 3 boxes of 12, and those 36 pieces are checked against stock. With only
        /// one unit, nothing happens.
        /// </summary>
        public void ChangeSelectedSalesDetailMeasureUnite()
        {
            if (SelectedSalesDetail is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            if (SelectedSalesDetail.MeasureUnites.Count() > 1)
            {
                var measureUnit = SelectedSalesDetail.MeasureUnites.Where(m => m.Id != SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();
                var requiredQuantity = SelectedSalesDetail.Quantity * measureUnit.PiceQuantity;
                var existQuanity = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
                var availableQuantity = _selectedInvDetailAvailableQuantity;
                availableQuantity -= existQuanity;
                if (!CheckRequiredQuantityIsAvailable(requiredQuantity, availableQuantity, Messages.RequiredQuantityGreatherThanAvailable, SelectedSalesDetail.Item.Value))
                    return;

                SelectedSalesDetail.MeasureUnit = new KeyValuePair { Key = measureUnit.Id, Value = measureUnit.Name };
                // Switching units adopts the new unit's customer-adjusted price, as used when rows
                // are created.
                NewPrice = decimal.Round(IxdaLor.ERP.Wpf.Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, measureUnit.Price, measureUnit), 3);
                // Moving to a box unit drops any fraction. Example: 2.5 becomes 2.
                if (measureUnit.PiceQuantity > 1)
                {
                    SelectedSalesDetail.Quantity = Math.Floor(SelectedSalesDetail.Quantity);
                    NewQuantity = SelectedSalesDetail.Quantity;
                }
                // Commits NewPrice to the row and recomputes all totals.
                OnNewPriceChange();
            }
        }
        /// <summary>
        /// Removes the selected row and records it in _removedInvoiceDetails for the next edit. The
        /// selection moves to the previous row, or to the new first row when the first row was
        /// removed. Example: removing index 2 selects index 1. The reduction is recomputed, because
        /// the row's own reduction leaves with it.
        /// </summary>
        public async Task RemoveSalesDetailRowAsync()
        {
            if (SelectedSalesDetail is null)
            {
                OnRemoveSalesDetailRowComplete();
                return;
            }
            int selectedIndex = SalesDetailRows.IndexOf(SelectedSalesDetail);

            _removedInvoiceDetails.Add(SelectedSalesDetail.ToEditModel());
            SalesDetailRows.Remove(SelectedSalesDetail);

            if (selectedIndex != 0)
            {
                SelectedSalesDetail = SalesDetailRows[selectedIndex - 1];
            }
            else
            {
                SelectedSalesDetail = SalesDetailRows.FirstOrDefault();
            }

            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
            OnRemoveSalesDetailRowComplete();
            CheckCanChangeInventory();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Adds a prepared row with batch picks, recomputes all totals, selects it and saves the
        /// draft. It is used by the group split and by the restore paths.
        /// </summary>
        public async Task AddSalesDetailRowAsync(InputDetailGridRow newSelectedSalesDetail)
        {
            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSelectedSalesDetail, newSelectedSalesDetail.Quantity);
            SalesDetailRows.Add(newSelectedSalesDetail);
            CalculateRowTotalPrice(newSelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(newSelectedSalesDetail);
            CalculateInvoiceNetValue();
            SelectedSalesDetail = newSelectedSalesDetail;
            await AutoDraftAsync();
        }
        /// <summary>
        /// Adds the incoming quantity to the row with the same item and unit, then recomputes and
        /// saves the draft.
        /// </summary>
        public async Task AddExistSalesDetailRowAsync(InputDetailGridRow salesDetailRow)
        {
            var existSaleDetailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
            existSaleDetailRow.Quantity += salesDetailRow.Quantity;
            CalculateRowTotalPrice(existSaleDetailRow);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(existSaleDetailRow);
            CalculateInvoiceNetValue();
            SelectedSalesDetail = existSaleDetailRow;
            await AutoDraftAsync();
        }
        #endregion


        // On product change handling //

        public void ChangeSelectedItem(bool moveUp)
        {
            // Moves the selection within the result list, stopping at either end. Example: moving
            // up from index 0 keeps index 0. Focus is returned to the item box in every case.
            if (SelectedItem != null)
            {
                int selectedIndex = ItemRows.IndexOf(SelectedItem);
                if (moveUp)
                {
                    if (selectedIndex != 0)
                        SelectedItem = ItemRows[selectedIndex - 1];
                }
                else
                {
                    int lastIndex = ItemRows.Count - 1;
                    if (selectedIndex != lastIndex)
                        SelectedItem = ItemRows[selectedIndex + 1];
                }
                OnSearchSelectedItemChange?.Invoke(this, null);
            }
            OnSelectAndFoucsItemCmb();
        }
        /// <summary>
        /// Delayed sales unlock PaidValue and start it at 0. Every other type locks it to NetValue.
        /// </summary>
        private void HandelPaidValue()
        {
            if (SelectedType == PaymentType.Delayed)
            {
                IsPaidValueEnable = true;
                PaidValue = 0;
            }
            else
            {
                IsPaidValueEnable = false;
                PaidValue = NetValue;
            }
        }
        /// <summary>
        /// Assigning an empty SearchItemName runs its setter, which clears the list and hides the
        /// results again.
        /// </summary>
        private async Task ClearItemRowsAsync()
        {
            ItemRows.Clear();
            SelectedItem = null;
            IsListBoxVisible = false;
            SearchItemName = string.Empty;
            CanDisplayItems = false;
            await Task.CompletedTask;
        }
        /// <summary>
        /// Resets the form for the next invoice and issues a new IdempotentId first. The selected
        /// inventory is kept, but it is unlocked because the rows are gone.
        /// </summary>
        private async Task ClearAsync()
        {
            IdempotentId = Guid.NewGuid();
            Date = DateTime.Now;
            Note = string.Empty;
            // The invoice reduction is reset while the old rows still exist. It is 0 before the
            // rows and totals are cleared.
            InvoiceReduction = 0;
            SalesDetailRows.Clear();
            // Clear "البحث عن" (account autocomplete text) and reset "العميل" to the default
            // cash account so the form is fully fresh for the next invoice.
            if (_cashCustomer != null)
            {
                // The backing field is written directly, so no account search is sent for the
                // cleared text.
                _searchTargetAccount = null;
                OnPropertyChange(this, nameof(SearchTargetAccount));
                TargetAccounts = new ObservableCollection<CustomerAccountModel> { _cashCustomer };
                _suppressAutoSaleType = true;
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                _suppressAutoSaleType = false;
            }
            CheckCanChangeInventory();
            TotalValue = 0;
            TotalReduction = 0;
            // A NetValue of 0 also sets PaidValue to 0 through the setter.
            NetValue = 0;
            ClearEditeLists();
            MultiPayments.Clear();
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        /// <summary>
        /// Resets the cached stock values used for add and quantity checks, and the displayed piece
        /// and box counts.
        /// </summary>
        private async Task ClearItemQuantity()
        {
            _searchItemAvailableQuantity = 0;
            _selectedInvDetailAvailableQuantity = 0;
            PiceAvailableQuantity = 0;
            BoxAvailableQuantity = 0;
            await Task.CompletedTask;
        }
        /// <summary>
        /// Clears both change-tracking lists. Called after loading and after clearing, so a new
        /// session of edits starts empty.
        /// </summary>
        private void ClearEditeLists()
        {
            _editedInvoiceDetails.Clear();
            _removedInvoiceDetails.Clear();
        }
        /// <summary>
        /// The inventory is locked while any row exists. Those rows' stock figures and batch picks
        /// came from the selected inventory.
        /// </summary>
        public void CheckCanChangeInventory()
        {
            if (SalesDetailRows.Count == 0)
                CanChangeInventory = true;
            else
                CanChangeInventory = false;
        }

        /// <summary>
        /// Filled by RemoveSalesDetailRowAsync and sent as RemovedDetails in every edit model. An
        /// entry is taken back out when a group replacement is undone.
        /// </summary>
        ICollection<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel> _removedInvoiceDetails = new List<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel>();
        /// <summary>
        /// One snapshot per saved row Id, refreshed each time that row is recalculated.
        /// </summary>
        ICollection<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel> _editedInvoiceDetails = new List<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel>();


        /// <summary>
        /// Total pieces of one item across all rows and units. Example: 2 boxes of 12 plus 5 pieces
        /// give 29.
        /// </summary>
        private decimal TryGetExistItemQuantity(Guid itemId)
        {
            decimal totalQuantityAsPiceUnitInTable = 0;
            var itemsInTable = SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList();
            foreach (var item in itemsInTable)
            {
                var itemPiceQuantity = item.MeasureUnites.Where(mu => mu.Id == item.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                var totalQuantity = item.Quantity * itemPiceQuantity;

                totalQuantityAsPiceUnitInTable += totalQuantity;
            }
            return totalQuantityAsPiceUnitInTable;
        }
        /// <summary>
        /// Same total minus the selected row's pieces. Example: 29 with the selected row holding 2
        /// boxes of 12 gives 5. Callers pass the selected row's own item id.
        /// </summary>
        private decimal TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(Guid itemId)
        {
            decimal quantityPiceUnit = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
            decimal selectedSaleDetailRowQuantityPiceUnit = SelectedSalesDetail.Quantity * quantityPiceUnit;

            decimal totalQuantityAsPiceUnitInTable = 0;
            var itemsInTable = SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList();
            foreach (var item in itemsInTable)
            {
                var itemPiceQuantity = item.MeasureUnites.Where(mu => mu.Id == item.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                var totalQuantity = item.Quantity * itemPiceQuantity;
                totalQuantityAsPiceUnitInTable += totalQuantity;
            }
            return totalQuantityAsPiceUnitInTable - selectedSaleDetailRowQuantityPiceUnit;
        }
        /// <summary>
        /// On a shortfall, shows the message formatted with the product name and returns focus.
        /// </summary>
        private bool CheckRequiredQuantityIsAvailable(decimal requiredQuantity, decimal availableQuantity, string message, string productName)
        {
            if (availableQuantity >= requiredQuantity)
                return true;
            _services.DisplayMessage(string.Format(message, productName));
            OnSelectAndFoucsItemCmb();
            return false;
        }
        /// <summary>
        /// On a shortfall, tries the group replacement and always returns false afterwards, so the
        /// caller resets the quantity editor.
        /// </summary>
        private async Task<bool> CheckRequiredQuantityIsAvailableOnNewQuantityChange(decimal requiredQuantity, decimal availableQuantity)
        {
            if (availableQuantity >= requiredQuantity)
                return true;

            await GetAllItemsInGroupOnChangeQuantityAsync();
            OnSelectAndFoucsItemCmb();
            return false;
        }

        /// <summary>
        /// Rows without an Id have no server record yet and are skipped. An existing entry is
        /// replaced, so each Id appears at most once.
        /// </summary>
        private void AddToEditedInvoiceDetails(InputDetailGridRow saleDetail)
        {
            if (saleDetail.Id == Guid.Empty) return;
            var existEditItem = _editedInvoiceDetails.SingleOrDefault(e => e.Id == saleDetail.Id);
            if (existEditItem != null)
            {
                _editedInvoiceDetails.Remove(existEditItem);
                _editedInvoiceDetails.Add(saleDetail.ToEditModel());
            }
            else
            {
                _editedInvoiceDetails.Add(saleDetail.ToEditModel());
            }
        }

        /// <summary>
        /// Colours the selected row when it is flagged for sale alerts, and always returns focus to
        /// the item box.
        /// </summary>
        private void DisplayNotifyRow()
        {
            if (SelectedSalesDetail is not null && SelectedSalesDetail.IsAlertInSale)
            {
                SelectedSalesDetail.SetNotifyRowColor();
            }
            OnSelectAndFoucsItemCmb();
        }
        /// <summary>
        /// Both overloads check the create permission. The Guid overload serves the parameterised
        /// commands, including EditCommand, and ignores its argument.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.SalesInvoice_Create);
        }
        private bool CanCreate(Guid id)
        {
            return _currentUser.HasPermission(EnumPermission.SalesInvoice_Create);
        }

    }
}
