/*
 * Gathers the application layer's repositories and resolvers into one disposable object, so code
 * that holds a single IUnitOfWork can reach each repository through a property. It also declares a
 * parameterless completion call, a transaction wrapper that takes an async delegate, and a
 * read-only event-sourcing flag. The repository interfaces come from several namespaces, including
 * Constant and Contracts ones, so a new property may need its own using line.
 */
using IxdaLor.ERP.Application.IRepositories.AccountingRepositories;
using IxdaLor.ERP.Application.IRepositories.TreasuryRepository;
using IxdaLor.ERP.Application.Constant.IRepositories;
using IxdaLor.ERP.Application.IRepositories.AccountReports;
using IxdaLor.ERP.Application.IRepositories.AccountTransfers;
using IxdaLor.ERP.Application.IRepositories.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenuDetails;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenus;
using IxdaLor.ERP.Application.IRepositories.CompanyInfos;
using IxdaLor.ERP.Application.IRepositories.Customers;
using IxdaLor.ERP.Application.IRepositories.CustomerCommissions;
using IxdaLor.ERP.Application.IRepositories.Expenses;
using IxdaLor.ERP.Application.IRepositories.FastMenuItems;
using IxdaLor.ERP.Application.IRepositories.FastMenus;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Application.IRepositories.ItemMovements;
using IxdaLor.ERP.Application.IRepositories.InventoryMovements;
using IxdaLor.ERP.Application.IRepositories.InventoryMovementDetails;
using IxdaLor.ERP.Application.IRepositories.ItemDamages;
using IxdaLor.ERP.Application.IRepositories.ItemDamageDetails;
using IxdaLor.ERP.Application.IRepositories.UserLogs;
using IxdaLor.ERP.Application.IRepositories.ItemGroups;
using IxdaLor.ERP.Application.IRepositories.ItemGroupItems;
using IxdaLor.ERP.Application.IRepositories.ManufacturingProcesses;
using IxdaLor.ERP.Application.IRepositories.ManufacturingExpenses;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredPurchases;
using IxdaLor.ERP.Application.Constant.IRepositories.Departments;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredSales;
using IxdaLor.ERP.Application.IRepositories.Markets;
using IxdaLor.ERP.Application.IRepositories.Marketers;
using IxdaLor.ERP.Application.IRepositories.OrigenNumbers;
using IxdaLor.ERP.Application.IRepositories.PurchaseExpenses;
using IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchaseDetails;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchases;
using IxdaLor.ERP.Application.IRepositories.RecoveredSales;
using IxdaLor.ERP.Application.IRepositories.Sessions;
using IxdaLor.ERP.Application.IRepositories.Shortcomings;
using IxdaLor.ERP.Application.IRepositories.TransferVouchers;
using IxdaLor.ERP.Application.IRepositories.Vouchers;
using IxdaLor.ERP.Application.IRepositories.Place;
using IxdaLor.ERP.Application.IRepositories.SalesInvoices;
using IxdaLor.ERP.Application.Contracts.IRepositories.Products;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Contracts.IRepositories.SalesInvoices;
using IxdaLor.ERP.Application.Contracts.Services;
using System;

