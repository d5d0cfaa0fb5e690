/*
 * Sets up the Entity Framework Core context for the ERP database. It declares a DbSet for each
 * persisted entity, applies a mapping class for each configured type, and then adds department
 * filters to a fixed list of entities. The department comes from an optional ICurrentUser passed
 * to the constructor. The filters read it through CurrentDepartmentId each time a query runs, not
 * once when the model is built. A context with no user, or whose user has no current branch, sees
 * every row of every filtered entity. The filters only narrow reads; nothing here sets
 * DepartmentId on rows being saved.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.CompanyProfiles;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Domains.HelpVideos;
using IxdaLor.ERP.Core.Domains.Licensing;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Entities.CompanyInfos;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.FastMenusItems;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Entities.Outbox;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.ShortcomingDetails;
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Domains.ItemComponent;

using IxdaLor.ERP.Infrastructure.Persistence;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.AccountTree;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.Account;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.AccountDetail;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.Wallet;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Treasuries;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Licensing;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Place;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Items;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemComponent;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchasInvoice;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchaseInvoicedetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingProcesses;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingExpenses;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Customers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Marketers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Markets;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Expenses;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchaseExpenses;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Vouchers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountTransfers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.CustomerCommissions;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredPurchaseDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredSales;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredSales;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemMovements;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryMovements;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryMovementDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemDamages;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemDamageDetils;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.UserLogs;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemGroups;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Sessions;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.InfoConfigurations;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.FastMenus;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ClaimsMenus;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ClaimsMenuDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Shortcomings;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.ShortcomingDetails;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Lockers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.OrigenNumbers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.TransferVouchers;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Departments;
using IxdaLor.ERP.Infrastructure.Persistence.Configurations;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Settings;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.HelpVideos;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Ships;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.Ports;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.CompanyProfiles;
using IxdaLor.ERP.Infrastructure.Persistence.Configrations.FiscalYears;

namespace IxdaLor.ERP.Infrastructure
{
    /// <summary>
    /// Each instance pairs the connection settings in DbContextOptions with an optional current
    /// user, and that user scopes reads for this instance only. Another instance built with a
    /// different user shares the same cached model but filters by its own department.
    /// </summary>
    public class ERPDbContext : DbContext
    {
        /// <summary>
        /// Stays null when the single-argument constructor is used. Every read goes through the
        /// null-conditional in CurrentDepartmentId, so a missing user never throws; it only turns
        /// department filtering off.
        /// </summary>
        internal readonly ICurrentUser? _currentUser;

        /// <summary>
        /// Read by every filter in OnModelCreating each time a query executes. It is null in two
        /// cases: no user was supplied, or the user's CurrentBranchId is null. In either case the
        /// filters let all departments through. Example: a user whose CurrentBranchId is B sees
        /// filtered rows whose DepartmentId is B or null, and nothing from other departments.
        /// </summary>
        public Guid? CurrentDepartmentId => _currentUser?.CurrentBranchId;


        /// <summary>
        /// Leaves _currentUser null, so queries through an instance built this way return rows from
        /// all departments for every filtered entity.
        /// </summary>
        public ERPDbContext(DbContextOptions contextoptions) : base(contextoptions)
        {
        }


        /// <summary>
        /// Keeps the user so the filters follow the user's current branch. The value is read per
        /// query, so if CurrentBranchId later returns a different value, the next query through
        /// this same instance uses it without rebuilding the model.
        /// </summary>
        public ERPDbContext(DbContextOptions contextoptions, ICurrentUser currentUser) : base(contextoptions)
        {
            _currentUser = currentUser;
        }
        /// <summary>
        /// The null! initializers only satisfy nullable analysis. The DbContext base constructor
        /// assigns real sets to these public-setter properties. By EF Core convention each property
        /// name is also the default table name, unless the matching configuration class sets one.
        /// </summary>
        public DbSet<User> Users { get; set; } = null!;
        public DbSet<PasswordResetToken> PasswordResetTokens { get; set; } = null!;
        public DbSet<RefreshToken> RefreshTokens { get; set; } = null!;
        public DbSet<Permission> Permissions { get; set; } = null!;
        public DbSet<Group> Groups { get; set; } = null!;
        public DbSet<GroupPermission> GroupPermissions { get; set; } = null!;
        /// <summary>
        /// Item, Product and Barcode get no department filter below, so this item master data is
        /// visible from every department.
        /// </summary>
        public DbSet<Item> Items { get; set; } = null!;
        public DbSet<Product> Products { get; set; } = null!;
        public DbSet<Barcode> Barcodes { get; set; } = null!;
        /// <summary>
        /// Of the accounting sets, Account, AccountDetail and Treasury are department-filtered
        /// below. AccountsTree and Wallet are not, so they are shared across departments.
        /// </summary>
        public DbSet<AccountsTree> AccountsTrees { get; set; } = null!;
        public DbSet<Account> Accounts { get; set; } = null!;
        public DbSet<AccountDetail> AccountDetails { get; set; } = null!;
        public DbSet<Wallet> Wallets { get; set; } = null!;
        public DbSet<Treasury> Treasuries { get; set; } = null!;
        /// <summary>
        /// Inventory is filtered by department below, but InventoryDetail further down is not.
        /// Querying InventoryDetails directly therefore returns rows for every department.
        /// </summary>
        public DbSet<Inventory> Inventories { get; set; } = null!;
        public DbSet<Supplier> Suppliers { get; set; } = null!;
        public DbSet<Currency> Currencies { get; set; } = null!;
        public DbSet<Bank> Banks { get; set; } = null!;
        public DbSet<HelpVideo> HelpVideos { get; set; } = null!;
        public DbSet<Ship> Ships { get; set; } = null!;
        public DbSet<Port> Ports { get; set; } = null!;
        public DbSet<CompanyProfile> CompanyProfiles { get; set; } = null!;
        /// <summary>
        /// FiscalYear and the three licensing entities are named by full type name and are not
        /// department-filtered. They hold data common to all departments.
        /// </summary>
        public DbSet<IxdaLor.ERP.Core.Domains.FiscalYears.FiscalYear> FiscalYears { get; set; } = null!;
        public DbSet<IxdaLor.ERP.Core.Domains.Licensing.SystemActivation> SystemActivations { get; set; } = null!;
        public DbSet<IxdaLor.ERP.Core.Domains.Licensing.DeviceActivation> DeviceActivations { get; set; } = null!;
        public DbSet<IxdaLor.ERP.Core.Domains.Licensing.LicenseAuditEvent> LicenseAuditEvents { get; set; } = null!;
        public DbSet<PaymentMethod> PaymentMethods { get; set; } = null!;
        public DbSet<Place> Places { get; set; } = null!;
        public DbSet<ItemMeasureUnit> ItemMeasureUnits { get; set; } = null!;
        public DbSet<MeasureUnit> MeasureUnits { get; set; } = null!;
        public DbSet<Category> Categories { get; set; } = null!;
        /// <summary>
        /// Only PurchaseInvoice is filtered. PurchaseInvoicedetail rows queried through their own
        /// set are not narrowed by department.
        /// </summary>
        public DbSet<PurchaseInvoice> PurchaseInvoices { get; set; } = null!;
        public DbSet<PurchaseInvoicedetail> PurchaseInvoicedetails { get; set; } = null!;
        public DbSet<InventoryDetail> InventoryDetails { get; set; } = null!;
        public DbSet<Customer> Customers { get; set; } = null!;
        public DbSet<Marketer> Marketers { get; set; } = null!;
        public DbSet<Market> Markets { get; set; } = null!;
        public DbSet<Expense> Expenses { get; set; } = null!;
        public DbSet<PurchaseExpense> PurchaseExpenses { get; set; } = null!;
        public DbSet<Voucher> Vouchers { get; set; } = null!;
        public DbSet<AccountTransfer> AccountTransfers { get; set; } = null!;
        /// <summary>
        /// SalesInvoice is the only sales type with a filter. Detail, payment and location rows are
        /// narrowed only when reached through a visible invoice, not when queried through their own
        /// sets.
        /// </summary>
        public DbSet<SalesInvoice> SalesInvoices { get; set; } = null!;
        public DbSet<SalesInvoiceDetail> SalesInvoiceDetails { get; set; } = null!;
        public DbSet<SalesInvoicePayment> SalesInvoicePayments { get; set; } = null!;
        /// <summary>
        /// The property name is singular and, by convention, doubles as the default table name.
        /// Renaming it can change the mapped table unless SalesLocationConfigration or another
        /// configuration fixes the name.
        /// </summary>
        public DbSet<SalesDetailLocation> SalesDetailLocation { get; set; } = null!;
        public DbSet<CustomerCommission> CustomerCommissions { get; set; } = null!;
        public DbSet<RecoveredPurchase> RecoveredPurchases { get; set; } = null!;
        public DbSet<RecoveredPurchaseDetail> RecoveredPurchaseDetails { get; set; } = null!;
        public DbSet<RecoveredSale> RecoveredSales { get; set; } = null!;
        public DbSet<RecoveredSaleDetail> RecoveredSaleDetails { get; set; } = null!;
        public DbSet<ManualRecoveredSale> ManualRecoveredSales { get; set; } = null!;
        public DbSet<ManualRecoveredSaleDetail> ManualRecoveredSaleDetails { get; set; } = null!;
        public DbSet<ManualRecoveredPurchase> ManualRecoveredPurchases { get; set; } = null!;
        public DbSet<ManualRecoveredPurchaseDetail> ManualRecoveredPurchaseDetails { get; set; } = null!;
        public DbSet<ManualRecoveredPurchaseDetailLocation> ManualRecoveredPurchaseDetailLocations { get; set; } = null!;
        public DbSet<ItemMovement> ItemMovements { get; set; } = null!;
        /// <summary>
        /// The property name is InventoryMovemens as written. Renaming it changes the conventional
        /// table name unless InventoryMovementConfigration sets one explicitly.
        /// </summary>
        public DbSet<InventoryMovement> InventoryMovemens { get; set; } = null!;
        public DbSet<InventoryMovementDetail> InventoryMovementDetails { get; set; } = null!;
        public DbSet<ItemDamage> ItemDamages { get; set; } = null!;
        public DbSet<ItemDamageDetail> ItemDamageDetails { get; set; } = null!;
        /// <summary>
        /// None of the manufacturing types receive a department filter below, so manufacturing
        /// records are visible to every department.
        /// </summary>
        public DbSet<Manufacturing> Manufacturings { get; set; } = null!;
        public DbSet<ManufacturingDetail> ManufacturingDetails { get; set; } = null!;
        public DbSet<ManufacturingDetailLocation> ManufacturingDetailLocations { get; set; } = null!;
        public DbSet<ManufacturingExpense> ManufacturingExpenses { get; set; } = null!;
        public DbSet<UserLog> UserLogs { get; set; } = null!;
        public DbSet<ItemGroup> ItemGroups { get; set; } = null!;
        public DbSet<ItemGroupItem> ItemGroupItems { get; set; } = null!;
        /// <summary>
        /// Session is department-filtered but SessionDetail is not, so details queried directly
        /// cross department boundaries.
        /// </summary>
        public DbSet<Session> Sessions { get; set; } = null!;
        public DbSet<SessionDetail> SessionDetails { get; set; } = null!;
        public DbSet<Info> Infos { get; set; } = null!;
        public DbSet<Setting> Settings { get; set; } = null!;
        public DbSet<FastMenu> FastMenus { get; set; } = null!;
        public DbSet<FastMenuItem> FastMenuItems { get; set; } = null!;
        public DbSet<ClaimsMenu> ClaimsMenus { get; set; } = null!;
        public DbSet<ClaimsMenuDetail> ClaimsMenuDetails { get; set; } = null!;
        public DbSet<Shortcoming> Shortcomings { get; set; } = null!;
        public DbSet<ShortcomingDetail> ShortcomingDetails { get; set; } = null!;
        public DbSet<Locker> Lockers { get; set; } = null!;
        public DbSet<OrigenNumber> OrigenNumbers { get; set; } = null!;
        public DbSet<TransferVoucher> TransferVouchers { get; set; } = null!;
        public DbSet<TransferVoucherItem> TransferVoucherItems { get; set; } = null!;
        public DbSet<InventoryDetailAccountingHistory> InventoryDetailAccountingHistories { get; set; } = null!;
        /// <summary>
        /// Department itself is unfiltered, so any context can list every department, including
        /// ones other than the user's current branch.
        /// </summary>
        public DbSet<Department> Departments { get; set; } = null!;
        /// <summary>
        /// Exposed as EventStore but typed StoredEvent. It is filtered below, so reading events
        /// through a scoped context returns only that department's events plus events with no
        /// department.
        /// </summary>
        public DbSet<StoredEvent> EventStore { get; set; } = null!;
        /// <summary>
        /// OutboxMessage has no department filter, so every context instance sees all outbox rows
        /// regardless of the current user.
        /// </summary>
        public DbSet<OutboxMessage> OutboxMessages { get; set; } = null!;



        /// <summary>
        /// EF Core calls this once per context type when the model is first needed and then caches
        /// the result. A department value copied into the filters here would be frozen for all
        /// later contexts. The filters therefore refer to CurrentDepartmentId on the context, which
        /// EF Core re-reads from the executing instance.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base call runs before any entity is configured. Everything after it adds to the
            // same ModelBuilder.
            base.OnModelCreating(modelBuilder);

            // Each ApplyConfiguration call applies one IEntityTypeConfiguration for its entity
            // type: keys, columns and relationships. If two calls configure the same facet of a
            // type, the later call's setting is what ends up in the model.
            modelBuilder.ApplyConfiguration(new GroupConfigration());
            modelBuilder.ApplyConfiguration(new PermissionConfigration());
            modelBuilder.ApplyConfiguration(new UserConfigration());
            modelBuilder.ApplyConfiguration(new PasswordResetTokenConfigration());
            modelBuilder.ApplyConfiguration(new RefreshTokenConfigration());
            // Mappings for the accounting types, five of which (the account tree, account, account
            // detail, wallet and treasury) sit together here.
            modelBuilder.ApplyConfiguration(new AccountTreeConfigration());
            modelBuilder.ApplyConfiguration(new AccountConfigration());
            modelBuilder.ApplyConfiguration(new AccountDetailConfigration());
            modelBuilder.ApplyConfiguration(new WalletConfiguration());
            modelBuilder.ApplyConfiguration(new TreasuryConfigration());
            modelBuilder.ApplyConfiguration(new InventoryConfigrations());
            modelBuilder.ApplyConfiguration(new SupplierConfigration());
            modelBuilder.ApplyConfiguration(new CurrenciesConfigration());
            modelBuilder.ApplyConfiguration(new BankConfigration());
            // Mappings for the licensing entities exposed by the fully qualified DbSets above.
            modelBuilder.ApplyConfiguration(new SystemActivationConfigration());
            modelBuilder.ApplyConfiguration(new DeviceActivationConfigration());
            modelBuilder.ApplyConfiguration(new LicenseAuditEventConfigration());
            modelBuilder.ApplyConfiguration(new PaymentMethodsConfigration());
            modelBuilder.ApplyConfiguration(new PlaceConfigration());
            // Item-related mappings for the item, measure units, barcode, category and product
            // types.
            modelBuilder.ApplyConfiguration(new ItemConfigration());
            modelBuilder.ApplyConfiguration(new MeasureUnitConfigration());
            modelBuilder.ApplyConfiguration(new ItemMeasureUnitConfigurations());
            modelBuilder.ApplyConfiguration(new BarcodeConfiguration());
            modelBuilder.ApplyConfiguration(new CategoryConfigration());
            modelBuilder.ApplyConfiguration(new ProductConfigration());
            // Purchase invoice and its details, then the manufacturing header, detail, detail
            // location and expense mappings.
            modelBuilder.ApplyConfiguration(new PurchaseInvoiceConfigration());
            modelBuilder.ApplyConfiguration(new PurchaseInvoicedetailConfiguration());
            modelBuilder.ApplyConfiguration(new ManufacturingConfiguration());
            modelBuilder.ApplyConfiguration(new ManufacturingDetailConfiguration());
            modelBuilder.ApplyConfiguration(new ManufacturingDetailLocationConfiguration());
            modelBuilder.ApplyConfiguration(new ManufacturingExpenseConfiguration());
            modelBuilder.ApplyConfiguration(new InventoryDetailConfigration());
            // Customer, marketer, market, expense and purchase-expense mappings; of these,
            // Customer, Marketer, Market and PurchaseExpense are filtered below.
            modelBuilder.ApplyConfiguration(new CustomerConfigration());
            modelBuilder.ApplyConfiguration(new MarketerConfigration());
            modelBuilder.ApplyConfiguration(new MarketConfigration());
            modelBuilder.ApplyConfiguration(new ExpenseConfiguration());
            modelBuilder.ApplyConfiguration(new PurchaseExpenseConfigration());
            // Vouchers and account transfers, both department-filtered at the end of this method.
            modelBuilder.ApplyConfiguration(new VoucherConfigration());
            modelBuilder.ApplyConfiguration(new AccountTransferConfigration());
            // The four sales mappings for invoice, detail, payment and location.
            modelBuilder.ApplyConfiguration(new SalesInvoiceConfigration());
            modelBuilder.ApplyConfiguration(new SalesInvoiceDetailConfigration());
            modelBuilder.ApplyConfiguration(new SalesInvoicePaymentConfigration());
            modelBuilder.ApplyConfiguration(new SalesLocationConfigration());
            modelBuilder.ApplyConfiguration(new CustomerCommissionConfigration());
            // Mappings for the returned-purchase and returned-sale types, both the ordinary and
            // manual variants, including ManualRecoveredPurchaseDetailLocation.
            modelBuilder.ApplyConfiguration(new RecoveredPurchaseConfiguration());
            modelBuilder.ApplyConfiguration(new RecoveredPurchaseDetailConfiguration());
            modelBuilder.ApplyConfiguration(new RecoveredSaleConfigration());
            modelBuilder.ApplyConfiguration(new RecoveredSaleDetailConfigration());
            modelBuilder.ApplyConfiguration(new ManualRecoveredSaleConfigration());
            modelBuilder.ApplyConfiguration(new ManualRecoveredSaleDetailConfigration());
            modelBuilder.ApplyConfiguration(new ManualRecoveredPurchaseConfigration());
            modelBuilder.ApplyConfiguration(new ManualRecoveredPurchaseDetailConfigration());
            modelBuilder.ApplyConfiguration(new ManualRecoveredPurchaseDetailLocationConfigration());
            // Item movements and inventory movements. ItemMovement is filtered below;
            // InventoryMovement and its details are not.
            modelBuilder.ApplyConfiguration(new ItemMovementConfigration());
            modelBuilder.ApplyConfiguration(new InventoryMovementConfigration());
            modelBuilder.ApplyConfiguration(new InventoryMovementDetailConfigration());
            modelBuilder.ApplyConfiguration(new ItemDamageConfigration());
            modelBuilder.ApplyConfiguration(new ItemDamageDetailConfigration());
            modelBuilder.ApplyConfiguration(new UserLogConfiguration());
            // No separate call appears for ItemGroupItem. Its mapping comes from EF Core
            // conventions plus whatever the other configuration classes set about it.
            modelBuilder.ApplyConfiguration(new ItemGroupConfigration());
            modelBuilder.ApplyConfiguration(new SessionConfiguration());
            modelBuilder.ApplyConfiguration(new SessionDetailConfiguration());
            // Maps the Info set. The class shares its name with the namespace imported for it.
            modelBuilder.ApplyConfiguration(new InfoConfigurations());
            // FastMenuItem has no call of its own in this list, so its mapping likewise rests on
            // conventions and related configuration.
            modelBuilder.ApplyConfiguration(new FastMenuConfigurations());
            modelBuilder.ApplyConfiguration(new ClaimsMenuConfiguration());
            modelBuilder.ApplyConfiguration(new ClaimsMenuDetailConfiguration());

            // Shortcomings, lockers, origin numbers and transfer vouchers with their items. Of
            // these, only TransferVoucher is filtered below.
            modelBuilder.ApplyConfiguration(new ShortcomingConfiguration());
            modelBuilder.ApplyConfiguration(new ShortcomingDetailConfiguration());
            modelBuilder.ApplyConfiguration(new LockerConfigurations());
            modelBuilder.ApplyConfiguration(new OrigenNumberConfigurations());
            modelBuilder.ApplyConfiguration(new TransferVoucherConfigration());
            modelBuilder.ApplyConfiguration(new TransferVoucherItemConfigration());
            // Maps InventoryDetailAccountingHistory, which is department-filtered below even
            // though InventoryDetail is not.
            modelBuilder.ApplyConfiguration(new InventoryDetailAccountingHistoriesConfiguration());
            modelBuilder.ApplyConfiguration(new DepartmentConfigration());
            // Event store and outbox mappings. Only StoredEvent gets a department filter
            // afterwards.
            modelBuilder.ApplyConfiguration(new StoredEventConfiguration());
            modelBuilder.ApplyConfiguration(new OutboxMessageConfiguration());
            // Settings, help videos, ships, ports, company profiles and fiscal years. None of
            // these are department-filtered.
            modelBuilder.ApplyConfiguration(new SettingConfiguration());
            modelBuilder.ApplyConfiguration(new HelpVideoConfiguration());
            modelBuilder.ApplyConfiguration(new ShipConfiguration());
            modelBuilder.ApplyConfiguration(new PortConfiguration());
            modelBuilder.ApplyConfiguration(new CompanyProfileConfiguration());
            // Last mapping. The filters must come after every ApplyConfiguration call. Without
            // named filters, EF Core keeps one query filter per entity type, and a later
            // HasQueryFilter replaces an earlier one. Any filter set inside a configuration class
            // for these entities is overwritten here.
            modelBuilder.ApplyConfiguration(new FiscalYearConfiguration());


            // Apply strict data isolation filters
            modelBuilder.Entity<Account>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Every filter uses the same three-way rule. No current department means all rows; a
            // row with a null DepartmentId is shared by all departments; otherwise the IDs must
            // match. Example: with department D1 current, rows tagged D1 or null are returned and
            // rows tagged D2 are not. With no user, both are returned.
            modelBuilder.Entity<AccountDetail>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Filters also apply when a filtered entity is reached through Include or a join. A
            // row hidden here disappears from those results too, which can drop dependents tied to
            // it through a required relationship.
            modelBuilder.Entity<AccountTransfer>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // With a current department set, customers belonging to other departments are
            // invisible to lookups and existence checks made through this context.
            modelBuilder.Entity<Customer>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Inventory rows of other departments are hidden, while InventoryDetail rows are not.
            // Code that joins the two can see different subsets depending on which side it starts
            // from.
            modelBuilder.Entity<Inventory>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<InventoryDetailAccountingHistory>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<ItemDamage>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<ItemMovement>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<Market>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<Marketer>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<ManualRecoveredPurchase>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<ManualRecoveredSale>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Purchase invoices and, on the following lines, purchase expenses and returns are
            // limited to the current department and department-less rows.
            modelBuilder.Entity<PurchaseInvoice>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<PurchaseExpense>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<RecoveredPurchase>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<RecoveredSale>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Sales invoices follow the same rule. Child rows of a hidden invoice remain reachable
            // through their own unfiltered sets.
            modelBuilder.Entity<SalesInvoice>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<Session>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Events recorded with a department are seen only by contexts of that department or by
            // contexts with no current department.
            modelBuilder.Entity<StoredEvent>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<Supplier>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<TransferVoucher>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<Treasury>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Users are filtered too. A context whose user has a current branch cannot find users
            // of other departments, while a context without a user sees all users.
            modelBuilder.Entity<User>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            modelBuilder.Entity<UserLog>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
            // Last filter. Entity types not listed here, such as Item, Department, Setting and
            // OutboxMessage, carry no department restriction. Any query can bypass all of these
            // filters with IgnoreQueryFilters().
            modelBuilder.Entity<Voucher>().HasQueryFilter(e => CurrentDepartmentId == null || e.DepartmentId == null || e.DepartmentId == CurrentDepartmentId);
        }



    }
}
