/*
 * Holds the state behind a purchase-invoice form: invoice header, payment, supplier account, item
 * and expense collections, and a large set of layout flags. The constructor wires the commands to
 * handlers. Most commands are gated by CanCreate. The setters do more than store values. Picking a
 * classification or payment type recomputes the paid amount. Picking an account starts balance
 * lookups. Cost, profit margin and the piece and box sale prices update one another, with a guard
 * flag to stop the updates from looping. Much of this behaviour reads from and writes to the
 * shared ERPSettingProperty settings.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using TalroNex.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;
namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : NotifyPropertyChanged
    {
        private bool _fromIndex;
        private ERPServices _services;
        /// <summary>
        /// Taken from the shared WPF current-user instance when the view model is created, not
        /// passed in.
        /// </summary>
        public readonly ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;
        private IndexViewModel _indexViewModel;

        private PurchaseInvoiceValidation _validation;
        private readonly ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Field initializers bypass the Classification and Type setters. The Credit and cash
        /// defaults therefore sit together without PaidValue or IsPaidValue being recomputed until
        /// a setter runs.
        /// </summary>
        private InvoiceClassification _classification = InvoiceClassification.Credit;
        private PaymentType _type = PaymentType.cash;
        private DateTime _date = DateTime.Now;
        private DateTime _supplierInvoiceDate = DateTime.Now;
        private DateTime? _expiryDate = DateTime.Now;
        private PurchaseInvoiceDetailsRow purchaseInvoiceDetailsFromExcelRow = new();
        private PurchaseExpenseGridRow _purchaseExpenseSelectedRow;
        private ObservableCollection<AccountCustomRow> _paymentMethodRows = new ObservableCollection<AccountCustomRow>();
        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _inventoryRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _accountRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private ObservableCollection<MeasureUnitWQuntityModelCostom> _itemRows = new ObservableCollection<MeasureUnitWQuntityModelCostom>();
        private ObservableCollection<MeasureUnitModel> _measureUnitRows = new ObservableCollection<MeasureUnitModel>();
        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _expenseClassificationRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _expenseRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private ObservableCollection<PurchaseInvoiceDetailsRow> _purchaseInvoiceDetailsRows = new ObservableCollection<PurchaseInvoiceDetailsRow>();
        private ObservableCollection<PurchaseExpenseGridRow> _purchaseExpenseGridRows = new ObservableCollection<PurchaseExpenseGridRow>();
        AccountCustomRow _paymentMethodSelectedRow;
        IxdaLor.ERP.Core.Shared.KeyValuePair _inventorySelectedRow;
        OutputModel _currencieSelectedRow;
        IxdaLor.ERP.Core.Shared.KeyValuePair _accountSelectedRow;
        MeasureUnitWQuntityModelCostom _itemSelectedRow;
        MeasureUnitModel _measureUnitSelectedRow;
        IxdaLor.ERP.Core.Shared.KeyValuePair _expenseSelectedRow;
        private ObservableCollection<IxdaLor.ERP.Core.Models.Currencies.OutputModel> _expenseCurrencieRows = new ObservableCollection<IxdaLor.ERP.Core.Models.Currencies.OutputModel>();
        OutputModel _expenseCurrencieSelectedRow;
        PurchaseInvoiceDetailsRow _purchaseInvoiceSelectedRow;
        private ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceRemoveddetails = new ObservableCollection<PurchaseInvoiceDetailsRow>();
        private ObservableCollection<MeasureUnitWQuntityModelCostom> _origenNumberRows = new ObservableCollection<MeasureUnitWQuntityModelCostom>();
        private readonly ObservableCollection<MeasureUnitWQuntityModelCostom> _origenNumber;
        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _lockerRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private IxdaLor.ERP.Core.Shared.KeyValuePair _lockerSelectedRow;

        #region Properties
        /// <summary>
        /// Unlike the events that follow, no empty handler is attached here, so this event is null
        /// until something subscribes. The others can be raised without a null check.
        /// </summary>
        public event System.EventHandler CloseFrom;
        public event System.EventHandler OnItemAdded = (a, b) => { };
        public event Action<bool> OnCmbItem_KeyDown = (a) => { };
        public event Action<bool> OnCmbProduct_KeyDown = (a) => { };
        public event EventHandler<ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>>? OpenItemsSameBarcodeView = (a, b) => { };
        public event EventHandler<ProductInfoModel>? OpenProductColorSizeView = (a, b) => { };
        public event Action CreateInvoiceComplete = () => { };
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

        private string _accountSeacrchValue;
        private string _itemSeacrchValue;
        private string _imagePath;
        private string _note;
        private string _supplierInvoiceNumber;
        private int _number;
        private decimal _editQuantity;
        private decimal _totelPrice;
        private decimal _totelReduction;
        private decimal _totelExpenses;
        private decimal _totelExchangeExpenses;
        private decimal _reduction;
        private decimal _expenses;
        private decimal _price;
        private decimal _itemTotelReduction;
        private decimal _itemTotelExpenses;
        private decimal _itemTotelNet;
        private decimal _paidValue;
        /// <summary>
        /// Starts at one so that a new item line has a usable quantity before the user types one.
        /// </summary>
        private decimal _quantity = 1;
        private decimal _totelItemReduction;
        private decimal _editPrice;
        private decimal _value;
        private decimal _totelPriceWithExpenses;
        private decimal _newExchangeRate;
        private decimal _totelPurchaseNetLiby;
        private decimal totelPurchasePriceee;
        private bool _isDropDown = false;
        private bool _canChangePrice = false;
        private bool _isEditPrice = false;
        private bool _isEditQuantity = false;
        private bool _cmbNameVisibility = false;
        private string _itemBarcode;
        private bool _isTwoMeasureUnit = false;
        private bool _measureUnit = true;
        private decimal _piceSalePrice;
        private decimal _boxSalePrice;
        bool alertInPurchase;
        private bool _isPaidValue = true;
        private bool _canAddExpenses = true;
        private IxdaLor.ERP.Core.Models.Enums.ItemDamages.ProductSearch _selectedProductSearch = IxdaLor.ERP.Core.Models.Enums.ItemDamages.ProductSearch.ByName;
        private bool _cmbBarcodeVisibility = true;
        private bool _canExcute = true;
        private bool _isNotFromNearFinash = true;
        private bool _canChangeSupplier = true;
        private bool _canChangeClassification = true;
        private int _measureUnitColumnSpan = 1;

        //all Date
        private int _day;
        private int _month;
        private int _year;

        private decimal previousBalance;
        private decimal _originalReminder;
        private Guid _originalReminderAccountId;
        private int _nextBalanceRequest;
        private decimal _nextBalance;
        private bool _cmbOrigenNumberVisibility;
        private string _origenNumberSeacrchValue;
        private string _LockerSeacrchValue;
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
        /// Re-entrancy guard, true only while ApplyMarginToSalePrice runs. While it is set, the
        /// sale-price setters do not reset the margin source, and a nested apply returns at once.
        /// </summary>
        private bool _isApplyingMargin;
        /// <summary>
        /// While true, ReapplyMarginOnCostChange does not apply the automatic margin from settings.
        /// A margin the user typed is still reapplied.
        /// </summary>
        private bool _loadingItemPrices;
        /// <summary>
        /// True when ProfitPercentage was set directly, so the margin drives the sale prices. False
        /// when the margin is derived from the current cost and sale price.
        /// </summary>
        private bool _marginIsSource;

        /// <summary>
        /// Number of pieces per box. A value of zero or less disables every piece-to-box and
        /// box-to-piece conversion below.
        /// </summary>
        private int QuantityOfPice { get; set; }
        public bool IsDecimalAllowed
        {
            get => _isDecimalAllowed;
            set
            {
                _isDecimalAllowed = value;
                OnPropertyChange(this, "IsDecimalAllowed");
            }
        }
        /// <summary>
        /// Generated once per view-model instance in the constructor and never replaced afterwards.
        /// </summary>
        public Guid IdempotentId { get; private set; }

        public Guid Id { get; set; }
        public bool Certified { get; set; }
        /// <summary>
        /// Writes the choice back to the shared settings as well as to the field. It also switches
        /// the second grid row between a visible height of 80 and a collapsed height of 1.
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
                OnPropertyChange(this, "PurchaseFunctionKeys");
            }
        }
        public bool IsNotFromNearFinash
        {
            get => _isNotFromNearFinash;
            set
            {
                _isNotFromNearFinash = value;
                OnPropertyChange(this, "IsNotFromNearFinash");
            }
        }
        #endregion

        /// <summary>
        /// Runs HidenBottenByPurchaseInvoiceViewType before the services, the Excel helper and the
        /// validation object are assigned. Only after that does it build the commands.
        /// </summary>
        public FirstFormViewModel(IWindow window)
        {
            HidenBottenByPurchaseInvoiceViewType();
            _services = new ERPServices(window);
            _exportImportExecl = new ExportImportExecl();
            _validation = new PurchaseInvoiceValidation();
            // Save, item, price, quantity, expense, import and barcode commands share CanCreate as
            // their can-execute check, so one condition enables or disables all of them together.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            // New and NewExpense can always run, so the form can be reset even when CanCreate is
            // false.
            NewCommand = new RelayCommand(ClearAsync, () => { return true; });
            NewExpenseCommand = new RelayCommand(ClearNewPurchaseExpenseAsync, () => { return true; });
            AddItemToList = new RelayCommand(SafeAddItemToListAsync, CanCreate);
            RemoveItemFromList = new RelayCommand(RemoveItemFromListAsync, CanCreate);
            EditPriceCommand = new RelayCommand(ChangeItemPrice, CanCreate);
            EditQuantityCommand = new RelayCommand(ChangeItemQuantity, CanCreate);
            ExpenseCommand = new RelayCommand(GetExpensesAsync, CanCreate);
            AddExpenseCommand = new RelayCommand(AddExpenseToList, CanCreate);
            RemoveFromExpenseCommand = new RelayCommand(RemoveExpense, CanCreate);
            ImportInvoiceCommand = new RelayCommand(ImportInvoiceAsync, CanCreate);
            GenerateBarcodeCommand = new RelayCommand(GenerateBarcodeCommandAsync, CanCreate);
            // A fresh identifier is made per form instance.
            IdempotentId = Guid.NewGuid();
        }

        #region Properties

        public List<MeasureUnitWQuntityModelCostom> ItemSelectedRows = new List<MeasureUnitWQuntityModelCostom>();
        #region Measure
        private bool _fourdPurchaseInvoiceViewGrid;
        private bool _fourdPurchaseInvoiceView = true;
        private bool _firstPurchaseInvoiceViewGrid;
        private bool _secondPurchaseInvoiceView;
        private bool _functionKeys;

        private int _typeColumn = 9;
        /// <summary>
        /// Matches the height PurchaseFunctionKeys sets when function keys are on.
        /// </summary>
        private int _secondRowHeight = 80;
        private int itemBarcodeWidth;
        private int _itemBarcodeColumnSpan;
        private int _ItemBarcodeColumn;
        private int _boxSalePriceColumn;
        private int _piceSalePriceColumn;
        private int _piceSalePriceTabIndex = 20;
        private int _boxSalePriceTabIndex = 21;
        private bool _isExpiryDate = false;
        private bool _isYearMonthDay = false;
        private int _expiryDateColumn;
        private int _typeRow;
        private int _totelPurchaseNetRow = 3;
        private int _totalPurchaseNetLibyRow = 4;
        #endregion

        public int BoxQuantity
        {
            get => _boxQuantity; set
            {
                _boxQuantity = value;
                OnPropertyChange(this, "BoxQuantity");
            }
        }
        public decimal PiceQuantity
        {
            get => _piceQuantity; set
            {
                _piceQuantity = value;
                OnPropertyChange(this, "PiceQuantity");
            }
        }
        public decimal LastPurchasePicePrice
        {
            get => _lastPurchasePicePrice; set
            {
                _lastPurchasePicePrice = value;
                OnPropertyChange(this, "LastPurchasePicePrice");
            }
        }
        public decimal LastPurchaseBoxPrice
        {
            get => _lastPurchaseBoxPrice; set
            {
                _lastPurchaseBoxPrice = value;
                OnPropertyChange(this, "LastPurchaseBoxPrice");
            }
        }
        /// <summary>
        /// Profit margin in percent, either stored or derived from the current cost (Price) and
        /// sale price.
        /// </summary>
        public decimal ProfitPercentage
        {
            get
            {
                // When the user entered the margin, return it unchanged rather than recomputing it
                // from prices.
                if (_marginIsSource)
                {
                    return _profitPercentage;
                }
                // Avoids dividing by zero when there is no cost yet.
                if (Price <= 0)
                {
                    return 0;
                }
                // Multi-piece boxes compare against the box sale price, single units against the
                // piece price. For example, Price 10 and BoxSalePrice 12 give (12 − 10) / 10 × 100
                // = 20.000.
                var salePrice = CurrntQuantityOfBox > 1 ? BoxSalePrice : PiceSalePrice;
                return decimal.Round((salePrice - Price) / Price * 100, 3);
            }
            // The margin is marked as the source before the prices are applied. The sale-price
            // setters that fire during the apply are then skipped by NotifyProfitPercentage
            // because of the guard.
            set
            {
                _profitPercentage = value;
                _marginIsSource = true;
                ApplyMarginToSalePrice();
                OnPropertyChange(this, "ProfitPercentage");
            }
        }

        /// <summary>
        /// Turns _profitPercentage into piece and box sale prices, depending on whether the item
        /// comes in multi-piece boxes and on Activity.PricesFromUnit.
        /// </summary>
        private void ApplyMarginToSalePrice()
        {
            // Does nothing when already applying, so nested setter calls do not recurse, or when
            // there is no positive cost to apply a margin to.
            if (_isApplyingMargin || Price <= 0)
            {
                return;
            }
            _isApplyingMargin = true;
            try
            {
                // A margin of 20 gives a factor of 1.2. Negative results are clamped to zero
                // before rounding.
                var marginFactor = 1 + _profitPercentage / 100;
                var salePrice = RoundSalePrice(Math.Max(0m, Price * marginFactor));
                // Box items priced per piece: the piece price is the cost per piece times the
                // factor, and the box price is that times the piece count. For example, Price 10,
                // 12 pieces and 20% give a piece price of 1.000 and a box price of 12.000.
                if (CurrntQuantityOfBox > 1 && !Activity.PricesFromUnit && QuantityOfPice > 0)
                {
                    PiceSalePrice = RoundSalePrice(Math.Max(0m, Price / QuantityOfPice * marginFactor));
                    BoxSalePrice = decimal.Round(PiceSalePrice * QuantityOfPice, 3);
                    return;
                }
                // Box items priced per box: the rounded box price is split across the pieces when
                // a piece count is known.
                if (CurrntQuantityOfBox > 1)
                {
                    if (QuantityOfPice > 0)
                    {
                        PiceSalePrice = decimal.Round(salePrice / QuantityOfPice, 3);
                    }
                    BoxSalePrice = salePrice;
                    return;
                }
                // Single units: the piece price is the marked-up cost, and the box price is scaled
                // up from it when a piece count exists.
                if (QuantityOfPice > 0)
                {
                    BoxSalePrice = decimal.Round(salePrice * QuantityOfPice, 3);
                }
                PiceSalePrice = salePrice;
            }
            finally
            {
                // Cleared in finally so that an exception in a setter cannot leave the guard stuck
                // on and block later margin updates.
                _isApplyingMargin = false;
            }
        }

        /// <summary>
        /// Called when the cost changes, to keep sale prices in line with the margin.
        /// </summary>
        private void ReapplyMarginOnCostChange()
        {
            // A nonzero margin the user entered is reapplied to the new cost. Loading and settings
            // checks are skipped in this case.
            if (_marginIsSource && _profitPercentage != 0)
            {
                ApplyMarginToSalePrice();
                return;
            }
            // Skipped while item prices are being loaded.
            if (_loadingItemPrices)
            {
                return;
            }
            // Automatic pricing runs only when enabled in settings with a positive margin.
            if (!ERPSettingProperty.AutoSalePricingEnabled || ERPSettingProperty.AutoSalePricingMarginPercent <= 0)
            {
                return;
            }
            if (Price <= 0)
            {
                return;
            }
            // Goes through the ProfitPercentage setter, so the configured margin becomes the
            // source and stays the source for later cost changes.
            ProfitPercentage = ERPSettingProperty.AutoSalePricingMarginPercent;
        }

        /// <summary>
        /// Returns zero when the piece count is zero or less.
        /// </summary>
        private static decimal DerivePicePriceFromBox(decimal boxPrice, decimal quantityOfPice)
        {
            if (quantityOfPice <= 0)
            {
                return 0;
            }
            var picePrice = boxPrice / quantityOfPice;
            if (!ERPSettingProperty.AutoSalePricingEnabled)
            {
                // Without automatic pricing, the piece price is rounded up to the next quarter.
                // For example, 10 / 3 = 3.333… becomes ceiling(13.33) / 4 = 3.5. Multiplying by
                // 1.000m changes only the decimal's scale, not its value.
                return decimal.Ceiling(picePrice * 4) / 4 * 1.000m;
            }
            // With automatic pricing, the piece price uses the configured rounding mode.
            return RoundSalePrice(picePrice);
        }

        /// <summary>
        /// Rounding mode from settings. Mode 1 rounds to the nearest half (2.3 → 2.5). Mode 2
        /// rounds to the nearest whole (2.5 → 3). Mode 3 always rounds up (2.1 → 3). Any other
        /// value keeps three decimals.
        /// </summary>
        private static decimal RoundSalePrice(decimal value)
        {
            return ERPSettingProperty.AutoSalePricingRounding switch
            {
                1 => decimal.Round(value * 2, 0, MidpointRounding.AwayFromZero) / 2 * 1.000m,
                2 => decimal.Round(value, 0, MidpointRounding.AwayFromZero) * 1.000m,
                3 => decimal.Ceiling(value) * 1.000m,
                _ => decimal.Round(value, 3)
            };
        }

        /// <summary>
        /// Called by both sale-price setters to refresh the bound margin.
        /// </summary>
        private void NotifyProfitPercentage()
        {
            if (_isApplyingMargin)
            {
                return;
            }
            // A sale price typed directly makes the margin derived again, so the getter recomputes
            // it from the prices.
            _marginIsSource = false;
            OnPropertyChange(this, "ProfitPercentage");
        }

        /// <summary>
        /// Piece sale price. Setting it refreshes the margin display.
        /// </summary>
        public decimal PiceSalePrice
        {
            get => _piceSalePrice; set
            {
                _piceSalePrice = value;
                OnPropertyChange(this, "PiceSalePrice");
                NotifyProfitPercentage();
                // In the first view type, the box price follows the piece price. For example, 1.5
                // × 12 pieces = 18. The box setter only cascades back in the fifth view type, so
                // the two setters do not feed each other.
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView && QuantityOfPice > 0)
                {
                    BoxSalePrice = PiceSalePrice * QuantityOfPice;
                }
            }
        }
        /// <summary>
        /// Box sale price. Setting it refreshes the margin display.
        /// </summary>
        public decimal BoxSalePrice
        {
            get => _boxSalePrice; set
            {
                _boxSalePrice = value;
                OnPropertyChange(this, "BoxSalePrice");
                NotifyProfitPercentage();
                // In the fifth view type, a positive box price is split back into a piece price
                // through DerivePicePriceFromBox.
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView && QuantityOfPice > 0 && BoxSalePrice > 0)
                {
                    PiceSalePrice = DerivePicePriceFromBox(BoxSalePrice, QuantityOfPice);
                }
            }
        }

        public ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> LockerRows
        { get => _lockerRows; set { _lockerRows = value; OnPropertyChange(this, "LockerRows"); } }
        public IxdaLor.ERP.Core.Shared.KeyValuePair LockerSelectedRow
        {
            get => _lockerSelectedRow; set
            {
                _lockerSelectedRow = value;
                OnPropertyChange(this, "LockerSelectedRow");
            }
        }
        public string LockerSeacrchValue
        {
            get => _LockerSeacrchValue; set
            {
                // Notifies only on a real change, so assigning the same text does not re-trigger
                // bound searches.
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange(this, "LockerSeacrchValue");
                }
            }
        }

        //Account

        public ObservableCollection<AccountCustomRow> PaymentMethodsRows
        {
            get => _paymentMethodRows; set
            {
                _paymentMethodRows = value;
                OnPropertyChange(this, "PaymentMethodsRows");
            }
        }
        public ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> InventoryRows
        { get => _inventoryRows; set { _inventoryRows = value; OnPropertyChange(this, "InventoryRows"); } }
        public ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> AccountRows
        { get => _accountRows; set { _accountRows = value; OnPropertyChange(this, "AccountRows"); } }
        public AccountCustomRow PaymentMethodSelectedRow
        {
            get => _paymentMethodSelectedRow; set
            {
                _paymentMethodSelectedRow = value;
                OnPropertyChange(this, "PaymentMethodSelectedRow");
            }
        }
        public IxdaLor.ERP.Core.Shared.KeyValuePair InventorySelectedRow
        {
            get => _inventorySelectedRow; set
            {
                _inventorySelectedRow = value;
                OnPropertyChange(this, "InventorySelectedRow");
            }
        }
        public IxdaLor.ERP.Core.Models.Currencies.OutputModel CurrencieSelectedRow
        {
            get => _currencieSelectedRow; set
            {
                _currencieSelectedRow = value;

                OnPropertyChange(this, "CurrencieSelectedRow");
                // The exchange expenses are converted again only when a currency is selected.
                // Clearing the selection leaves the old converted total as it is.
                if (CurrencieSelectedRow != null)
                {
                    ConvertTotelExchangeExpenses();
                }
            }
        }
        public IxdaLor.ERP.Core.Shared.KeyValuePair AcountSelectedRow
        {
            get => _accountSelectedRow; set
            {
                _accountSelectedRow = value;
                OnPropertyChange(this, "AcountSelectedRow");
                // The next-balance lookup starts even when the selection is cleared to null. Both
                // lookups are started without waiting, so the setter returns before they finish.
                GetNextAccountBalanceAsync().GetAwaiter();
                // The current-balance lookup runs only when there is a selected account.
                if (AcountSelectedRow != null)
                {
                    GetAccountBalanceAsync().GetAwaiter();
                }
            }
        }
        //فاتوره
        public int Number
        {
            get => _number; set
            {
                _number = value;
                OnPropertyChange(this, "Number");
            }
        }
        public InvoiceClassification Classification
        {
            get => _classification; set
            {
                _classification = value;
                OnPropertyChange(this, "Classification");
                // Credit enables expenses and switches to Deposit. That switch already sets
                // PaidValue from TotalPurchaseNetLiby minus expenses.
                if (Classification == InvoiceClassification.Credit)
                {
                    CanAddExpenses = true;
                    Type = PaymentType.Deposit;
                    // Unless erditLoded is set, PaidValue is then recomputed from the rows. For
                    // example, item totals of 500 and expenses of 20 give 480.
                    if (!erditLoded)
                    {
                        PaidValue = decimal.Round(PurchaseInvoiceDetailsRows.Sum(i => i.TotallItemPriceLiby) - TotelPurchaseExpenses, 3);
                    }
                }
                else
                {
                    // The other classification removes all expense entries and zeroes both expense
                    // totals before switching the payment type.
                    ClearNewPurchaseExpenseAsync().GetAwaiter();
                    PurchaseExpenseGridRows.Clear();
                    CanAddExpenses = false;
                    TotelExpenses = 0;
                    TotelExchangeExpenses = 0;
                    Type = PaymentType.Deposit;
                    // Overrides the amount the Deposit setter just computed with zero, written
                    // with one decimal place.
                    PaidValue = new decimal(0, 0, 0, false, 1);
                }
            }
        }
        public PaymentType Type
        {
            get => _type; set
            {
                _type = value;
                OnPropertyChange(this, "Type");
                // Deposit locks the paid field and fills it with the net total minus expenses,
                // rounded to three decimals.
                if (Type == PaymentType.Deposit)
                {
                    IsPaidValue = false;
                    PaidValue = decimal.Round(TotalPurchaseNetLiby - TotelPurchaseExpenses, 3);
                }
                else if (Type == PaymentType.cash)
                {
                    IsPaidValue = true;
                    PaidValue = new decimal(0, 0, 0, false, 1);
                }
            }
        }
        public DateTime Date
        {
            get => _date; set
            {
                _date = value;
                OnPropertyChange(this, "Date");
            }
        }
        public string ImagePath
        {
            get => _imagePath; set
            {
                _imagePath = value;
                OnPropertyChange(this, "ImagePath");
            }
        }
        public string Note
        {
            get => _note; set
            {
                _note = value;
                OnPropertyChange(this, "Note");
            }
        }
        public string SupplierInvoiceNumber
        {
            get => _supplierInvoiceNumber; set
            {
                _supplierInvoiceNumber = value;
                OnPropertyChange(this, "SupplierInvoiceNumber");
            }
        }
        public decimal TotelPurchasePrice
        {
            get => _totelPrice; set
            {
                _totelPrice = value;
                OnPropertyChange(this, "TotelPurchasePrice");
            }
        }
       
        public DateTime SupplierInvoiceDate
        {
            get => _supplierInvoiceDate; set
            {
                _supplierInvoiceDate = value;
                OnPropertyChange(this, "SupplierInvoiceDate");
            }
        }
        /// <summary>
        /// Starts from the print-purchase-invoices setting each time a form is created.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintPurchaseInvoices;

        #endregion
    }
}
