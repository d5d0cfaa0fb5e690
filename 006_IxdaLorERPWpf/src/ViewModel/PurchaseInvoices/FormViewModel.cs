/*
 * Holds the state and commands of a purchase invoice entry form as a partial view model. It keeps
 * backing fields for the invoice header, item entry, expenses and grid layout, the commands built
 * in the constructor, and bindable properties that raise change notifications. The main logic
 * links the cost Price, a profit percentage and three tiers of box and piece sale prices. Setting
 * ProfitPercentage writes sale prices through ApplyMarginToSalePrice, while editing a sale price
 * directly makes the percentage be computed from the prices again. Box and piece prices derive
 * each other depending on the configured view type and the pieces-per-box count, and guard flags
 * stop these setters from feeding back into the margin.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Search;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public partial class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Stored from the constructor argument together with _indexViewModel.
        /// </summary>
        private bool _fromIndex;
        /// <summary>
        /// Created in the constructor from the window passed in, so each form instance has its own
        /// services object.
        /// </summary>
        protected ERPServices _erpServices;
        private IndexViewModel _indexViewModel;
        private PurchaseInvoiceValidation _validation;
        private KeyValuePair _selectedDepartmentRow;
        private bool _isDepartmentVisible;
        private CancellationTokenSource _filterItemCancellationTokenSource;
        private bool _isUpdatingItemSelectedRow;
        private PurchaseExpenseGridRow _purchaseExpenseSelectedRow;
        private KeyValuePair _expenseSelectedRow;
        private OutputModel _expenseCurrencieSelectedRow;
        private PurchaseInvoiceDetailsRow _purchaseInvoiceSelectedRow;
        private AccountCustomRow _paymentMethodSelectedRow;
        private KeyValuePair _inventorySelectedRow;
        private OutputModel _currencieSelectedRow;
        private KeyValuePair _accountSelectedRow;
        private MeasureUnitWQuntityModelCostom _itemSelectedRow;
        private MeasureUnitModel _measureUnitSelectedRow;
        /// <summary>
        /// While true, ReapplyMarginOnCostChange does not apply the configured automatic margin, so
        /// prices loaded for an item are not overwritten.
        /// </summary>
        private bool _loadingItemPrices;
        private MeasureUnitModel _measureUnitEditSelectedRow;
        private string _accountSeacrchValue;
        private string _itemSeacrchValue;
        private string _imagePath;
        private string _note;
        private string _supplierInvoiceNumber;
        private int _number;
        private decimal _editQuantity;
        private decimal _totelReduction;
        private decimal _totelExpenses;
        private decimal _totelExchangeExpenses;
        private decimal _reduction;
        private decimal _expenses;
        private decimal _price;
        private decimal _unitCost;
        private decimal _itemTotelReduction;
        private decimal _itemTotelExpenses;
        private decimal _paidValue;
        private decimal _totelItemReduction;
        private decimal _editPrice;
        private decimal _value;
        private decimal _totelPriceWithExpenses;
        private decimal _newExchangeRate;
        private decimal _totelPurchaseNetLiby;
        private bool _isDropDown;
        private bool _canChangePrice;
        private bool _isEditPrice;
        private bool _isEditQuantity;
        private decimal totelPurchasePriceee;
        private bool _cmbBarcodeVisibility;
        private string _itemBarcode;
        private bool _isTwoMeasureUnit;
        private decimal _piceSalePrice;
        private decimal _boxSalePrice;
        private bool alertInPurchase;
        private int _day;
        private int _month;
        private int _year;
        private readonly ExportImportExecl _exportImportExecl;
        private readonly ObservableCollection<MeasureUnitWQuntityModelCostom> _origenNumber;
        private int itemBarcodeWidth;
        private int _itemBarcodeColumnSpan;
        private int _ItemBarcodeColumn;
        private int _boxSalePriceColumn;
        private int _piceSalePriceColumn;
        private bool _isExpiryDate;
        private bool _isYearMonthDay;
        private int _expiryDateColumn;
        private int _typeRow;
        private bool _fourdPurchaseInvoiceViewGrid;
        private bool _firstPurchaseInvoiceViewGrid;
        private bool _secondPurchaseInvoiceView;
        private bool _functionKeys;
        private decimal previousBalance;
        private decimal _originalReminder;
        private Guid _originalReminderAccountId;
        private int _nextBalanceRequest;
        private decimal _nextBalance;
        private bool _cmbOrigenNumberVisibility;
        private string _origenNumberSeacrchValue;
        private string _LockerSeacrchValue;
        private KeyValuePair _lockerSelectedRow;
        private string _strBoxPrice;
        private int _currntQuantityOfBox;
        private bool _isTwoMeasureUnitVisbilty;
        private bool _isExpiryDateVisibility;
        private bool erditLoded;
        private string _strPriceLiby;
        private string _strPiceOfBox;
        private bool _isSizingVisibility;
        private bool _notIsSizingVisibility;
        private bool _isNotTwoMeasureUnitVisbilty;
        private bool _isTwoMeasureUnitForPriceVisbilty;
        private bool _isTwoMeasureUnitForEditQuantityVisbilty;
        private bool _isNotTwoMeasureUnitForEditQuantityVisbilty;
        private string _currentItem;
        private bool _isDecimalAllowed;
        private decimal _lastPurchasePicePrice;
        private decimal _lastPurchaseBoxPrice;
        private int _boxQuantity;
        private decimal _piceQuantity;
        private decimal _profitPercentage;
        /// <summary>
        /// Re-entrancy guard set only for the duration of ApplyMarginToSalePrice. It stops
        /// NotifyProfitPercentage from treating the sale price writes done there as manual edits,
        /// and it stops nested applies.
        /// </summary>
        private bool _isApplyingMargin;
        /// <summary>
        /// When true, ProfitPercentage returns the stored _profitPercentage instead of computing it
        /// from the prices. The ProfitPercentage setter sets it, and a manual sale price edit
        /// clears it through NotifyProfitPercentage.
        /// </summary>
        private bool _marginIsSource;
        private decimal _secondBoxSalePrice;
        private decimal _thirdBoxSalePrice;
        private decimal _secondPiceSalePrice;
        private decimal _thirdPiceSalePrice;
        private decimal _boxSaleEditPrice;
        private decimal _piceSaleEditPrice;
        private int _piceSaleEditPriceTabIndex;
        private int _boxSaleEditPriceTabIndex;
        private int _boxSaleEditPriceColumn;
        private int _piceSaleEditPriceColumn;
        private int quantityOfBoxOnEdit;
        private decimal _splitQuantity;
        private decimal _splitPrice;

        /// <summary>
        /// Used as the number of pieces in a box when converting between box and piece prices.
        /// Every division by it is guarded by a check that it is above zero.
        /// </summary>
        private int QuantityOfPice { get; set; }

        public bool CanSearch { get; set; }

        /// <summary>
        /// Built in the constructor around FilterItemAsync with the argument 300, so item filtering
        /// runs through this object and not directly from the search text.
        /// </summary>
        public DebouncedSearchState ItemSearch { get; }

        public DebouncedSearchState AccountSearch { get; }

        /// <summary>
        /// Shared current-user instance. IsDepartmentVisible reads its IsMainDepartment flag.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private PurchaseInvoiceDetailsRow purchaseInvoiceDetailsFromExcelRow = new PurchaseInvoiceDetailsRow();
        private ObservableCollection<KeyValuePair> _departmentRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<AccountCustomRow> _paymentMethodRows = new ObservableCollection<AccountCustomRow>();
        private ObservableCollection<KeyValuePair> _inventoryRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _accountRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<MeasureUnitWQuntityModelCostom> _itemRows = new ObservableCollection<MeasureUnitWQuntityModelCostom>();
        private ObservableCollection<MeasureUnitModel> _measureUnitRows = new ObservableCollection<MeasureUnitModel>();
        private ObservableCollection<MeasureUnitModel> _measureUnitEditRows = new ObservableCollection<MeasureUnitModel>();
        private ObservableCollection<KeyValuePair> _expenseClassificationRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _expenseRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<PurchaseInvoiceDetailsRow> _purchaseInvoiceDetailsRows = new ObservableCollection<PurchaseInvoiceDetailsRow>();
        private ObservableCollection<PurchaseExpenseGridRow> _purchaseExpenseGridRows = new ObservableCollection<PurchaseExpenseGridRow>();
        private ObservableCollection<OutputModel> _expenseCurrencieRows = new ObservableCollection<OutputModel>();
        /// <summary>
        /// Starts as an already completed task, so awaiting it before any price load has started
        /// finishes immediately.
        /// </summary>
        private Task _priceLoadInFlight = Task.CompletedTask;
        private InvoiceClassification _classification = InvoiceClassification.Local;
        private PaymentType _type = PaymentType.cash;
        private DateTime _date = DateTime.Now;
        private DateTime _supplierInvoiceDate = DateTime.Now;
        private DateTime? _expiryDate = DateTime.Now;
        private decimal _quantity = 1m;
        private bool _isPaidValue = true;
        /// <summary>
        /// Default comes from the setting when the view model is created. Later changes to the
        /// setting do not reach this field by themselves.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintPurchaseInvoices;
        private bool _canAddExpenses = true;
        private ProductSearch _selectedProductSearch = ProductSearch.ByName;
        private bool _cmbNameVisibility = true;
        private bool _canExcute = true;
        private bool _isNotFromNearFinash = true;
        private bool _measureUnit = true;
        private bool _fourdPurchaseInvoiceView = true;
        private int _typeColumn = 9;
        private int _secondRowHeight = 1;
        private int _piceSalePriceTabIndex = 20;
        private int _boxSalePriceTabIndex = 21;
        private int _totelPurchaseNetRow = 3;
        private int _totalPurchaseNetLibyRow = 4;
        private ObservableCollection<MeasureUnitWQuntityModelCostom> _origenNumberRows = new ObservableCollection<MeasureUnitWQuntityModelCostom>();
        private ObservableCollection<KeyValuePair> _lockerRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceRemoveddetails = new ObservableCollection<PurchaseInvoiceDetailsRow>();
        private bool _canChangeSupplier = true;
        private bool _canChangeInventory = true;
        private bool _canChangeClassification = true;
        private int _measureUnitColumnSpan = 1;
        /// <summary>
        /// Also read from the settings only once, at construction.
        /// </summary>
        private bool showSecondItemPrice = ERPSettingProperty.ShowSecondItemPrice;

        /// <summary>
        /// Public mutable list, separate from the bound ItemRows collection.
        /// </summary>
        public List<MeasureUnitWQuntityModelCostom> ItemSelectedRows = new List<MeasureUnitWQuntityModelCostom>();

        /// <summary>
        /// Each of these events starts with an empty handler, so raising it never throws a null
        /// reference even when nothing has subscribed.
        /// </summary>
        public event EventHandler OnItemAdded = (sender, e) => { };
        public event Action<bool> OnCmbItem_KeyDown = (isHandled) => { };
        public event Action<bool> OnCmbProduct_KeyDown = (isHandled) => { };
        public event EventHandler<ObservableCollection<KeyValuePair>> OpenItemsSameBarcodeView = (sender, items) => { };
        public event Action CreateInvoiceComplete = () => { };
        public event Action SuccessSplitDetail = () => { };

        /// <summary>
        /// Wires services, searches and commands for one form instance. fromIndex and
        /// indexViewModel are only stored here.
        /// </summary>
        public FormViewModel(IWindow window, IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash)
        {
            SplitDetailCommand = new RelayCommand(SplitSelectedDetailAsync);
            // Runs before _erpServices, the searches and the commands are assigned, so anything it
            // reads from those is still null at this point.
            HidenBottenByPurchaseInvoiceViewType();
            _fromIndex = fromIndex;
            IsNotFromNearFinash = isFromNearFinash;
            _erpServices = new ERPServices(window);
            _indexViewModel = indexViewModel;
            _exportImportExecl = new ExportImportExecl();
            _validation = new PurchaseInvoiceValidation();
            ItemSearch = new DebouncedSearchState(async () =>
            {
                await FilterItemAsync();
            }, 300);
            AccountSearch = new DebouncedSearchState(FilterAccountAsync, 300);
            // Save and the item, expense, import and barcode commands all share CanCreate as their
            // can-execute check, while New and NewExpense are always enabled.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            NewExpenseCommand = new RelayCommand(ClearNewPurchaseExpenseAsync, () => true);
            AddItemToList = new RelayCommand(SafeAddItemToListAsync, CanCreate);
            RemoveItemFromList = new RelayCommand(RemoveItemFromListAsync, CanCreate);
            EditPriceCommand = new RelayCommand(ChangeItemPrice, CanCreate);
            EditQuantityCommand = new RelayCommand(ChangeItemQuantity, CanCreate);
            ExpenseCommand = new RelayCommand(GetExpensesAsync, CanCreate);
            AddExpenseCommand = new RelayCommand(AddExpenseToList, CanCreate);
            RemoveFromExpenseCommand = new RelayCommand(RemoveExpense, CanCreate);
            ImportInvoiceCommand = new RelayCommand(ImportInvoiceAsync, CanCreate);
            GenerateBarcodeCommand = new RelayCommand(GenerateBarcodeCommandAsync, CanCreate);
            // A fresh Guid is made for each form instance. It can only be changed from inside this
            // class.
            IdempotentId = Guid.NewGuid();
        }

        public event EventHandler CloseFrom;

        public RelayCommand SaveCommand { get; }
        public RelayCommand NewCommand { get; }
        public RelayCommand AddItemToList { get; }
        public RelayCommand RemoveItemFromList { get; }
        public RelayCommand EditPriceCommand { get; }
        public RelayCommand EditQuantityCommand { get; }
        public RelayCommand ExpenseCommand { get; }
        public RelayCommand AddExpenseCommand { get; }
        public RelayCommand RemoveFromExpenseCommand { get; }
        public RelayCommand NewExpenseCommand { get; }
        public RelayCommand ImportInvoiceCommand { get; }
        public RelayCommand GenerateBarcodeCommand { get; }

        public Guid IdempotentId { get; private set; }

        public bool IsDecimalAllowed
        {
            get => _isDecimalAllowed;
            set
            {
                _isDecimalAllowed = value;
                OnPropertyChange(this, nameof(IsDecimalAllowed));
            }
        }

        public Guid Id { get; set; }

        public bool Certified { get; set; }

        public ObservableCollection<KeyValuePair> DepartmentRows
        {
            get => _departmentRows;
            set
            {
                _departmentRows = value;
                OnPropertyChange(this, nameof(DepartmentRows));
            }
        }

        public KeyValuePair SelectedDepartmentRow
        {
            get => _selectedDepartmentRow;
            set
            {
                _selectedDepartmentRow = value;
                OnPropertyChange(this, nameof(SelectedDepartmentRow));
            }
        }

        public bool IsDepartmentVisible
        {
            // The getter always reports the current user's IsMainDepartment. The setter stores
            // _isDepartmentVisible and raises the notification, but that field does not affect the
            // value returned here.
            get => _currentUser.IsMainDepartment;
            set
            {
                _isDepartmentVisible = value;
                OnPropertyChange(this, nameof(IsDepartmentVisible));
            }
        }

        /// <summary>
        /// Writes the choice through to ERPSettingProperty.PurchaseFunctionKeys, so the setting
        /// changes along with this form. It also switches SecondRowHeight between 80 when on and 1
        /// when off.
        /// </summary>
        public bool PurchaseFunctionKeys
        {
            get => _functionKeys;
            set
            {
                _functionKeys = value;
                ERPSettingProperty.PurchaseFunctionKeys = value;
                if (value)
                {
                    SecondRowHeight = 80;
                }
                else
                {
                    SecondRowHeight = 1;
                }
                OnPropertyChange(this, nameof(PurchaseFunctionKeys));
            }
        }

        public bool IsNotFromNearFinash
        {
            get => _isNotFromNearFinash;
            set
            {
                _isNotFromNearFinash = value;
                OnPropertyChange(this, nameof(IsNotFromNearFinash));
            }
        }

        public int BoxQuantity
        {
            get => _boxQuantity;
            set
            {
                _boxQuantity = value;
                OnPropertyChange(this, nameof(BoxQuantity));
            }
        }

        public decimal PiceQuantity
        {
            get => _piceQuantity;
            set
            {
                _piceQuantity = value;
                OnPropertyChange(this, nameof(PiceQuantity));
            }
        }

        public decimal LastPurchasePicePrice
        {
            get => _lastPurchasePicePrice;
            set
            {
                _lastPurchasePicePrice = value;
                OnPropertyChange(this, nameof(LastPurchasePicePrice));
            }
        }

        public decimal LastPurchaseBoxPrice
        {
            get => _lastPurchaseBoxPrice;
            set
            {
                _lastPurchaseBoxPrice = value;
                OnPropertyChange(this, nameof(LastPurchaseBoxPrice));
            }
        }

        public decimal ProfitPercentage
        {
            // Unless the margin was typed in, the percentage is computed from the current prices.
            // With Price 10 and a box count above 1 and BoxSalePrice 12.5, it gives (12.5 - 10) /
            // 10 * 100 = 25.000. A Price of zero or less returns 0 so there is no division by
            // zero.
            get
            {
                if (_marginIsSource)
                {
                    return _profitPercentage;
                }
                if (Price <= 0m)
                {
                    return 0m;
                }
                var salePrice = CurrntQuantityOfBox > 1 ? BoxSalePrice : PiceSalePrice;
                return decimal.Round((salePrice - Price) / Price * 100m, 3);
            }
            // The value is stored and marked as the source before the apply runs, so the sale
            // prices are computed from the new value. The notification is raised afterwards, so
            // bound controls read the stored percentage.
            set
            {
                _profitPercentage = value;
                _marginIsSource = true;
                ApplyMarginToSalePrice();
                OnPropertyChange(this, nameof(ProfitPercentage));
            }
        }

        /// <summary>
        /// Writes sale prices from Price and _profitPercentage. It does nothing while an apply is
        /// already running or when Price is not positive. The flag is reset in finally, so an
        /// exception thrown by a price setter does not leave margin handling blocked.
        /// </summary>
        private void ApplyMarginToSalePrice()
        {
            if (_isApplyingMargin || Price <= 0m)
            {
                return;
            }
            _isApplyingMargin = true;
            try
            {
                // Math.Max clamps the result at zero. A margin of -150 gives 1 + (-1.5) = -0.5,
                // which becomes a price of 0.
                var salePrice = RoundSalePrice(Math.Max(0m, Price * (1m + _profitPercentage / 100m)));
                // In this branch Price is the box cost and prices are not taken from the unit, so
                // the piece price is computed first and the box price is built from it. With Price
                // 24, 12 pieces and 25 percent, the piece price is RoundSalePrice(2 * 1.25) = 2.5
                // and the box price is 30.
                if (CurrntQuantityOfBox > 1 && !Activity.PricesFromUnit && QuantityOfPice > 0)
                {
                    PiceSalePrice = RoundSalePrice(Math.Max(0m, Price / QuantityOfPice * (1m + _profitPercentage / 100m)));
                    BoxSalePrice = decimal.Round(PiceSalePrice * QuantityOfPice, 3);
                    return;
                }
                // Otherwise, for a box of more than one, the marked-up Price becomes the box price
                // and the piece price is that value divided by the piece count: 30 / 12 = 2.5.
                if (CurrntQuantityOfBox > 1)
                {
                    if (QuantityOfPice > 0)
                    {
                        PiceSalePrice = decimal.Round(salePrice / QuantityOfPice, 3);
                    }
                    BoxSalePrice = salePrice;
                    return;
                }
                // For a single unit, the marked-up Price is the piece price, and the box price is
                // that value multiplied by QuantityOfPice when the count is positive.
                if (QuantityOfPice > 0)
                {
                    BoxSalePrice = decimal.Round(salePrice * QuantityOfPice, 3);
                }
                PiceSalePrice = salePrice;
            }
            finally
            {
                _isApplyingMargin = false;
            }
        }

        /// <summary>
        /// A margin typed in and not zero is always reapplied to the current Price. Otherwise the
        /// configured automatic margin is applied only when not loading item prices, when auto
        /// pricing is enabled with a positive margin, and when Price is positive. Setting
        /// ProfitPercentage marks the margin as the source, so later calls take the first branch.
        /// </summary>
        private void ReapplyMarginOnCostChange()
        {
            if (_marginIsSource && _profitPercentage != 0m)
            {
                ApplyMarginToSalePrice();
                return;
            }
            if (_loadingItemPrices)
            {
                return;
            }
            if (!ERPSettingProperty.AutoSalePricingEnabled || ERPSettingProperty.AutoSalePricingMarginPercent <= 0m)
            {
                return;
            }
            if (Price <= 0m)
            {
                return;
            }
            ProfitPercentage = ERPSettingProperty.AutoSalePricingMarginPercent;
        }

        /// <summary>
        /// A count of zero or less gives 0. With auto pricing off, the result is rounded up to the
        /// next quarter: 10 / 3 = 3.333 becomes ceiling(13.333) / 4 = 3.5. With auto pricing on,
        /// the configured RoundSalePrice mode is used.
        /// </summary>
        private static decimal DerivePicePriceFromBox(decimal boxPrice, decimal quantityOfPice)
        {
            if (quantityOfPice <= 0m)
            {
                return 0m;
            }
            var picePrice = boxPrice / quantityOfPice;
            if (!ERPSettingProperty.AutoSalePricingEnabled)
            {
                return decimal.Round(decimal.Ceiling(picePrice * 4m) / 4m, 3);
            }
            return RoundSalePrice(picePrice);
        }

        /// <summary>
        /// Mode 1 rounds to the nearest half (2.74 gives 2.5, and 2.75 gives 3.0). Mode 2 rounds to
        /// a whole number with halves away from zero (2.5 gives 3). Mode 3 always rounds up (2.01
        /// gives 3). Any other value keeps three decimals using decimal.Round's default to-even
        /// rounding at midpoints.
        /// </summary>
        private static decimal RoundSalePrice(decimal value)
        {
            switch (ERPSettingProperty.AutoSalePricingRounding)
            {
                case 1:
                    return decimal.Round(decimal.Round(value * 2m, 0, MidpointRounding.AwayFromZero) / 2m, 3);
                case 2:
                    return decimal.Round(decimal.Round(value, 0, MidpointRounding.AwayFromZero), 3);
                case 3:
                    return decimal.Round(decimal.Ceiling(value), 3);
                default:
                    return decimal.Round(value, 3);
            }
        }

        /// <summary>
        /// Ignored while ApplyMarginToSalePrice is writing prices. Any other sale price change
        /// clears the margin-source flag, so the percentage shown is computed again from the edited
        /// prices.
        /// </summary>
        private void NotifyProfitPercentage()
        {
            if (_isApplyingMargin)
            {
                return;
            }
            _marginIsSource = false;
            OnPropertyChange(this, nameof(ProfitPercentage));
        }

        /// <summary>
        /// In IsFirstLikeView with a positive piece count, the box price follows the piece price as
        /// piece price times count, without rounding.
        /// </summary>
        public decimal PiceSalePrice
        {
            get => _piceSalePrice;
            set
            {
                _piceSalePrice = value;
                OnPropertyChange(this, nameof(PiceSalePrice));
                NotifyProfitPercentage();
                if (IsFirstLikeView && QuantityOfPice > 0)
                {
                    BoxSalePrice = PiceSalePrice * QuantityOfPice;
                }
            }
        }

        /// <summary>
        /// Second price tier, with the same piece-to-box derivation and margin notification as
        /// PiceSalePrice.
        /// </summary>
        public decimal SecondPiceSalePrice
        {
            get => _secondPiceSalePrice;
            set
            {
                _secondPiceSalePrice = value;
                OnPropertyChange(this, nameof(SecondPiceSalePrice));
                NotifyProfitPercentage();
                if (IsFirstLikeView && QuantityOfPice > 0)
                {
                    SecondBoxSalePrice = SecondPiceSalePrice * QuantityOfPice;
                }
            }
        }

        /// <summary>
        /// Third price tier, handled like the second.
        /// </summary>
        public decimal ThirdPiceSalePrice
        {
            get => _thirdPiceSalePrice;
            set
            {
                _thirdPiceSalePrice = value;
                OnPropertyChange(this, nameof(ThirdPiceSalePrice));
                NotifyProfitPercentage();
                if (IsFirstLikeView && QuantityOfPice > 0)
                {
                    ThirdBoxSalePrice = ThirdPiceSalePrice * QuantityOfPice;
                }
            }
        }

        /// <summary>
        /// The box edit price is derived only while a detail row is selected in IsFirstLikeView. It
        /// is scaled by QuantityOfBoxOnEdit and rounded to three decimals.
        /// </summary>
        public decimal PiceSaleEditPrice
        {
            get => _piceSaleEditPrice;
            set
            {
                if (PurchaseInvoiceSelectedRow != null && IsFirstLikeView)
                {
                    BoxSaleEditPrice = decimal.Round(PiceSaleEditPrice * QuantityOfBoxOnEdit, 3);
                }
                _piceSaleEditPrice = value;
                OnPropertyChange(this, nameof(PiceSaleEditPrice));
            }
        }

        /// <summary>
        /// In the Fivet view with a selected row and a positive QuantityOfBoxOnEdit, the piece edit
        /// price is derived through DerivePicePriceFromBox. A box of 10 with 3 pieces and auto
        /// pricing off gives 3.5.
        /// </summary>
        public decimal BoxSaleEditPrice
        {
            get => _boxSaleEditPrice;
            set
            {
                _boxSaleEditPrice = value;
                OnPropertyChange(this, nameof(BoxSaleEditPrice));
                if (PurchaseInvoiceSelectedRow != null && ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView && QuantityOfBoxOnEdit > 0)
                {
                    PiceSaleEditPrice = DerivePicePriceFromBox(BoxSaleEditPrice, QuantityOfBoxOnEdit);
                }
            }
        }

        /// <summary>
        /// In the Fivet view the piece price is derived from the box price, but only when the box
        /// price is above zero. Clearing the box price to 0 therefore leaves the piece price
        /// unchanged.
        /// </summary>
        public decimal BoxSalePrice
        {
            get => _boxSalePrice;
            set
            {
                _boxSalePrice = value;
                OnPropertyChange(this, nameof(BoxSalePrice));
                NotifyProfitPercentage();
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView && QuantityOfPice > 0 && BoxSalePrice > 0m)
                {
                    PiceSalePrice = DerivePicePriceFromBox(BoxSalePrice, QuantityOfPice);
                }
            }
        }

        /// <summary>
        /// Second-tier box price. It derives SecondPiceSalePrice under the same Fivet-view
        /// conditions as BoxSalePrice.
        /// </summary>
        public decimal SecondBoxSalePrice
        {
            get => _secondBoxSalePrice;
            set
            {
                _secondBoxSalePrice = value;
                OnPropertyChange(this, nameof(SecondBoxSalePrice));
                NotifyProfitPercentage();
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView && QuantityOfPice > 0 && SecondBoxSalePrice > 0m)
                {
                    SecondPiceSalePrice = DerivePicePriceFromBox(SecondBoxSalePrice, QuantityOfPice);
                }
            }
        }

        /// <summary>
        /// Third-tier box price, handled like the second tier.
        /// </summary>
        public decimal ThirdBoxSalePrice
        {
            get => _thirdBoxSalePrice;
            set
            {
                _thirdBoxSalePrice = value;
                OnPropertyChange(this, nameof(ThirdBoxSalePrice));
                NotifyProfitPercentage();
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView && QuantityOfPice > 0 && ThirdBoxSalePrice > 0m)
                {
                    ThirdPiceSalePrice = DerivePicePriceFromBox(ThirdBoxSalePrice, QuantityOfPice);
                }
            }
        }

        public ObservableCollection<KeyValuePair> LockerRows
        {
            get => _lockerRows;
            set
            {
                _lockerRows = value;
                OnPropertyChange(this, nameof(LockerRows));
            }
        }

        public KeyValuePair LockerSelectedRow
        {
            get => _lockerSelectedRow;
            set
            {
                _lockerSelectedRow = value;
                OnPropertyChange(this, nameof(LockerSelectedRow));
            }
        }

        /// <summary>
        /// The notification is raised only when the text actually changes, so setting the same
        /// value again does nothing.
        /// </summary>
        public string LockerSeacrchValue
        {
            get => _LockerSeacrchValue;
            set
            {
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange(this, nameof(LockerSeacrchValue));
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises this notification. Adding or removing rows in the
        /// existing collection relies on ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<AccountCustomRow> PaymentMethodsRows
        {
            get => _paymentMethodRows;
            set
            {
                _paymentMethodRows = value;
                OnPropertyChange(this, nameof(PaymentMethodsRows));
            }
        }
    }
}