namespace IxdaLor.ERP.Application.IRepositories
{
    /// <summary>
    /// Inherits IDisposable, so the code that owns an instance is responsible for disposing it, for
    /// example with a using block.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Declared once here and not on each repository, so completion is a unit-of-work step. It
        /// returns no value, so a caller sees failure only through the awaited Task.
        /// </summary>
        Task CompleteAsync();
        /// <summary>
        /// Get-only, so callers can branch on it but cannot change it. The EventStore and
        /// OutboxMessages properties are declared without any condition, so they are present
        /// whatever this flag holds.
        /// </summary>
        bool IsEventSourcingEnabled { get; }
        /// <summary>
        /// The work is passed as a Func&lt;Task&gt; and not run beforehand, so the implementation
        /// decides when to invoke and await it. The delegate returns nothing, so any result must be
        /// captured in variables of the enclosing code.
        /// </summary>
        Task ExecuteInTransactionAsync(Func<Task> action);
        IUserRepository Users { get; }
        IPasswordResetTokenRepository PasswordResetTokens { get; }
        /// <summary>
        /// IRefreshTokenRepository does not extend IRepository, so this property offers only its
        /// five token-specific methods and has no FindAsync, RemoveAsync or GetAllAsync.
        /// </summary>
        IRefreshTokenRepository RefreshTokens { get; }
        IPermissionRepository Permissions { get; }
        IGroupRepository Groups { get; }
        IAccountsTreeRepository AccountsTrees { get; }
        IAccountRepository Accounts { get; }
        IAccountDetailRepository AccountDetails { get; }
        ITreasuryRepository Treasuries { get; }
        IInventoryRipository Inventory { get; }
        /// <summary>
        /// These three resolvers are declared alongside the repositories, so they are reached from
        /// the same unit-of-work instance.
        /// </summary>
        IInterBranchAccountResolver InterBranchResolver { get; }
        IInternalCounterpartyResolver InternalCounterpartyResolver { get; }
        IWalletResolver WalletResolver { get; }
        IInventoryDetailRepository InventoryDetails { get; }
        ISupplierRepository Suppliers { get; }
        IEventStoreRepository EventStore { get; }
        IOutboxMessageRepository OutboxMessages { get; }
        ICurrenciesRepository Currencies { get; }
        IBankRepository Banks { get; }
        IHelpVideoRepository HelpVideos { get; }
        IShipRepository Ships { get; }
        IPortRepository Ports { get; }
        /// <summary>
        /// ShipInvoices is typed over SalesInvoice and ShipVouchers over Voucher, so their
        /// inherited add, remove and find members act on those entity types and not on a
        /// ship-specific one.
        /// </summary>
        IShipInvoiceRepository ShipInvoices { get; }
        ICompanyProfileRepository CompanyProfiles { get; }
        IShipVoucherRepository ShipVouchers { get; }
        IFiscalYearRepository FiscalYears { get; }
        IPaymentMethodsRepository PaymentMethods { get; }
        IPlaceRepository Places { get; }
        IItemRepository Item { get; }
        IProductRepository Products { get; }
        ICategoryRepository Category { get; }
        IMeasureUnitRepository MeasureUnit { get; }
        IItemMeasureUnitRepository ItemMeasureUnit { get; }
        IPurchaseInvoiceRepository PurchaseInvoice { get; }
        IPurchaseInvoicedetailRepository PurchaseInvoicedetail { get; }
        ICustomerRepository Customers { get; }
        IMarketerRepository Marketers { get; }
        IMarketRepository Markets { get; }
        IExpenseRepository Expenses { get; }
        IPurchaseExpenseRepository PurchaseExpense { get; }
        IVoucherRepository Vouchers { get; }
        IAccountTransferRepository AccountTransfers { get; }
        ITransferVoucherRepository TransferVouchers { get; }
        ISalesInvoiceRepository SalesInvoices { get; }
        ISalesDetailRepository SalesDetails { get; }
        ICustomerCommissionRepository CustomerCommissions { get; }
        IRecoveredPurchaseRepository RecoveredPurchases { get; }
        IRecoveredPurchaseDetailRepository RecoveredPurchaseDetails { get; }
        ISalesDetailLocationRepository SalesDetailLocations { get; }
        IRecoveredSaleRepository RecoveredSales { get; }
        IRecoveredDetailRepository RecoveredDetails { get; }
        IManualRecoveredSaleRepository ManualRecoveredSales { get; }
        IManualRecoveredPurchaseRepository ManualRecoveredPurchases { get; }
        IItemMovementRepository ItemMovements { get; }
        IInventoryMovementRepository InventoryMovements { get; }
        IInventoryMovementDetailRepository InventoryMovementDetails { get; }
        IItemDamageRepository ItemDamages { get; }
        IItemDamageDetailRepository ItemDamageDetails { get; }
        IUserLogRepository UserLogs { get; }
        IItemGroupRepository ItemGroups { get; }
        IItemGroupItemReposirory ItemGroupItems { get; }
        ISessionRepository Sessions { get; }
        ISessionDetailRepository SessionDetails { get; }
        ICompanyInfoRepository CompanyInfo { get; }
        IFastMenuRepository FastMenu { get; }
        IFastMenuItemRepository FastMenuItem { get; }
        IProfitReportRepository ProfitReports { get; }
        IClaimsMenuRepository ClaimsMenus { get; }
        IClaimsMenuDetailRepository ClaimsMenuDetails { get; }
        IShortcomingRepository Shortcomings { get; }
        ILockerRepository Lockers { get; }
        IOrigenNumberRepository OrigenNumbers { get; }
        IDepartmentRepository Departments { get; }
        IInventoryDetailAccountingHistoryRepository InventoryDetailAccountingHistories { get; }
        /// <summary>
        /// AccountReports and ProfitReports both declare GetAccountBalanceAsync,
        /// GetAccountTreeBalanceAsync and GetProfitOfSalesInvoicesAsync. Each one takes the
        /// FilterModel of its own namespace, so the two cannot be swapped without changing the
        /// filter type.
        /// </summary>
        IAccountReportRepository AccountReports { get; }
        IManufacturingRepository Manufacturings { get; }
        IManufacturingExpenseRepository ManufacturingExpenses { get; }
    }
}
