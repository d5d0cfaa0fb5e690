/*
 * Gives callers one object through which every ERP repository and resolver is reached, all built
 * on a single shared ERPDbContext. Each property creates its repository on first read and returns
 * that same instance afterwards, so changes staged through different repositories land in one
 * context and are written together by CompleteAsync. ExecuteInTransactionAsync runs a caller's
 * work inside a database transaction under the context's execution strategy. The constructor fixes
 * the event sourcing flag once, taking it from settings when given, else from configuration, else
 * false. Dispose disposes the shared context, after which none of the cached repositories can be
 * used.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

using Microsoft.Extensions.Configuration;

using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Contracts.IRepositories.Products;
using IxdaLor.ERP.Application.Contracts.IRepositories.SalesInvoices;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Constant.IRepositories.Departments;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.IRepositories.AccountingRepositories;
using IxdaLor.ERP.Application.IRepositories.AccountReports;
using IxdaLor.ERP.Application.IRepositories.AccountTransfers;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenus;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenuDetails;
using IxdaLor.ERP.Application.IRepositories.CompanyInfos;
using IxdaLor.ERP.Application.IRepositories.Customers;
using IxdaLor.ERP.Application.IRepositories.CustomerCommissions;
using IxdaLor.ERP.Application.IRepositories.Expenses;
using IxdaLor.ERP.Application.IRepositories.FastMenuItems;
using IxdaLor.ERP.Application.IRepositories.FastMenus;
using IxdaLor.ERP.Application.IRepositories.ItemDamages;
using IxdaLor.ERP.Application.IRepositories.ItemDamageDetails;
using IxdaLor.ERP.Application.IRepositories.ItemGroupItems;
using IxdaLor.ERP.Application.IRepositories.ItemGroups;
using IxdaLor.ERP.Application.IRepositories.InventoryDetailAccountingHistories; 
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Application.IRepositories.InventoryMovements;
using IxdaLor.ERP.Application.IRepositories.InventoryMovementDetails;
using IxdaLor.ERP.Application.IRepositories.ItemMovements;
using IxdaLor.ERP.Application.IRepositories.Shortcomings;
using IxdaLor.ERP.Application.IRepositories.ManufacturingExpenses;
using IxdaLor.ERP.Application.IRepositories.ManufacturingProcesses;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredPurchases;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredSales;
using IxdaLor.ERP.Application.IRepositories.Marketers;
using IxdaLor.ERP.Application.IRepositories.Markets;
using IxdaLor.ERP.Application.IRepositories.Place;
using IxdaLor.ERP.Application.IRepositories.Sessions;
using IxdaLor.ERP.Application.IRepositories.TreasuryRepository;
using IxdaLor.ERP.Application.IRepositories.RecoveredSales;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchases;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchaseDetails;
using IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;
using IxdaLor.ERP.Application.IRepositories.PurchaseExpenses;
using IxdaLor.ERP.Application.IRepositories.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories.OrigenNumbers;
using IxdaLor.ERP.Application.IRepositories.Vouchers;
using IxdaLor.ERP.Application.IRepositories.TransferVouchers;
using IxdaLor.ERP.Application.IRepositories.UserLogs;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountReports;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountingRepositories;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountTransfers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ClaimsMenus;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ClaimsMenuDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.CompanyInfos;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Customers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.CustomerCommissions;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Departments;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Expenses;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.FastMenuItems;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.FastMenus;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.IItemGroupItems;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryMovementDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryMovements;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemDamageDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemDamages;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemGroups;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemMovements;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Lockers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManualRecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManualRecoveredSales;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Marketers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Markets;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManufacturingExpenses;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManufacturingProcesses;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.PurchaseExpenses;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.PurchaseInvoices;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredPurchaseDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredSales;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Place;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Products;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Sessions;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Shortcomings;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.TreasuryRepositories;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.OrigenNumbers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.Vouchers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.TransferVouchers;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories.UserLogs;
using IxdaLor.ERP.Infrastructure.Services;

namespace IxdaLor.ERP.Infrastructure
{
    /// <summary>
    /// Holds no data of its own beyond the context, the current user, the event sourcing flag and
    /// the lazily created repositories; everything it hands out depends on the lifetime of the
    /// context passed in.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Passed into every repository and resolver this class creates, so they all see the same
        /// change tracker; this class also owns its disposal through Dispose.
        /// </summary>
        private readonly ERPDbContext _context;
        /// <summary>
        /// Only used to build InternalCounterpartyResolver; no repository receives it.
        /// </summary>
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Read once in the constructor, so a settings or configuration change made later is not
        /// seen by an existing instance.
        /// </summary>
        private readonly bool _isEventSourcingEnabled;

        /// <summary>
        /// Configuration and settings are optional so the class can be built with only a context
        /// and a user; with both omitted the event sourcing flag is false.
        /// </summary>
        public UnitOfWork(ERPDbContext context, ICurrentUser currentUser, IConfiguration? configuration = null, ISettingsService? settings = null)
        {
            _context = context;
            _currentUser = currentUser;
            // GetValue returns false when the "EventSourcing:Enabled" key is absent, and the
            // trailing ?? false covers a null configuration, so configDefault is always a plain
            // bool.
            var configDefault = configuration?.GetValue<bool>("EventSourcing:Enabled", false) ?? false;
            // Settings uses the dotted key "EventSourcing.Enabled" with the configuration value as
            // its fallback; when settings is null the ?? falls back to configDefault. Example:
            // configuration true and settings null gives true; configuration missing and settings
            // null gives false.
            _isEventSourcingEnabled = settings?.Get("EventSourcing.Enabled", configDefault) ?? configDefault;
        }

        /// <summary>
        /// Lets callers decide whether to write to EventStore, using the value fixed at
        /// construction.
        /// </summary>
        public bool IsEventSourcingEnabled => _isEventSourcingEnabled;
        private IInterBranchAccountResolver? _interBranchResolver;
        /// <summary>
        /// Built on first read and cached, so InternalCounterpartyResolver and direct callers share
        /// this one instance.
        /// </summary>
        public IInterBranchAccountResolver InterBranchResolver =>
            _interBranchResolver ??= new InterBranchAccountResolver(_context);

        private IInternalCounterpartyResolver? _internalCounterpartyResolver;
        /// <summary>
        /// Reads InterBranchResolver through its property, so the first read here also creates the
        /// inter-branch resolver if no one has yet, and both resolvers then share it.
        /// </summary>
        public IInternalCounterpartyResolver InternalCounterpartyResolver =>
            _internalCounterpartyResolver ??= new InternalCounterpartyResolver(_context, InterBranchResolver, _currentUser);

        private IWalletResolver? _walletResolver;
        /// <summary>
        /// Same lazy pattern as the repositories: one WalletResolver per unit of work, created on
        /// first read.
        /// </summary>
        public IWalletResolver WalletResolver =>
            _walletResolver ??= new WalletResolver(_context);

        private IUserRepository? _users;

        /// <summary>
        /// First read creates the repository over the shared context; every later read returns that
        /// same object, so state held inside it lives as long as this unit of work.
        /// </summary>
        public IUserRepository Users =>_users ??= new UserRepository(_context);

        private IPasswordResetTokenRepository? _passwordResetTokens;

        /// <summary>
        /// Token rows staged here are written by the same CompleteAsync call as any other
        /// repository's changes, since they share the context.
        /// </summary>
        public IPasswordResetTokenRepository PasswordResetTokens =>
            _passwordResetTokens ??= new PasswordResetTokenRepository(_context);

        private IRefreshTokenRepository? _refreshTokens;
        public IRefreshTokenRepository RefreshTokens =>
            _refreshTokens ??= new RefreshTokenRepository(_context);

        private IPermissionRepository? _permissions;

        public IPermissionRepository Permissions =>_permissions ??= new PermissionRepository(_context);

        private IGroupRepository? _groups;

        
        /// <summary>
        /// Created on first read like the others; no repository is built unless its property is
        /// read.
        /// </summary>
        public IGroupRepository Groups =>_groups ??= new GroupRepository(_context);

        private IAccountsTreeRepository? _accountTrees;
        public IAccountsTreeRepository AccountsTrees =>
            _accountTrees ??= new AccountsTreeRepository(_context);

        private IAccountRepository? _accounts;
        public IAccountRepository Accounts => _accounts ??= new AccountRepository(_context);

        private IAccountDetailRepository? _accountDetails;
        public IAccountDetailRepository AccountDetails => _accountDetails ??= new AccountDetailRepository(_context);


        private ITreasuryRepository? _treasuries;
        public ITreasuryRepository Treasuries => _treasuries ??= new TreasuryRepository(_context);

        private IInventoryRipository? _inventory;
        /// <summary>
        /// The property type name is used as declared by the interface; the instance is cached
        /// after the first read.
        /// </summary>
        public IInventoryRipository Inventory => _inventory ??= new InventoryRepository(_context);


        private IInventoryDetailRepository? _inventoryDetails;
        public IInventoryDetailRepository InventoryDetails => _inventoryDetails ??= new InventoryDetailRepository(_context);


        private ISupplierRepository? _supplier;
        /// <summary>
        /// The backing field name differs from the property name but follows the same create-once
        /// pattern.
        /// </summary>
        public ISupplierRepository Suppliers => _supplier ??= new SupplierRepository(_context);

        // CQRS Infrastructure
        private IEventStoreRepository? _eventStore;
        /// <summary>
        /// Shares the context with the business repositories, so anything it stages is saved by the
        /// same CompleteAsync call as the changes it records, and inside ExecuteInTransactionAsync
        /// both commit or roll back together.
        /// </summary>
        public IEventStoreRepository EventStore => _eventStore ??= new EventStoreRepository(_context);

        private IOutboxMessageRepository? _outboxMessages;
        /// <summary>
        /// Same shared context, so staged outbox rows are persisted in the same SaveChangesAsync
        /// call as the business data that produced them.
        /// </summary>
        public IOutboxMessageRepository OutboxMessages => _outboxMessages ??= new OutboxMessageRepository(_context);

        private ICurrenciesRepository? _currencies;
        public ICurrenciesRepository Currencies => _currencies ??= new CurrenciesRepository(_context);

        private IBankRepository? _banks;
        public IBankRepository Banks => _banks ??= new BankRepository(_context);

        private IHelpVideoRepository? _helpVideos;
        public IHelpVideoRepository HelpVideos => _helpVideos ??= new HelpVideoRepository(_context);

        private IShipRepository? _ships;
        public IShipRepository Ships => _ships ??= new ShipRepository(_context);

        private IPortRepository? _ports;
        public IPortRepository Ports => _ports ??= new PortRepository(_context);

        private IShipInvoiceRepository? _shipInvoices;
        public IShipInvoiceRepository ShipInvoices => _shipInvoices ??= new ShipInvoiceRepository(_context);

        private ICompanyProfileRepository? _companyProfiles;
        public ICompanyProfileRepository CompanyProfiles => _companyProfiles ??= new CompanyProfileRepository(_context);

        private IShipVoucherRepository? _shipVouchers;
        public IShipVoucherRepository ShipVouchers => _shipVouchers ??= new ShipVoucherRepository(_context);

        private IFiscalYearRepository? _fiscalYears;
        public IFiscalYearRepository FiscalYears => _fiscalYears ??= new FiscalYearRepository(_context);

        private IPaymentMethodsRepository? _paymentMethods;
        /// <summary>
        /// The interface and implementation names differ in plural form; the lazy caching is the
        /// same as elsewhere.
        /// </summary>
        public IPaymentMethodsRepository PaymentMethods => _paymentMethods ??= new PaymentMethodRepository(_context);

        private IPlaceRepository? _placeRepository;
        public IPlaceRepository Places => _placeRepository ??= new PlaceRepository(_context);

        private IItemRepository? _Item;
        /// <summary>
        /// The backing field starts with an upper-case letter but behaves like every other lazy
        /// field.
        /// </summary>
        public IItemRepository Item => _Item ??= new ItemRepository(_context);




        private IMeasureUnitRepository? _measureUnit;
        public IMeasureUnitRepository MeasureUnit => _measureUnit ??= new MeasureUnitRepository(_context);


        private IItemMeasureUnitRepository? _itemMeasureUnit;
        public IItemMeasureUnitRepository ItemMeasureUnit => _itemMeasureUnit ??= new ItemMeasureUnitRepository(_context);

        private ICategoryRepository? _category;
        public ICategoryRepository Category => _category ??= new CategoryRepository(_context);


        private ICustomerRepository? _customers;
        public ICustomerRepository Customers => _customers ??= new CustomerRepository(_context);

        private IMarketerRepository? _marketers;
        public IMarketerRepository Marketers => _marketers ??= new MarketerRepository(_context);

        private IMarketRepository? _markets;
        public IMarketRepository Markets => _markets ??= new MarketRepository(_context);

        private IPurchaseInvoiceRepository? _purchaseInvoice;
        /// <summary>
        /// Header and detail repositories for the same invoice type are separate instances but
        /// write through the one context, so a header and its lines saved in one CompleteAsync call
        /// go to the database together.
        /// </summary>
        public IPurchaseInvoiceRepository PurchaseInvoice => _purchaseInvoice ??= new PurchaseInvoiceRepository(_context);


        private IPurchaseInvoicedetailRepository? _purchaseInvoicedetail;
        public IPurchaseInvoicedetailRepository PurchaseInvoicedetail => _purchaseInvoicedetail ??= new PurchaseInvoicedetailRepository(_context);



        private IExpenseRepository? _expenses;
        public IExpenseRepository Expenses => _expenses ??= new ExpenseRepository(_context);

        private IPurchaseExpenseRepository? _purchaseExpense;
        public IPurchaseExpenseRepository PurchaseExpense => _purchaseExpense ??= new PurchaseExpenseRepository(_context);

        private IVoucherRepository? _vouchers;
        public IVoucherRepository Vouchers => _vouchers ??= new VoucherRepository(_context);
        private IAccountTransferRepository? _accountTransfers;
        public IAccountTransferRepository AccountTransfers => _accountTransfers ??= new AccountTransferRepository(_context);




        private ISalesInvoiceRepository? _salesInvoice;
        /// <summary>
        /// Property and backing field names differ in plural form; the repository is still created
        /// once per unit of work.
        /// </summary>
        public ISalesInvoiceRepository SalesInvoices => _salesInvoice ??= new SalesInvoiceRepository(_context);

        private ISalesDetailRepository? _salesDetails;
        public ISalesDetailRepository SalesDetails => _salesDetails ??= new SalesDetailRepository(_context);

        private ICustomerCommissionRepository? _customerCommissions;
        public ICustomerCommissionRepository CustomerCommissions => _customerCommissions ??= new CustomerCommissionRepository(_context);




        private IRecoveredPurchaseRepository? _recoveredPurchases;
         public   IRecoveredPurchaseRepository RecoveredPurchases => _recoveredPurchases ??= new RecoveredPurchaseRepository(_context);

        private IRecoveredPurchaseDetailRepository? _recoveredPurchaseDetails;
        public IRecoveredPurchaseDetailRepository RecoveredPurchaseDetails => _recoveredPurchaseDetails ??= new RecoveredPurchaseDetailRepository(_context);


        private IRecoveredSaleRepository? _recoveredSales;
        public IRecoveredSaleRepository RecoveredSales => _recoveredSales ??= new RecoveredSaleRepository(_context);

        private IRecoveredDetailRepository? _recoveredDetails;
        public IRecoveredDetailRepository RecoveredDetails => _recoveredDetails ??= new RecoveredDetailRepository(_context);


        private IManualRecoveredSaleRepository? _manualRecoveredSales;
        public IManualRecoveredSaleRepository ManualRecoveredSales => _manualRecoveredSales ??= new ManualRecoveredSaleRepository(_context);


        private IManualRecoveredPurchaseRepository? _manualRecoveredPurchases;
        public IManualRecoveredPurchaseRepository ManualRecoveredPurchases => _manualRecoveredPurchases ??= new ManualRecoveredPurchaseRepository(_context);

        private IItemMovementRepository? _itemMovementRepositorys;
        /// <summary>
        /// Cached after the first read, like the movement and damage repositories below.
        /// </summary>
        public IItemMovementRepository ItemMovements => _itemMovementRepositorys ??= new ItemMovementRepository(_context);



        private IInventoryMovementRepository? _inventoryMovements;
        public IInventoryMovementRepository InventoryMovements => _inventoryMovements ??= new InventoryMovementRepository(_context);

        private IInventoryMovementDetailRepository? _inventoryMovementDetails;
        public IInventoryMovementDetailRepository InventoryMovementDetails => _inventoryMovementDetails ??= new InventoryMovementDetailRepository(_context);



        private IItemDamageRepository? _itemDamages;
        public IItemDamageRepository ItemDamages => _itemDamages ??= new ItemDamageRepository(_context);


        private IItemDamageDetailRepository? _itemDamageDetails;
        public IItemDamageDetailRepository ItemDamageDetails => _itemDamageDetails ??= new ItemDamageDetailRepository(_context);

        private IUserLogRepository? _userLogs;
        public IUserLogRepository UserLogs => _userLogs ??= new UserLogRepository(_context);




        private IItemGroupRepository? _itemGroups;
        public IItemGroupRepository ItemGroups => _itemGroups ??= new ItemGroupRepository(_context);


        private IItemGroupItemReposirory? _itemGroupItems;
        /// <summary>
        /// The type name is used as declared; one instance is created on first read.
        /// </summary>
        public IItemGroupItemReposirory ItemGroupItems => _itemGroupItems ??= new ItemGroupItemReposirory(_context);

       

        private ISessionRepository? _sessions;
        public ISessionRepository Sessions => _sessions ??= new SessionRepository(_context);


        private ISessionDetailRepository? _sessionDetails;
        public ISessionDetailRepository SessionDetails => _sessionDetails ??= new SessionDetailRepository(_context);


        private ICompanyInfoRepository? _companyInfo;
        /// <summary>
        /// Written as an explicit null check instead of ??=, which gives the same result: create on
        /// first read, return the cached instance afterwards.
        /// </summary>
        public ICompanyInfoRepository CompanyInfo
        {
            get
            {
                // When the field is null the repository is built over the shared context;
                // otherwise the existing instance is returned unchanged.
                if (_companyInfo == null)
                    _companyInfo = new CompanyInfoRepository(_context);
                return _companyInfo;
            }
        }

        private IFastMenuItemRepository? _fastMenuItem;
        /// <summary>
        /// Same create-once logic as CompanyInfo, written out in full.
        /// </summary>
        public IFastMenuItemRepository FastMenuItem
        {
            get
            {
                if (_fastMenuItem == null)
                    _fastMenuItem = new FastMenuItemRepository(_context);
                return _fastMenuItem;
            }
        }


        private IFastMenuRepository? _fastMenu;
        /// <summary>
        /// Also written as an explicit null check; behaviour matches the ??= properties.
        /// </summary>
        public IFastMenuRepository FastMenu
        {
            get
            {
                if (_fastMenu == null)
                    _fastMenu = new FastMenuRepository(_context);
                return _fastMenu;
            }
        }

        private IProfitReportRepository? _profitReports;
        /// <summary>
        /// Report repositories read through the same context, so a report run in this unit of work
        /// sees entities already tracked by it.
        /// </summary>
        public IProfitReportRepository ProfitReports => _profitReports ??= new ProfitReportRepository(_context);





        private IClaimsMenuRepository? _claimsMenus;
        public IClaimsMenuRepository ClaimsMenus => _claimsMenus ??= new ClaimsMenuRepository(_context);




        private IClaimsMenuDetailRepository? _claimsMenuDetails;
        public IClaimsMenuDetailRepository ClaimsMenuDetails => _claimsMenuDetails ??= new ClaimsMenuDetailRepository(_context);


        private IShortcomingRepository? _shortcomings;
        public IShortcomingRepository Shortcomings => _shortcomings ??= new ShortcomingRepository(_context);

        private ILockerRepository? _lockers;
        public ILockerRepository Lockers => _lockers ??= new LockerRepository(_context);

        private IOrigenNumberRepository? _origenNumbers;
        public IOrigenNumberRepository OrigenNumbers => _origenNumbers ??= new OrigenNumberRepository(_context);



        private ITransferVoucherRepository? _transferVouchers;
        public ITransferVoucherRepository TransferVouchers => _transferVouchers ??= new TransferVoucherRepository(_context);



        private IInventoryDetailAccountingHistoryRepository? _inventoryDetailAccountingHistories;
         /// <summary>
         /// Same lazy pattern split across two lines.
         /// </summary>
         public IInventoryDetailAccountingHistoryRepository InventoryDetailAccountingHistories =>
             _inventoryDetailAccountingHistories ??= new InventoryDetailAccountingHistoryRepository(_context);



        private IAccountReportRepository? _accountReports;
        public IAccountReportRepository AccountReports => _accountReports ??= new AccountReportRepository(_context);


        private IProductRepository? _products;
        public IProductRepository Products => _products ??= new ProductRepository(_context);

        private ISalesDetailLocationRepository? _salesDetailLocations;
        public ISalesDetailLocationRepository SalesDetailLocations => _salesDetailLocations ??= new SalesDetailLocationRepository(_context);

        private IDepartmentRepository? _departments;
        /// <summary>
        /// Created once per unit of work over the shared context.
        /// </summary>
        public IDepartmentRepository Departments => _departments ??= new DepartmentRepository(_context);



        /// <summary>
        /// The explicit null initializer matches the default value of a field, so behaviour is the
        /// same as the other lazy fields.
        /// </summary>
        private IManufacturingRepository? _manufacturings = null;
        public IManufacturingRepository Manufacturings => _manufacturings ??= new ManufacturingRepository(_context);



        private IManufacturingExpenseRepository? _manufacturingExpenses = null;

        /// <summary>
        /// Last repository property; like every other one it holds no state until first read.
        /// </summary>
        public IManufacturingExpenseRepository ManufacturingExpenses => _manufacturingExpenses ??= new ManufacturingExpenseRepository(_context);
        /// <summary>
        /// Writes every pending change tracked by the shared context in one SaveChangesAsync call,
        /// whichever repository staged it; no cancellation token is passed, and a failed save
        /// throws back to the caller.
        /// </summary>
        public async Task CompleteAsync()
        {
                await _context.SaveChangesAsync();
        }
        /// <summary>
        /// Runs the action in one database transaction. The action must stage its changes and call
        /// CompleteAsync itself: a commit with unsaved tracked changes writes nothing.
        /// </summary>
        public async Task ExecuteInTransactionAsync(Func<Task> action)
        {
            // Declared outside the lambda so each attempt assigns its own transaction; it is never
            // read after the strategy returns.
            IDbContextTransaction? transaction = null;
            // When a retrying execution strategy is configured, EF Core refuses a user-started
            // transaction unless the whole unit runs through the strategy's ExecuteAsync, which is
            // why the transaction begins inside the lambda below.
            var strategy = _context.Database.CreateExecutionStrategy();

            // On a transient failure the strategy may call this lambda again, so the action can
            // run more than once and must give the same outcome when repeated; entities tracked by
            // a failed attempt stay in the shared context.
            await strategy.ExecuteAsync(async () =>
            {
                // A fresh transaction is started for every attempt, so a retry never reuses a
                // rolled-back transaction.
                transaction = await _context.Database.BeginTransactionAsync();
                try
                {
                    // Any exception thrown here, including one from CompleteAsync inside the
                    // action, skips the commit and goes to the rollback.
                    await action();
                    // Reached only after the action finished without throwing, so the transaction
                    // is committed only for fully completed work.
                    await transaction.CommitAsync();
                }
                catch
                {
                    // Also runs when CommitAsync itself throws. Rethrowing with a bare throw keeps
                    // the original stack and lets the execution strategy decide whether the
                    // failure is transient and the lambda should run again.
                    await transaction.RollbackAsync();
                    throw; // Rethrow the exception to handle it upstream if needed
                }
                finally
                {
                    // Runs after commit and after rollback alike, so each attempt's transaction is
                    // released before the next attempt or the return to the caller.
                    await transaction.DisposeAsync();
                }
            });

        }


        /// <summary>
        /// Disposes the shared context, which leaves every cached repository and resolver pointing
        /// at a disposed context; none of them can be used after this call.
        /// </summary>
        public void Dispose() => _context.Dispose();




    }
}
