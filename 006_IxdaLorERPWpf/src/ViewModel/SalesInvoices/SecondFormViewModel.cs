/*
 * Holds the state behind a WPF sales invoice form: header fields such as number, date, note,
 * customer, marketer and payment type, the item search options, the chosen inventory and item
 * unit, and the grid of detail rows. Most setters store a value, raise a change notification and
 * then trigger follow-on work. Totals are rounded to three places, a cash or zero net value is
 * copied into the paid value, and balance and search lookups are started without being awaited.
 * Two constructors build the same set of commands, all but one gated by CanCreate, and each
 * instance gets a fresh IdempotentId. Several options are read from ERPSettingProperty and some
 * setters write them back.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows;
using static IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty;


namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    public partial class SecondFormViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged, IMultiPaymentSource
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when the view has not subscribed.
        /// </summary>
        public event System.Action PaymentMethodLoaded = () => { };
        public event System.Action RemoveSalesDetailRowComplete = () => { };
        public event System.Action CreateInvoiceComplete = () => { };
        public event System.Action SelectAndFoucsItemCmb = () => { };
        public event System.Action SelectedItemChange = () => { };
        public event System.EventHandler OnItemAdded = (a, b) => { };
        public event System.EventHandler OnSearchSelectedItemChange = (a, b) => { };
        /// <summary>
        /// Hands a collection of key/value pairs to the subscriber together with the sender.
        /// </summary>
        public event System.EventHandler<ObservableCollection<KeyValuePair>> OpenItemsSameBarcodeView = (a, b) =>{ };
        public event System.EventHandler OnEditeInvoiceSucceded = (a, b) => { };
        /// <summary>
        /// The window passed to the constructor; the same window is also given to ERPServices.
        /// </summary>
        private readonly IxdaLor.ERP.Wpf.IxdaLorApp.IWindow _hostWindow;
        protected readonly ERPServices _services;
        private Guid _defaultPaymentAccountId;
        private readonly IMediator _mediator;
        private PaymentType _selectedType;
        public string PaymentAccountName { get;  set; }
        private int _number;
        private decimal _totalValue;
        private decimal _totalReduction;
        private decimal _paidValue;
        private string _note;
        private CustomerAccountModel? _selectedTargetAccount;
        private CustomerAccountModel? _selectedMarketerAccount;
        private bool _isMarketerVisible;
        private string _searchTargetAccount;
        private string _searchMarketerAccount;
        private string _searchNameOrBarcode;
        private string _LastItem;
        public string LastItem
        {
            get { return _LastItem; }
            set
            {
                _LastItem = value;
                OnPropertyChange();
            }
        }
        public bool IsDecimalAllowed
        {
            get { return _isDecimalAllowed; }
            set
            {
                _isDecimalAllowed = value;
                OnPropertyChange();
            }
        }
        private SalesModel? _selectedItem;
        private bool _isListBoxVisible;
        private InputDetailGridRow? _selectedSalesDetail;
        private decimal _invoiceReduction;
        private decimal _netValue;
        private decimal _newQuantity;
        private decimal _newPrice;
        private decimal _newDiscount;
        private bool _isPaidValueEnable;
        private decimal _invoiceReductionPercentage;
        private bool _directinsertion;
        private bool _functionKeys;
        private bool _cmbNameVisibility;
        private string _itemBarcode;
        private InvSalesModel _selectedInventory;
        private decimal _piceAvailableQuantity;
        private int _boxAvailableQuantity;
        private bool _isInventorySelected;
        /// <summary>
        /// Product search starts in by-name mode.
        /// </summary>
        private IxdaLor.ERP.Core.Models.Enums.ItemDamages.ProductSearch _selectedProductSearch = IxdaLor.ERP.Core.Models.Enums.ItemDamages.ProductSearch.ByName;
        private ItemUnitsModel _selectedItemUnit;
        /// <summary>
        /// The barcode combo starts visible, unlike the other combo visibility flags, which start
        /// false.
        /// </summary>
        private bool _cmbBarcodeVisibility = true;
        private bool _isDecimalAllowed;
        private string _searchItemName;
        private bool _canDisplayItems;
        private bool _includeZeroQuantities;
        private bool _isSearching;
        /// <summary>
        /// Public backing field for ItemsCount; the property's setter fills it from ItemRows.Count.
        /// </summary>
        public int itemsCount;
        private CancellationTokenSource _searchCancellationTokenSource;
        private TaskCompletionSource<bool> _currentSearchCompletion;
        private decimal _totalPiecesCount;
        private decimal _totalBoxesCount;
        private decimal _searchItemAvailableQuantity;
        private decimal _selectedInvDetailAvailableQuantity;
        private bool _unitType;
        private bool _isEditSalesPrice;
        private bool _isEditProcess;
        private bool _certified;
        private ExtendOutputModel _invoice;
        private bool _isMeasureUnitEditQuantityVisbilty;
        private bool _isNotMeasureUnitEditQuantityVisbilty;
        private decimal _editPrice;
        private bool _cmbOrigenNumberVisibility;
        private string _searchOrigenNumberName;
        /// <summary>
        /// Taken from WpfCurrentUser.Shared when the instance is created.
        /// </summary>
        public readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        //PaymentAccount
        private readonly Guid _treasuryAccountId = ERPSettingProperty.TreasuryAccountId;

        //Commission
        private readonly decimal _directSellingCommission = ERPSettingProperty.DirectSellingCommission;
        /// <summary>
        /// Like the commission rate above, each of these rates is copied from settings when the
        /// object is constructed.
        /// </summary>
        private readonly decimal _ordersCommission = ERPSettingProperty.OrdersCommission;
        private readonly decimal _jumletAljumlaCommission = ERPSettingProperty.JumletAljumlaCommission;
        private readonly decimal _jumlaCommission = ERPSettingProperty.JumlaCommission;
        private readonly decimal _sectoralCommission = ERPSettingProperty.SectoralCommission;
        /// <summary>
        /// Defaults to the moment the view model was created.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private ObservableCollection<KeyValuePair> _paymentAccounts = [];
        private ObservableCollection<KeyValuePair> _paymentMethodAccounts = [];
        private ObservableCollection<CustomerAccountModel> _targetAccounts = [];
        private ObservableCollection<CustomerAccountModel> _marketerAccounts = [];
        private ObservableCollection<SalesModel> _itemRows = [];
        private ObservableCollection<InputDetailGridRow> _salesDetailRows = [];
        /// <summary>
        /// Starts from the PrintSalesInvoices setting, but IsPrint's setter does not write changes
        /// back, unlike Directinsertion and FunctionKeys.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintSalesInvoices;
        private ObservableCollection<InvSalesModel> _inventories = [];
        private bool _canChangeInventory = true;
        /// <summary>
        /// Get-only, so views bind to one collection for the object's lifetime; MultiPaymentsSum
        /// and related values are computed from it on every read.
        /// </summary>
        public ObservableCollection<MultiPaymentRow> MultiPayments { get; } = new();
        /// <summary>
        /// Stays Guid.Empty with the first constructor; the second constructor sets it from its
        /// argument.
        /// </summary>
        public Guid _salesInvoceId = Guid.Empty;
        private ObservableCollection<ItemUnitsModel> _itemMeasureUnits = [];
        /// <summary>
        /// Quantity for a new row defaults to one.
        /// </summary>
        private decimal _insertQuantity = decimal.One;
        /// <summary>
        /// Both search options default to true.
        /// </summary>
        private bool _includeSpace = true;
        private bool _anyWord = true;
        private bool _canExcute = true;
        /// <summary>
        /// Uses the EditModel alias declared above, which points to the SalesInvoiceDetail model
        /// rather than the SalesInvoice one.
        /// </summary>
        private ICollection<EditModel> _removedInvoiceDetails = [];
        public event System.Action SuccessSplitDetail = () => { };
        private decimal _nextBalance;
        private decimal previousBalance;
        private decimal _originalReminder;
        private Guid _originalReminderAccountId;
        private int _nextBalanceRequest;
        private decimal _splitQuantity;
        private decimal _splitPrice;
        /// <summary>
        /// Builds a view model without an invoice id, resolving IMediator from the global service
        /// provider. Setting SelectedType to cash already runs HandelPaidValue through its setter,
        /// so the explicit call at the end runs it a second time.
        /// </summary>
        public SecondFormViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
        {
            // The split command is built without the CanCreate predicate, so it is not gated the
            // way the other commands are.
            SplitDetailCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.SplitSelectedDetailAsync);
            _mediator = IxdaLor.ERP.Wpf.Helpers.ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            _hostWindow = window;
            _services = new ERPServices(window);
            // Assigning through the properties rather than the fields raises notifications and
            // also writes the same values back into ERPSettingProperty.
            FunctionKeys = ERPSettingProperty.FunctionKeys;
            Directinsertion = ERPSettingProperty.DirectInsertion;
            RemoveSalesDetailRowCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.SafeCreateWithCashAsync, CanCreate);
            EditCommand = new TalroNex.MVVM.ViewModel.RelayCommand<Guid>(this.SafeEditAsync, CanCreate);
            PaymentMethodCommand = new TalroNex.MVVM.ViewModel.RelayCommand<Guid>(this.SafeCreateWithPaymentMethodAsync, CanCreate);
            InsertSalesDetailRowCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.InsertSalesDetailRowAsync, CanCreate);
            // A new id per instance; any repeated submit from the same form carries the same id.
            IdempotentId = Guid.NewGuid();
            SelectedType = PaymentType.cash;
            HandelPaidValue();
        }
        /// <summary>
        /// Takes an invoice id and wires the same commands as the other constructor, but it does
        /// not assign SelectedType, so the payment type keeps the enum's default value until
        /// something sets it.
        /// </summary>
        public SecondFormViewModel(Guid salesInvoceId, IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
        {
            SplitDetailCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.SplitSelectedDetailAsync);
            _hostWindow = window;
            _services = new ERPServices(window);
            FunctionKeys = ERPSettingProperty.FunctionKeys;
            Directinsertion = ERPSettingProperty.DirectInsertion;
            RemoveSalesDetailRowCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.SafeCreateWithCashAsync, CanCreate);
            PaymentMethodCommand = new TalroNex.MVVM.ViewModel.RelayCommand<Guid>(this.SafeCreateWithPaymentMethodAsync, CanCreate);
            InsertSalesDetailRowCommand = new TalroNex.MVVM.ViewModel.RelayCommand(this.InsertSalesDetailRowAsync, CanCreate);
            EditCommand = new TalroNex.MVVM.ViewModel.RelayCommand<Guid>(this.SafeEditAsync, CanCreate);
            // Stored before HandelPaidValue runs, so that call already sees the id.
            _salesInvoceId = salesInvoceId;
            IdempotentId = Guid.NewGuid();
            HandelPaidValue();
        }

        public TalroNex.MVVM.ViewModel.RelayCommand RemoveSalesDetailRowCommand { get;}
        public TalroNex.MVVM.ViewModel.RelayCommand CashCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand<Guid> PaymentMethodCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand InsertSalesDetailRowCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand<Guid> EditCommand { get; }
        /// <summary>
        /// Computed from IsEditProcess, so the view only refreshes it when a notification for this
        /// name is raised.
        /// </summary>
        public bool ShowSplitSalesLineButton => IsEditProcess;
        public Guid IdempotentId { get; private set; }
        /// <summary>
        /// Summed on every read. Example: payment rows of 30 and 50 give 80; with PaidValue 100,
        /// MultiPaymentsRemaining is 20.
        /// </summary>
        public decimal MultiPaymentsSum => MultiPayments.Sum(p => p.Value);
        public decimal MultiPaymentsRemaining => PaidValue - MultiPaymentsSum;
        /// <summary>
        /// Any row at all switches the form into multi-payment mode.
        /// </summary>
        public bool IsMultiPaymentMode => MultiPayments.Count > 0;
        public decimal PreviousBalance
        {
            get => previousBalance;
            // The balance recalculation is started but not awaited, so the setter returns before
            // it finishes; GetAwaiter only obtains an awaiter and does not block.
            set { previousBalance = value; OnPropertyChange(); GetNextAccountBalanceAsync().GetAwaiter(); }
        }
        public decimal NextBalance {
            get =>_nextBalance;
            set { _nextBalance = value; OnPropertyChange(); }
        }
        public bool Directinsertion
        {
            get => _directinsertion;
            set
            {
                _directinsertion = value;
                // Persists the choice into the shared settings each time it changes.
                ERPSettingProperty.DirectInsertion = value;
                OnPropertyChange();
            }
        }
        public bool FunctionKeys
        {
            get => _functionKeys;
            set
            {
                _functionKeys = value;
                ERPSettingProperty.FunctionKeys = value;
                OnPropertyChange();
            }
        }
        public bool IsPrint
        {
            get { return _isPrint; }
            set { _isPrint = value; OnPropertyChange(); }
        }
        /// <summary>
        /// IncludeZeroQuantities, IncludeSpace and AnyWord share the same setter pattern: store and
        /// notify, rerun the search or clear its results, then save the option to settings.
        /// </summary>
        public bool IncludeZeroQuantities
        {
            get => _includeZeroQuantities;
            set
            {
                _includeZeroQuantities = value;
                OnPropertyChange();
                // The field is set before the search starts, so the search already sees the new
                // option. With blank search text the item list is cleared and hidden instead.
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    // The search task is discarded, so the setter does not wait for the results.
                    _ = AdvancedSearchItemAsync();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchIncludeZeroQuantity = value;
            }
        }

        /// <summary>
        /// Search with whitespaces
        /// </summary>
        public bool IncludeSpace
        {
            get => _includeSpace;
            set
            {
                _includeSpace = value;
                OnPropertyChange();
                // Same rule as IncludeZeroQuantities: search again only when there is search text,
                // otherwise empty the item list.
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    _ = AdvancedSearchItemAsync();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchIncludeSpace = value;
            }
        }

        /// <summary>
        /// Any word
        /// </summary>
        public bool AnyWord
        {
            get => _anyWord;
            set
            {
                _anyWord = value;
                OnPropertyChange();

                // Same search-or-clear step as the two options above, run before the option is
                // saved to settings.
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    _ = AdvancedSearchItemAsync();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchAnyWord = value;
            }
        }
        public int ItemsCount
        {
            get { return itemsCount; }
            // Any assignment stores ItemRows.Count and ignores the assigned value, so setting this
            // property acts as a refresh of the count.
            set { itemsCount = ItemRows.Count; OnPropertyChange(); }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange();
            }
        }

        public PaymentType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                OnPropertyChange();
                // Runs after the notification, so HandelPaidValue sees the new payment type.
                HandelPaidValue();
            }
        }

        public decimal TotalValue
        {
            get => _totalValue;
            set
            {
                // Rounded to three decimals with banker's rounding before notifying. Example:
                // 12.34567 is stored as 12.346, and OnTotalValueChange then runs with that value.
                _totalValue = decimal.Round(value, 3);
                OnPropertyChange();
                OnTotalValueChange();
            }
        }

        public decimal TotalPiecesCount
        {
            // Reads pass the stored count through TrimDecimal, while the setter stores the value
            // unchanged.
            get => _totalPiecesCount.TrimDecimal();
            set
            {
                _totalPiecesCount =value;
                OnPropertyChange();
            }
        }
        public decimal TotalBoxesCount
        {
            get => _totalBoxesCount.TrimDecimal();
            set
            {
                _totalBoxesCount =value;
                OnPropertyChange();
            }
        }

        public decimal TotalReduction
        {
            get => _totalReduction;
            set
            {
                // Stored as an absolute value, so -4.5 and 4.5 both become 4.5.
                _totalReduction = decimal.Round(Math.Abs(value), 3);
                OnPropertyChange();
            }
        }

        public decimal NetValue
        {
            get => _netValue;
            set
            {
                _netValue = decimal.Round(value, 3);
                OnPropertyChange();
                // For a cash sale, or when the net value is zero, the paid value follows the net
                // value. Example: a delayed sale with net 250 leaves PaidValue unchanged, while a
                // net value of 0 sets PaidValue to 0 for any payment type.
                if(SelectedType == PaymentType.cash || NetValue == decimal.Zero)
                {
                    // PaidValue's own setter also starts a balance lookup, so in this branch the
                    // next balance is requested twice.
                    PaidValue = NetValue;
                }
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }
        public decimal PaidValue
        {
            get => _paidValue;
            set
            {
                _paidValue = decimal.Round(value, 3);
                // Every change, including the copy from NetValue, starts a balance recalculation
                // without waiting for it.
                OnPropertyChange(); GetNextAccountBalanceAsync().GetAwaiter();
            }
        }
        public bool IsPaidValueEnable
        {
            get { return _isPaidValueEnable; }
            set
            {
                _isPaidValueEnable = value;
                OnPropertyChange();
            }
        }
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChange();
            }
        }
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChange();
            }
        }

        
        public decimal InvoiceReductionPercentage
        {
            get { return _invoiceReductionPercentage; }
            // Rounds to four places. Setting the percentage directly does not recompute
            // InvoiceReduction.
            set { _invoiceReductionPercentage = decimal.Round( value,4); OnPropertyChange(); }
        }
        public decimal InvoiceReduction
        {
            get => _invoiceReduction;
            set
            {
                // A zero total forces the reduction to 0; otherwise the absolute value is rounded
                // to three places. Example: with TotalValue 200, -15 is stored as 15.
                _invoiceReduction = TotalValue !=decimal.Zero? decimal.Round(Math.Abs(value),3):0.000M;
                OnPropertyChange();
                // The field is written directly, bypassing the percentage setter and its
                // four-place rounding, so here the percentage is rounded to three places. Example:
                // TotalValue 300 and reduction 10 give 3.333.
                _invoiceReductionPercentage = decimal.Round(TotalValue != decimal.Zero ? (InvoiceReduction / TotalValue) * 100 : 0.000M,3);
                OnPropertyChange(nameof(InvoiceReductionPercentage));
                // Runs only after both the amount and the percentage are updated, so it sees
                // matching values.
                OnInvoiceReductionChange();
            }
        }


        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get => _paymentAccounts;
            set
            {
                _paymentAccounts = value;
                OnPropertyChange();
            }
        }
        public ObservableCollection<KeyValuePair> PaymentMethodAccounts
        {
            get => _paymentMethodAccounts;
            set
            {
                _paymentMethodAccounts = value;
                OnPropertyChange();
            }
        }
        public ObservableCollection<CustomerAccountModel> TargetAccounts
        {
            get => _targetAccounts;
            set
            {
                _targetAccounts = value;
                OnPropertyChange();
            }
        }
        public CustomerAccountModel? SelectedTargetAccount
        {
            get => _selectedTargetAccount;
            set
            {
                _selectedTargetAccount = value;

                OnPropertyChange();

                if (SelectedTargetAccount is not null)
                {
                    // Agent and QuadPartite accounts show the marketer picker; any other type
                    // hides it and empties the marketer list.
                    if(SelectedTargetAccount.Type == IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType.Agent ||SelectedTargetAccount.Type == IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType.QuadPartite)
                    {
                        IsMarketerVisible = true;
                        
                    }
                    else
                    {
                        IsMarketerVisible = false;
                        MarketerAccounts.Clear();
                    }
                    // The payment type is derived only outside edit mode, so loading an existing
                    // invoice keeps its stored type. The account's DefaultSaleType wins. Without
                    // it, a name containing the fixed text below means cash, and anything else
                    // means Delayed.
                    if (!IsEditProcess)
                    {
                        if (value.DefaultSaleType.HasValue) SelectedType = value.DefaultSaleType.Value;
                        else
                        {
                            if (value.Name.Contains("زبون نقدي"))
                                SelectedType = PaymentType.cash;
                            else
                                SelectedType = PaymentType.Delayed;
                        }
                    }
                    // The balance lookup starts for every non-null account and is not awaited;
                    // setting the account to null only raises the notification.
                    GetAccountBalanceAsync().GetAwaiter();
                }
                
            }
        }
        public ObservableCollection<CustomerAccountModel> MarketerAccounts
        {
            get => _marketerAccounts;
            set
            {
                _marketerAccounts = value;
                OnPropertyChange();
            }
        }
        public CustomerAccountModel? SelectedMarketerAccount
        {
            get => _selectedMarketerAccount;
            set
            {
                _selectedMarketerAccount = value;
                OnPropertyChange();
            }
        }
        public bool IsMarketerVisible
        {
            get => _isMarketerVisible;
            set
            {
                _isMarketerVisible = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<InvSalesModel> Inventories
        {
            get => _inventories;
            set
            {
                _inventories = value;
                OnPropertyChange();
            }
        }

        public InvSalesModel SelectedInventory
        {
            get => _selectedInventory;
            set
            {
                _selectedInventory = value;
                OnPropertyChange();
                // A non-null inventory also raises SelectAndFoucsItemCmb through
                // OnSelectAndFoucsItemCmb, so the view can move focus to the item combo.
                if (SelectedInventory is not null)
                {
                    IsInventorySelected = true;
                    OnSelectAndFoucsItemCmb();
                }
                else
                {
                    IsInventorySelected = false;
                }

            }
        }
        public bool CanChangeInventory
        {
            get => _canChangeInventory;
            set
            {
                _canChangeInventory = value;
                OnPropertyChange();
            }
        }

        public decimal PiceAvailableQuantity
        {
            get => _piceAvailableQuantity.TrimDecimal();
            set
            {
                _piceAvailableQuantity = value;
                OnPropertyChange();
            }
        }

        public int BoxAvailableQuantity
        {
            get => _boxAvailableQuantity;
            set
            {
                _boxAvailableQuantity = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<InputDetailGridRow> SalesDetailRows
        {
            get => _salesDetailRows;
            set
            {
                _salesDetailRows = value;
                OnPropertyChange();
            }
        }
        public InputDetailGridRow? SelectedSalesDetail
        {
            get => _selectedSalesDetail;
            set
            {
                _selectedSalesDetail = value;
                OnPropertyChange();
                // Copies the row's quantity, price (rounded to three places) and reduction into
                // the editing fields. Decimals are allowed only when the row's unit value equals
                // the fixed unit name used in SelectedItemUnit. Clearing the selection runs
                // ClearItemQuantity and does not await it.
                if (SelectedSalesDetail is not null)
                {
                    NewQuantity = SelectedSalesDetail.Quantity;
                    IsDecimalAllowed = (SelectedSalesDetail.MeasureUnit.Value == "قطعة");
                    NewPrice = decimal.Round(SelectedSalesDetail.Price, 3);
                    NewReduction = SelectedSalesDetail.Reduction;
                    // Raised with null event arguments.
                    OnItemAdded?.Invoke(this, null);
                    OnSelectedSalesDetailChange().GetAwaiter();
                }
                else
                {
                    ClearItemQuantity().GetAwaiter();
                }
            }
        }

        public ObservableCollection<SalesModel> ItemRows
        {
            get => _itemRows;
            set
            {
                _itemRows = value;
                OnPropertyChange();
            }
        }
        public SalesModel? SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                // A null value leaves LastItem as it was and only raises the notification.
                if (value is not null)
                {
                    LastItem = value.Item.Value;
                    OnPropertyChange(nameof(LastItem)); 
                    OnPropertyChange();
                }
                OnPropertyChange();
            }
        }

        public ObservableCollection<ItemUnitsModel> ItemMeasureUnits
        {
            get
            {
                return _itemMeasureUnits;
            }
            set
            {
                _itemMeasureUnits = value;
                OnPropertyChange();
            }
        }

        public bool UnitType
        {
            get { return _unitType; }
            // Stores the value without raising a change notification, so bound controls do not see
            // updates.
            set
            {
                _unitType = value;
            }
        }

        public ItemUnitsModel SelectedItemUnit
        {
            get { return _selectedItemUnit; }
            set
            {
                _selectedItemUnit = value;
                if (value is not null)
                {
                    // Same fixed unit name as in SelectedSalesDetail: only that unit allows
                    // decimal quantities. A null unit leaves IsDecimalAllowed as it was.
                    if (value.Name == "قطعة")
                    {
                        IsDecimalAllowed = true;
                    }
                    else
                    {
                        IsDecimalAllowed = false;
                    }
                }
                // Raises a notification for InsertQuantity as well, so bindings re-read the
                // quantity after the unit changes.
                OnPropertyChange(nameof(InsertQuantity));
                OnPropertyChange();
                // A selected unit overwrites NewPrice with that unit's price, rounded to three
                // places.
                if (SelectedItemUnit is not null)
                    NewPrice = decimal.Round(SelectedItemUnit.Price, 3);
            }
        }

        public decimal InsertQuantity
        {
            get { return _insertQuantity; }
            set
            {
                _insertQuantity = value;
                OnPropertyChange();
            }
        }
        public bool IsListBoxVisible
        {
            get => _isListBoxVisible;
            set
            {
                _isListBoxVisible = value;
                OnPropertyChange();
            }
        }
        public bool IsInventorySelected
        {
            get { return _isInventorySelected; }
            set
            {
                _isInventorySelected = value;
                OnPropertyChange();
            }
        }
        public bool CanDisplayItems
        {
            get => _canDisplayItems;
            set
            {
                _canDisplayItems = value;
                OnPropertyChange();
            }
        }
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChange();
            }
        }
        public string SearchTargetAccount
        {
            get => _searchTargetAccount;
            set
            {
                _searchTargetAccount = value;
                OnPropertyChange();
                // Blank or whitespace text only raises the notification. Otherwise a new account
                // search starts and is not awaited.
                if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
                {
                    OnSearchTargetAccountChange().GetAwaiter();
                }
            }
        }
    }
}
