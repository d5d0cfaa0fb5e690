/*
 * Gives the WPF layer one place to reach the ERP business objects, creating each one only when it
 * is first asked for. The constructor keeps the ApplicationParameters object and builds one
 * department filter service from its current user and unit of work. Each public property creates
 * its business object on first read, stores it in a private field and returns that same instance
 * on every later read. As a result, all business objects share the same parameters and unit of
 * work, and those that take a filter service share one as well. Sales invoices can also get an
 * auto-reorder service built on the purchase invoice business. Disposing the app disposes the
 * parameters object.
 */
using System;
using IxdaLor.ERP.Wpf.Helpers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Business.AccountingReports;
using IxdaLor.ERP.Application.Business.Accounts;
using IxdaLor.ERP.Application.Business.AccountReports;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Application.Business.BalanceSheets;
using IxdaLor.ERP.Application.Business.CloseSystem;
using IxdaLor.ERP.Application.Business.ClaimsMenus;
using IxdaLor.ERP.Application.Business.CompanyInfos;
using IxdaLor.ERP.Application.Business.CustomerCommissions;
using IxdaLor.ERP.Application.Business.Customers;
using IxdaLor.ERP.Application.Business.Departments;
using IxdaLor.ERP.Application.Business.ManufacturingProcesses;
using IxdaLor.ERP.Application.Business.Expenses;
using IxdaLor.ERP.Application.Business.FastMenus;
using IxdaLor.ERP.Application.Business.FiscalYears;
using IxdaLor.ERP.Application.Business.IncomeStatements;
using IxdaLor.ERP.Application.Business.InventoryAdjustments;
using IxdaLor.ERP.Application.Business.InternalSales;
using IxdaLor.ERP.Application.Business.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Application.Business.InventoryMovements;
using IxdaLor.ERP.Application.Business.ItemComponent.ItemMovements;
using IxdaLor.ERP.Application.Business.ItemComponent.MeasureUnits;
using IxdaLor.ERP.Application.Business.ItemComponent.ItemNearFinishs;
using IxdaLor.ERP.Application.Business.ItemComponent.Category;
using IxdaLor.ERP.Application.Business.ItemDamages;
using IxdaLor.ERP.Application.Business.ItemGroups;
using IxdaLor.ERP.Application.Business.Lockers;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Application.Business.Marketers;
using IxdaLor.ERP.Application.Business.Markets;
using IxdaLor.ERP.Application.Business.OrigenNumbers;
using IxdaLor.ERP.Application.Business.Place;
using IxdaLor.ERP.Application.Business.PurchaseExpenses;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.Business.PurchaseFirstProductos;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Application.Business.Treasury;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Application.Business.SalesInvoices;
using IxdaLor.ERP.Application.Business.Shortcomings;
using IxdaLor.ERP.Application.Business.Suppliers;
using IxdaLor.ERP.Application.Business.StartedBalances;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Application.Business.UserLogs;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Services;
namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>
    /// Main application class that holds services and business objects.
    /// </summary>
    public class ERPApp : IDisposable
    {
        /// <summary>
        /// Every business object created below gets this parameters object. It is assigned once in
        /// the constructor, cannot be null after that, and is the only thing Dispose releases.
        /// </summary>
        private readonly ApplicationParameters _parameters;

        /// <summary>
        /// Created once in the constructor and passed to every business object whose constructor
        /// takes a department filter. Because they all receive this one instance, they all apply
        /// the same department filtering instead of each building its own.
        /// </summary>
        private readonly IDepartmentFilterService _departmentFilterService;

        /// <summary>
        /// Backing fields for the lazily created business objects. Each stays null until its
        /// property is first read, then holds the single instance that every later read returns.
        /// Nothing ever resets a field to null, so an instance lives as long as the app.
        /// </summary>
        private LoginBusiness? _login;
        private GroupBusiness? _group;
        private UserBusiness? _user;
        private AccountsTreeBusiness? _accountTree;
        private TreasuryBusiness? _treasury;
        private InventoryBusiness? _inventory;
        private SupplierBusiness? _supplier;
        private CurrenciesBusiness? _currency;
        private BankBusiness? _bank;
        private HelpVideoBusiness? _helpVideo;
        private ShipBusiness? _ship;
        private PortBusiness? _port;
        private ShipInvoiceBusiness? _shipInvoice;
        private CompanyProfileBusiness? _companyProfile;
        private ShipVoucherBusiness? _shipVoucher;
        private ShipChandlingCatalogBusiness? _shipChandlingCatalog;
        private PaymentMethodBusiness? _paymentMethod;
        private PlaceBusiness? _place;
        private ItemBusiness? _item;
        private CategoryBusiness? _category;
        private MeasureUnitBusiness? _measureUnit;
        private PurchaseInvoiceBusiness? _purchaseInvoice;
        private CustomerBusiness? _customers;
        private PurchaseExpenseBusiness? _purchaseExpense;
        private ExpenseBusiness? _expense;
        private AccountBusiness? _account;
        private VoucherBusiness? _voucher;
        private AccountTransferBusiness? _accountTransfer;
        private SalesInvoiceBusiness? _salesInvoice;
        private MarketerBusiness? _marketer;
        private MarketBusiness? _market;
        private CommissionBusiness? _commission;
        private RecoveredPurchaseBusiness? _recoveredPurchase;
        private RecoveredSaleBusiness? _recoveredSale;
        private ManualRecoveredSaleBusiness? _manualRecoveredSale;
        private ManualRecoveredPurchaseBusiness? _manualRecoveredPurchase;
        private ItemMovementBusiness? _itemMovement;
        private InventoryMovementBusiness? _inventoryMovement;
        private ItemDamageBusiness? _itemDamage;
        private ItemNearFinishBusiness? _itemNearFinish;
        private AccountingReportBussiness? _accountingReports;
        private LogBusiness? _userLog;
        private PurchaseFirstProductosBusiness? _purchaseFirstProductosBusiness;
        private FirstPurchaseInvoiceBusiness? _firstPurchaseInvoices;
        private StartedBalanceBusiness? _startedBalance;
        private IncomeStatementBusiness? _incomeStatement;
        private InventoryAdjustmentBusiness? _inventoryAdjustment;
        private CloseSystemBusiness? _closeSystem;
        private FiscalYearBusiness? _fiscalYear;
        private BalanceSheetBussiness? _balanceSheet;
        private ItemGroupBusiness? _itemGroup;
        /// <summary>
        /// This field and the others below are declared without the nullable marker, but class
        /// fields still start as null. The null checks in their properties therefore behave the
        /// same way as for the nullable fields above.
        /// </summary>
        private SessionBusiness _session;
        private CompanyInfoBusiness _companyInfo;
        private FastMenuBusiness? _fastMenu;
        private ProfitReportBusiness? _profitReport;
        private ClaimsMenusBusiness? _claimsMenu;
        private AccountTreeReportBusiness? _accountTreeReport;
        private SalesReportBusiness? _salesReport;
        private InventoryReportBusiness? _inventoryReport;
        private ShortcomingBusiness _shortcoming;
        private BarcodeReaderBusiness _barcodeReader;
        private LockerBusiness _locker;
        private OrigenNumberBusiness _origenNumber;
        private TransferVoucherBusiness _transferVoucher;
        private InternalSaleBusiness _internalSale;
        private InventoryDetailAccountingHistoriesBusiness _inventoryDetailAccountingHistories;
        private AccountReportsBusiness _accountReports;
        private DepartmentBusiness _department;
        private ManufacturingBusiness _manufacturing;
        /// <summary>
        /// Only the parameters, the current user and the filter service are set up here. No
        /// business object is built until its property is read, so constructing the app stays
        /// cheap, and a failing business constructor shows up at first property access rather than
        /// here.
        /// </summary>
        public ERPApp(ApplicationParameters parameters)
        {
            // A null argument throws ArgumentNullException before any other field is assigned.
            // After this line, the rest of the class can use _parameters without null checks.
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            // The user is read from the parameters once and exposed through CurrentUser, so
            // callers do not need to reach into the parameters object.
            CurrentUser = _parameters.CurrentUser;
            // This must run after _parameters is assigned, because it reads both the current user
            // and the unit of work from it.
            _departmentFilterService = new DepartmentFilterService(_parameters.CurrentUser, _parameters.UnitOfWork);
        }

        /// <summary>
        /// Set only in the constructor. It holds the same user object that was passed to the
        /// department filter service.
        /// </summary>
        public ICurrentUser CurrentUser { get; }

        /// <summary>
        /// Unlike most properties here, the unit of work is passed to LoginBusiness as a separate
        /// argument, in addition to the parameters object that carries it.
        /// </summary>
        public LoginBusiness Login
        {
            get
            {
                // First read: the field is null, so the object is built and stored. Later reads:
                // the stored instance is returned. If the business constructor throws, the
                // assignment never happens, so the field stays null and the next read tries again.
                if(_login is not null) return _login;
                _login = new LoginBusiness(_parameters, _parameters.UnitOfWork);
                return _login;
            }
        }

        public GroupBusiness Group
        {
            get
            {
                // Same lazy pattern. GroupBusiness needs only the shared parameters.
                if(_group is not null) return _group;
                _group = new GroupBusiness(_parameters);
                return _group;
            }
        }

        public UserBusiness Users
        {
            get
            {
                if(_user is not null) return _user;
                _user = new UserBusiness(_parameters);
                return _user;
            }
        }

        public AccountsTreeBusiness AccountsTree
        {
            get
            {
                // AccountsTreeBusiness is built from the shared parameters alone, with no
                // department filter.
                if(_accountTree is not null) return _accountTree;
                _accountTree = new AccountsTreeBusiness(_parameters);
                return _accountTree;
            }
        }

        public TreasuryBusiness Treasury
        {
            get
            {
                if(_treasury is not null) return _treasury;
                _treasury = new TreasuryBusiness(_parameters);
                return _treasury;
            }
        }

        public InventoryBusiness Inventory
        {
            get
            {
                if(_inventory is not null) return _inventory;
                // Inventory is the first property here that takes the shared department filter
                // service, so its queries use the same department scope as invoices, vouchers and
                // reports.
                _inventory = new InventoryBusiness(_parameters, _departmentFilterService);
                return _inventory;
            }
        }

        public SupplierBusiness Supplier
        {
            get
            {
                if(_supplier is not null) return _supplier;
                // SupplierBusiness gets a NullLogger rather than one from the service provider, so
                // anything it logs is discarded.
                var logger = NullLogger<SupplierBusiness>.Instance;
                _supplier = new SupplierBusiness(_parameters, logger);
                return _supplier;
            }
        }

        public CurrenciesBusiness Currencies
        {
            get
            {
                if(_currency is not null) return _currency;
                _currency = new CurrenciesBusiness(_parameters);
                return _currency;
            }
        }

        public BankBusiness Bank
        {
            get
            {
                // BankBusiness, like most properties here, depends only on the shared parameters.
                if(_bank is not null) return _bank;
                _bank = new BankBusiness(_parameters);
                return _bank;
            }
        }

        public HelpVideoBusiness HelpVideo
        {
            get
            {
                if(_helpVideo is not null) return _helpVideo;
                _helpVideo = new HelpVideoBusiness(_parameters);
                return _helpVideo;
            }
        }

        public ShipBusiness Ship
        {
            get
            {
                if(_ship is not null) return _ship;
                _ship = new ShipBusiness(_parameters);
                return _ship;
            }
        }
        public PortBusiness Port
        {
            get
            {
                // Same lazy pattern as above. Once built, the PortBusiness instance is kept for
                // the app's lifetime.
                if (_port is not null) return _port;
                _port = new PortBusiness(_parameters);
                return _port;
            }
        }

        public ShipInvoiceBusiness ShipInvoice
        {
            get
            {
                // ShipInvoiceBusiness is built from the shared parameters only. Whatever it needs
                // beyond that must come from them.
                if (_shipInvoice is not null) return _shipInvoice;
                _shipInvoice = new ShipInvoiceBusiness(_parameters);
                return _shipInvoice;
            }
        }

        public CompanyProfileBusiness CompanyProfile
        {
            get
            {
                if(_companyProfile is not null) return _companyProfile;
                _companyProfile = new CompanyProfileBusiness(_parameters);
                return _companyProfile;
            }
        }

        public ShipVoucherBusiness ShipVoucher
        {
            get
            {
                // Returns the cached ShipVoucherBusiness when one exists; otherwise it builds and
                // stores it.
                if(_shipVoucher is not null)return _shipVoucher;
                _shipVoucher = new ShipVoucherBusiness(_parameters);
                return _shipVoucher;
            }
        }

        public ShipChandlingCatalogBusiness ShipChandlingCatalog
        {
            get
            {
                if(_shipChandlingCatalog is not null) return _shipChandlingCatalog;
                _shipChandlingCatalog = new ShipChandlingCatalogBusiness(_parameters);
                return _shipChandlingCatalog;
            }
        }

        public PaymentMethodBusiness PaymentMethod
        {
            get
            {
                if (_paymentMethod is not null) return _paymentMethod;
                _paymentMethod = new PaymentMethodBusiness(_parameters);
                return _paymentMethod;
            }
        }

        public PlaceBusiness Place
        {
            get
            {
                // PlaceBusiness is created once and then shared by every caller of this property.
                if (_place is not null) return _place;
                _place = new PlaceBusiness(_parameters);
                return _place;
            }
        }

        public ItemBusiness Item
        {
            get
            {
                // ItemBusiness receives only the shared parameters, with no department filter.
                if(_item is not null) return _item;
                _item = new ItemBusiness(_parameters);
                return _item;
            }
        }

        public CategoryBusiness Category
        {
            get
            {
                if(_category is not null) return _category;
                _category = new CategoryBusiness(_parameters);
                return _category;
            }
        }

        public MeasureUnitBusiness MeasureUnit
        {
            get
            {
                if(_measureUnit is not null) return _measureUnit;
                _measureUnit = new MeasureUnitBusiness(_parameters);
                return _measureUnit;
            }
        }

        public PurchaseInvoiceBusiness PurchaseInvoice
        {
            get
            {
                // This instance is also handed to the auto-reorder service. Reading SalesInvoices
                // for the first time can therefore create the purchase invoice business as a side
                // effect.
                if(_purchaseInvoice is not null) return _purchaseInvoice;
                // Gets the shared department filter service, and its third constructor argument is
                // passed as null.
                _purchaseInvoice = new PurchaseInvoiceBusiness(_parameters, _departmentFilterService, null);
                return _purchaseInvoice;
            }
        }

        public CustomerBusiness Customers
        {
            get
            {
                if(_customers is not null) return _customers;
                // The assignment is used as the return value: the new object is stored in the
                // field and returned in one step. This matches the three-line form used in the
                // properties above.
                return _customers = new CustomerBusiness(_parameters);
            }
        }

        public PurchaseExpenseBusiness PurchaseExpense
        {
            get
            {
                // Same combined assign-and-return form. PurchaseExpenseBusiness needs only the
                // parameters.
                if(_purchaseExpense is not null) return _purchaseExpense;
                return _purchaseExpense = new PurchaseExpenseBusiness(_parameters);
            }
        }

        public ExpenseBusiness Expense
        {
            get
            {
                if (_expense is not null) return _expense;
                return _expense = new ExpenseBusiness(_parameters);
            }
        }

        public AccountBusiness Account
        {
            get
            {
                // AccountBusiness is built from the parameters alone, so it does not use the
                // department filter.
                if(_account is not null) return _account;
                return _account = new AccountBusiness(_parameters);
            }
        }

        public VoucherBusiness Vouchers
        {
            get
            {
                if (_voucher is not null) return _voucher;
                // Vouchers get the shared department filter service, so voucher queries follow the
                // same department scope as inventory and invoices.
                return _voucher = new VoucherBusiness(_parameters, _departmentFilterService);
            }
        }

        public AccountTransferBusiness AccountTransfers
        {
            get
            {
                if(_accountTransfer is not null) return _accountTransfer;
                return _accountTransfer = new AccountTransferBusiness(_parameters);
            }
        }

        public SalesInvoiceBusiness SalesInvoices
        {
            get
            {
                // Once cached, the sales invoice business keeps the auto-reorder service it was
                // built with. If that service came back null on first access, later reads do not
                // try to build it again.
                if (_salesInvoice is not null) return _salesInvoice;
                // Gets the shared filter service and null as its third argument. The fourth
                // argument is the auto-reorder service, which is built here before the business
                // object and may be null.
                return _salesInvoice = new SalesInvoiceBusiness(_parameters, _departmentFilterService, null, BuildAutoReorderService());
            }
        }

        /// <summary>
        /// Builds an auto-reorder service from the unit of work, current user, settings, purchase
        /// invoice business, a logger and the activity context. It returns null when the settings
        /// or the activity context are missing, so SalesInvoiceBusiness must accept a null service.
        /// SalesInvoices calls it only on that property's first read.
        /// </summary>
        private IxdaLor.ERP.Application.Services.AutoReorderService? BuildAutoReorderService()
        {
            // Without settings there is nothing to configure the reorder service with, so it is
            // skipped before any service lookup.
            if (_parameters.Settings is null) return null;
            // Both null-conditional steps fall through to the NullLogger. Example: if the static
            // ServiceProvider is null, or no ILoggerFactory is registered, the service still gets
            // a logger that discards output instead of failing.
            var purchaseLogger = ServiceProviderHelper.ServiceProvider?.GetService<ILoggerFactory>()?.CreateLogger<IxdaLor.ERP.Application.Services.AutoReorderService>()
                ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<IxdaLor.ERP.Application.Services.AutoReorderService>.Instance;
            // The activity context is looked up the same way. If the static service provider is
            // null, this becomes null too.
            var auditService = ServiceProviderHelper.ServiceProvider?.GetService<IxdaLor.ERP.Application.Contracts.Services.IActivityContext>();
            // Unlike the logger, the activity context has no fallback. When it is unavailable, no
            // reorder service is created at all.
            if (auditService is null) return null;
            // The PurchaseInvoice property is passed, not the field, so the purchase invoice
            // business is created here if it does not exist yet. It is the same instance later
            // returned by PurchaseInvoice.
            return new IxdaLor.ERP.Application.Services.AutoReorderService(
                _parameters.UnitOfWork,
                _parameters.CurrentUser,
                _parameters.Settings,
                PurchaseInvoice,
                purchaseLogger,
                auditService);
        }

        public MarketerBusiness Marketers
        {
            get
            {
                // MarketerBusiness is built from the parameters only.
                if(_marketer is not null) return _marketer;
                return _marketer = new MarketerBusiness(_parameters);
            }
        }

        public MarketBusiness Markets
        {
            get
            {
                if(_market is not null) return _market;
                return _market = new MarketBusiness(_parameters);
            }
        }

        public CommissionBusiness Commissions
        {
            get
            {
                // CommissionBusiness takes only the shared parameters.
                if(_commission is not null) return _commission;
                return _commission = new CommissionBusiness(_parameters);
            }
        }

        public RecoveredPurchaseBusiness RecoveredPurchase
        {
            get
            {
                if (_recoveredPurchase is not null) return _recoveredPurchase;
                // Recovered purchases get the shared department filter service, like the other
                // stock and document businesses.
                return _recoveredPurchase = new RecoveredPurchaseBusiness(_parameters, _departmentFilterService);
            }
        }

        public RecoveredSaleBusiness RecoveredSales
        {
            get
            {
                if (_recoveredSale is not null) return _recoveredSale;
                // RecoveredSaleBusiness also receives the shared filter service.
                return _recoveredSale = new RecoveredSaleBusiness(_parameters, _departmentFilterService);
            }
        }

        public ManualRecoveredSaleBusiness ManualRecoveredSales
        {
            get
            {
                if (_manualRecoveredSale is not null) return _manualRecoveredSale;
                // Manual recovered sales use the same filter service instance as the automatic
                // recovered sales above.
                return _manualRecoveredSale = new ManualRecoveredSaleBusiness(_parameters, _departmentFilterService);
            }
        }

        public ManualRecoveredPurchaseBusiness ManualRecoveredPurchases
        {
            get
            {
                if (_manualRecoveredPurchase is not null) return _manualRecoveredPurchase;
                // ManualRecoveredPurchaseBusiness receives the same shared filter service as the
                // other recovered-document businesses.
                return _manualRecoveredPurchase = new ManualRecoveredPurchaseBusiness(_parameters, _departmentFilterService);
            }
        }

        public ItemMovementBusiness ItemMovement
        {
            get
            {
                if(_itemMovement is not null) return _itemMovement;
                // Item movements are filtered through the same department filter service as
                // inventory.
                return _itemMovement = new ItemMovementBusiness(_parameters, _departmentFilterService);
            }
        }

        public InventoryMovementBusiness InventoryMovement
        {
            get
            {
                if(_inventoryMovement is not null) return _inventoryMovement;
                // InventoryMovementBusiness takes the shared filter service as well.
                return _inventoryMovement = new InventoryMovementBusiness(_parameters, _departmentFilterService);
            }
        }

        public ItemDamageBusiness ItemDamage
        {
            get
            {
                if(_itemDamage is not null) return _itemDamage;
                // Item damage records are built with the shared department filter.
                return _itemDamage = new ItemDamageBusiness(_parameters, _departmentFilterService);
            }
        }

        public ItemNearFinishBusiness ItemNearFinish
        {
            get
            {
                if(_itemNearFinish is not null) return _itemNearFinish;
                // Unlike the neighbouring item businesses, ItemNearFinishBusiness is built without
                // the department filter service.
                return _itemNearFinish = new ItemNearFinishBusiness(_parameters);
            }
        }

        public AccountingReportBussiness AccountingReports
        {
            get
            {
                if (_accountingReports is not null) return _accountingReports;
                // AccountingReportBussiness takes only the parameters. The type name is used as
                // declared.
                return _accountingReports = new AccountingReportBussiness(_parameters);
            }
        }

        public LogBusiness UserLogs
        {
            get
            {
                if(_userLog is not null) return _userLog;
                // The UserLogs property is backed by LogBusiness, built from the shared
                // parameters.
                return _userLog = new LogBusiness(_parameters);
            }
        }

        public PurchaseFirstProductosBusiness PurchaseFirstProductos
        {
            get
            {
                if(_purchaseFirstProductosBusiness is not null) return _purchaseFirstProductosBusiness;
                // This business gets the shared department filter. The FirstPurchaseInvoices
                // property below does not.
                return _purchaseFirstProductosBusiness = new PurchaseFirstProductosBusiness(_parameters, _departmentFilterService);
            }
        }
        public FirstPurchaseInvoiceBusiness FirstPurchaseInvoices
        {
            get
            {
                if(_firstPurchaseInvoices is not null) return _firstPurchaseInvoices;
                // FirstPurchaseInvoiceBusiness is built from the parameters only.
                return _firstPurchaseInvoices = new FirstPurchaseInvoiceBusiness(_parameters);
            }
        }

        public StartedBalanceBusiness StartedBalances
        {
            get
            {
                if(_startedBalance is not null) return _startedBalance;
                // StartedBalanceBusiness takes the shared parameters alone.
                return _startedBalance = new StartedBalanceBusiness(_parameters);
            }
        }

        public IncomeStatementBusiness IncomeStatements
        {
            get
            {
                if (_incomeStatement is not null) return _incomeStatement;
                // IncomeStatementBusiness is built without the department filter.
                return _incomeStatement = new IncomeStatementBusiness(_parameters);
            }
        }

        public InventoryAdjustmentBusiness InventoryAdjustment
        {
            get
            {
                if (_inventoryAdjustment is not null) return _inventoryAdjustment;
                // Besides the parameters, the unit of work is passed as its own argument, followed
                // by the shared filter service.
                return _inventoryAdjustment = new InventoryAdjustmentBusiness(_parameters, _parameters.UnitOfWork, _departmentFilterService);
            }
        }

        public CloseSystemBusiness CloseSystem
        {
            get
            {
                if (_closeSystem is not null) return _closeSystem;
                // CloseSystemBusiness takes only the parameters.
                return _closeSystem = new CloseSystemBusiness(_parameters);
            }
        }

        public FiscalYearBusiness FiscalYear
        {
            get
            {
                if (_fiscalYear is not null) return _fiscalYear;
                // FiscalYearBusiness receives only the shared parameters.
                return _fiscalYear = new FiscalYearBusiness(_parameters);
            }
        }

        public BalanceSheetBussiness BalanceSheets
        {
            get
            {
                if (_balanceSheet is not null) return _balanceSheet;
                // BalanceSheetBussiness is built from the parameters alone. The type name is used
                // as declared.
                return _balanceSheet = new BalanceSheetBussiness(_parameters);
            }
        }

        public ItemGroupBusiness ItemGroup
        {
            get
            {
                if(_itemGroup is not null) return _itemGroup;
                return _itemGroup = new ItemGroupBusiness(_parameters);
            }
        }

        public SessionBusiness Sessions
        {
            get 
            {
                // Sessions gets the shared department filter service, so session data is scoped
                // the same way as documents and reports.
                if(_session is not null) return _session;
                return _session = new SessionBusiness(_parameters, _departmentFilterService);
            }
        }

        public CompanyInfoBusiness CompanyInfo
        {
            get 
            {
                // CompanyInfoBusiness is built once from the parameters.
                if(_companyInfo is not null) return _companyInfo;
                return _companyInfo = new CompanyInfoBusiness(_parameters);
            }
        }

        public FastMenuBusiness FastMenu
        {
            get
            {
                // FastMenuBusiness takes only the shared parameters.
                if(_fastMenu is not null) return _fastMenu;
                return _fastMenu = new FastMenuBusiness(_parameters);
            }
        }

        public ProfitReportBusiness ProfitReport
        {
            get
            {
                if (_profitReport is not null) return _profitReport;
                // Profit reports get the shared filter service, so their figures follow the same
                // department scope as the documents they summarize.
                return _profitReport = new ProfitReportBusiness(_parameters, _departmentFilterService);
            }
        }

        public ClaimsMenusBusiness ClaimsMenu
        {
            get
            {
                if(_claimsMenu is not null) return _claimsMenu;
                // ClaimsMenusBusiness takes only the parameters.
                return _claimsMenu = new ClaimsMenusBusiness(_parameters);
            }
        }

        public AccountTreeReportBusiness AccountTreeReport
        {
            get
            {
                if (_accountTreeReport is not null) return _accountTreeReport;
                // AccountTreeReportBusiness is built from the parameters only, like AccountsTree.
                return _accountTreeReport = new AccountTreeReportBusiness(_parameters);
            }
        }

        public SalesReportBusiness SalesReport
        {
            get
            {
                if (_salesReport is not null) return _salesReport;
                // SalesReportBusiness gets the same department filter as SalesInvoices.
                return _salesReport = new SalesReportBusiness(_parameters, _departmentFilterService);
            }
        }

        public InventoryReportBusiness InventoryReport
        {
            get
            {
                if (_inventoryReport is not null) return _inventoryReport;
                // InventoryReportBusiness gets the same department filter as Inventory.
                return _inventoryReport = new InventoryReportBusiness(_parameters, _departmentFilterService);
            }
        }

        public ShortcomingBusiness Shortcoming
        {
            get
            {
                if (_shortcoming is not null) return _shortcoming;
                // ShortcomingBusiness is built from the parameters only.
                return _shortcoming = new ShortcomingBusiness(_parameters);
            }
        }

        public BarcodeReaderBusiness BarcodeReader
        {
            get
            {
                if (_barcodeReader is not null) return _barcodeReader;
                // BarcodeReaderBusiness takes only the shared parameters.
                return _barcodeReader = new BarcodeReaderBusiness(_parameters);
            }
        }

        public LockerBusiness Locker
        {
            get
            {
                if (_locker is not null) return _locker;
                // LockerBusiness is built once from the parameters.
                return _locker = new LockerBusiness(_parameters);
            }
        }

        public OrigenNumberBusiness OrigenNumber
        {
            get
            {
                if (_origenNumber is not null) return _origenNumber;
                // OrigenNumberBusiness takes the parameters only. The name is used as declared.
                return _origenNumber = new OrigenNumberBusiness(_parameters);
            }
        }

        public TransferVoucherBusiness TransferVoucher
        {
            get
            {
                if (_transferVoucher is not null) return _transferVoucher;
                // The inter-branch resolver is read from the unit of work when this property is
                // first read and passed with the shared filter service. Later reads reuse the
                // cached object and do not read the resolver again.
                return _transferVoucher = new TransferVoucherBusiness(_parameters, _departmentFilterService, _parameters.UnitOfWork.InterBranchResolver);
            }
        }

        public InternalSaleBusiness InternalSale
        {
            get
            {
                if (_internalSale is not null) return _internalSale;
                // InternalSaleBusiness is built without the department filter.
                return _internalSale = new InternalSaleBusiness(_parameters);
            }
        }

        public InventoryDetailAccountingHistoriesBusiness InventoryDetailAccountingHistories
        {
            get
            {
                if (_inventoryDetailAccountingHistories is not null) return _inventoryDetailAccountingHistories;
                // InventoryDetailAccountingHistoriesBusiness takes only the parameters.
                return _inventoryDetailAccountingHistories = new InventoryDetailAccountingHistoriesBusiness(_parameters);
            }
        }

        public AccountReportsBusiness AccountReports
        {
            get
            {
                if (_accountReports is not null) return _accountReports;
                // AccountReportsBusiness is built from the parameters only.
                return _accountReports = new AccountReportsBusiness(_parameters);
            }
        }

        public DepartmentBusiness Department
        {
            get
            {
                if (_department is not null) return _department;
                // DepartmentBusiness is built without the department filter service.
                return _department = new DepartmentBusiness(_parameters);
            }
        }

        public ManufacturingBusiness Manufacturing
        {
            get
            {
                if (_manufacturing is not null) return _manufacturing;
                // ManufacturingBusiness gets the shared filter service, like the inventory
                // businesses.
                return _manufacturing = new ManufacturingBusiness(_parameters, _departmentFilterService);
            }
        }

        public void Dispose()
        {
            // Only the parameters object is disposed here. The cached business objects and the
            // filter service are not disposed individually; they are simply released along with
            // this app object.
            _parameters.Dispose();
        }
    }
}
