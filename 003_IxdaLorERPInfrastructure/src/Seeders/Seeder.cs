using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Dtos.Send.Groups.V1;
using IxdaLor.ERP.Application.Events;
using MediatR;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.Outbox;
using IxdaLor.ERP.Core.Extensions.ItemMovements;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Seeders;

public partial class Seeder(
    ERPDbContext context,
    IConfiguration? configuration = null,
    IMediator? mediator = null)
{
    private readonly ERPDbContext _context = context;
    private readonly IConfiguration? _configuration = configuration;
    private readonly IMediator? _mediator = mediator;

    private const string ItemMovementTimesRecoveredKey = "ItemMovementTimesRecovered";
    private const string WellKnownDefaultPassword = "12345";
    private const string SystemTreeNamesHealedKey = "SystemTreeNamesHealed";
    private const string SalesInvoicePaymentsBackfillFlag = "SalesInvoicePaymentsBackfillCompleted";

    public static async Task SeedAsync(ERPDbContext context, IConfiguration? configuration = null,
        IMediator? mediator = null) =>
        await new Seeder(context, configuration, mediator).SeedDataAsync();

    /// <summary>
    /// Runs in this order: the event store is wiped or purged first, then reference data is seeded,
    /// then departments, dates and wallets are backfilled, events are rebuilt when requested, and
    /// stock balances are recomputed last.
    /// </summary>
    public async Task SeedDataAsync()
    {
        // Default false when the EventSourcing key is absent.
        var eventSourcingDefault = _configuration?.GetValue("EventSourcing:Enabled", defaultValue: false) ?? false;

        // The persisted setting overrides appsettings. Read before anything else so the whole
        // seed run honors the persisted switch.
        var eventSourcingEnabled = await ReadEventSourcingEnabledAsync(_context, eventSourcingDefault);
        // A rebuild is only honored when event sourcing is on. When it is off, the purge branch
        // runs instead, so the rebuild flag alone never wipes anything.
        var wipeAndRebuild = eventSourcingEnabled
            && (_configuration?.GetValue("BuildEvents:WipeEventStoreAndRebuild", false) ?? false);

        if (wipeAndRebuild)
        {
            await WipeEventStoreAsync(_context);
        }
        else if (!eventSourcingEnabled)
        {
            await PurgeEventStoreWhenDisabledAsync(_context);
        }

        await SeedPermissionsAsync(_context);
        await SeedGroupAsync(_context);
        await SeedAccountsTreesAsync(_context);
        await SeedSharedSystemAccountsAsync(_context);
        await SeedCurrenciesAsync(_context);
        await SeedBank(_context);
        await SeedDepartmentAsync(_context);
        await SeedUserAsync(_context);
        await SeedCustomer(_context);
        await SeedTreasury(_context);
        await SeedPaymentMethod(_context);
        await SeedStore(_context);
        await SeedLocker(_context);
        await SeedCategoriesAsync(_context);
        await SeedMeasureUnitAsync(_context);
        await SeedPlaceAsync(_context);
        await SeedInfosAsync(_context);
        await SeedSettingsAsync(_context);
        await SeedCurrentFiscalYearAsync(_context);
        await UpdateInventoryCostsAfterYearAsync(_context);
        await SeedBarcodesFromOldColumnAsync(_context);

        await SeedTransportationExpensesAsync(_context);
        await BackfillInvoiceDepartmentsAsync(_context);
        await BackfillAccountingDepartmentsAsync(_context);
        await BackfillMovementAndAuditDepartmentsAsync(_context);
        await BackfillCustomerSupplierTreasuryDepartmentsAsync(_context);
        await BackfillMarketerDepartmentsAsync(_context);
        await BackfillMarketDepartmentsAsync(_context);
        await BackfillDepartmentalAccountDepartmentsAsync(_context);
        await BackfillStoredEventDepartmentsAsync(_context);
        await BackfillSalesInvoicePaymentsAsync(_context);

        // Date backfills come before the wallet backfills, because the wallets and events built
        // later take their dates from these records.
        await BackfillAccountDetailOperationDateAsync(_context);
        await BackfillAccountCreatedAtAsync(_context);
        await BackfillItemMovementCreatedAtAsync(_context);
        // This runs after BackfillItemMovementCreatedAtAsync and before the document backfills.
        // Movement times fed into document times are then copied back onto movements, so
        // reordering these four calls changes which timestamps are kept.
        await BackfillItemMovementCreatedAtFromDocumentsAsync(_context);
        await BackfillDocumentCreatedAtAsync(_context);
        await BackfillDocumentHeaderCreatedAtAsync(_context);
        await DisableOrphanMainTreasuryAccountsAsync(_context);
        await BackfillWalletsAsync(_context);
        await BackfillVoucherWalletsAsync(_context);
        await BackfillAccountTransferWalletsAsync(_context);
        await BackfillPurchaseInvoiceWalletsAsync(_context);
        await BackfillSalesInvoiceWalletsAsync(_context);
        await BackfillRecoveredWalletsAsync(_context);
        await BackfillMiscDocumentWalletsAsync(_context);
        await BackfillInventoryDetailItemNamesAsync(_context);

        // Rebuild events immediately after the table wipe.
        if (wipeAndRebuild)
        {
            await BuildWalletEventsAsync(_context);
            await BuildWalletTransactionEventsAsync(_context);
            await BuildGroupEventsAsync(_context);
            await BuildTreasuryEventsAsync(_context);
            await BuildManufacturingEventsAsync(_context);
            await BuildVoucherEventsAsync(_context);
            await BuildTransferVoucherEventsAsync(_context);
            await BuildRecoveredSaleEventsAsync(_context);
            await BuildRecoveredPurchaseEventsAsync(_context);
            await BuildItemDamageEventsAsync(_context);
            await BuildSalesInvoiceEventsAsync(_context);
            await BuildShipEventsAsync(_context);
            await BuildPortEventsAsync(_context);

            // Reference aggregates are rebuilt through MediatR handlers, so without a mediator
            // only the locally built event types are regenerated.
            if (_mediator is not null)
                await RebuildReferenceAggregateEventsAsync();
        }

        // Balances are recomputed after any rebuild, so the ledger quantities use the backfilled
        // dates and creation times.
        await BackfillItemMovementBalancesAsync(_context);

        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Fills the running stock balance (QuantityBefore/QuantityAfter) of the movements that carry
    /// none. A movement's balance is the item's on-hand stock over all inventories, as the
    /// movement stamper writes it, so the chain is per item: movements are replayed in date order,
    /// then creation order, and a movement that already carries a balance restarts the chain at
    /// its stored after-quantity. An item's first movements start from zero.
    /// </summary>
    public async Task BackfillItemMovementBalancesAsync(ERPDbContext context)
    {
        // Nothing is loaded or saved when every movement already carries its balance.
        if (!await context.ItemMovements.IgnoreQueryFilters().AnyAsync(m => m.QuantityAfter == null))
            return;

        var movements = await context.ItemMovements
            .IgnoreQueryFilters()
            .Include(m => m.ItemMeasureUnit)
            .ToListAsync();

        ReplayBalances(movements, BuildAdjustmentDeltas(movements));
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// The balance walk of BackfillItemMovementBalancesAsync over loaded movements (their units
    /// loaded). Internal so the rules can be exercised without a database.
    /// </summary>
    internal static void ReplayBalances(
        IEnumerable<ItemMovement> movements,
        IReadOnlyDictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal> adjustmentDeltas)
    {
        foreach (var item in movements.GroupBy(m => m.ItemMeasureUnit.ItemId))
        {
            decimal running = 0m;
            foreach (var movement in item.OrderBy(m => m.Date).ThenBy(m => m.CreatedAt))
            {
                // An already stamped movement keeps its snapshot and carries the chain on.
                if (movement.QuantityAfter is not null)
                {
                    running = movement.QuantityAfter.Value;
                    continue;
                }

                // A movement whose delta cannot be worked out is skipped, leaving its ledger
                // quantities and the running balance untouched.
                if (!TryGetBackfillDelta(movement, adjustmentDeltas, out var delta))
                    continue;

                // Both sides are normalized, so the before value matches the column scale.
                var before = NormalizeQuantity(running);
                var after = NormalizeQuantity(before + delta);

                movement.SetBalances(before, after);
                running = after;
            }
        }
    }

    /// <summary>
    /// The balance columns are decimal(18, 9).
    /// </summary>
    private const int BalanceScale = 9;

    private static decimal NormalizeQuantity(decimal quantity) =>
        decimal.Round(quantity, BalanceScale, MidpointRounding.ToPositiveInfinity);

    /// <summary>
    /// Resolves how much a movement changes stock, in base units. The type's sign comes first, then
    /// any stored before and after pair, then the adjustment lookup. A false return means the
    /// movement is skipped.
    /// </summary>
    internal static bool TryGetBackfillDelta(
        ItemMovement movement,
        IReadOnlyDictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal> adjustmentDeltas,
        out decimal delta)
    {
        if (ItemMovementDirection.TryGetSign(movement.ItemMovementType, out var sign))
        {
            // The delta is converted to base units through the measure unit's factor. For example,
            // sign -1, quantity 3 and a unit holding 12 give -36.
            delta = sign * movement.Quantity * movement.ItemMeasureUnit.Quantity;
            return true;
        }

        // Stored before and after values are trusted as the delta when the type has no fixed sign.
        if (movement.QuantityBefore is not null && movement.QuantityAfter is not null)
        {
            delta = movement.QuantityAfter.Value - movement.QuantityBefore.Value;
            return true;
        }

        // The adjustment key is operation number, department and item, which is the same key
        // BuildAdjustmentDeltas builds.
        var adjustmentKey = (movement.OperationNumber, movement.DepartmentId, movement.ItemMeasureUnit.ItemId);
        return adjustmentDeltas.TryGetValue(adjustmentKey, out delta);
    }

    /// <summary>
    /// Builds a delta per adjustment key from the stored before and after quantities of the
    /// adjustment movements. Adjustments missing either value add no entry.
    /// </summary>
    internal static Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>
        BuildAdjustmentDeltas(IEnumerable<ItemMovement> movements)
    {
        var adjustmentDeltas = new Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>();

        // Adjustments are taken in date, then creation order. A later adjustment with the same key
        // overwrites an earlier one, so the last in this order wins.
        foreach (var adjustment in movements
            .Where(m => m.ItemMovementType == ItemMovementType.Adjustment)
            .OrderBy(a => a.Date)
            .ThenBy(a => a.CreatedAt))
        {
            if (adjustment.QuantityBefore is null || adjustment.QuantityAfter is null)
                continue;

            var key = (
                adjustment.OperationNumber,
                adjustment.DepartmentId,
                adjustment.ItemMeasureUnit.ItemId);

            // The delta is the distance from before to the midpoint of before and after, rounded
            // up at the balance scale. For example, before 10 and after 15 give a midpoint of 12.5
            // and a delta of 2.5.
            var median = decimal.Round(
                (adjustment.QuantityBefore.Value + adjustment.QuantityAfter.Value) / 2m,
                BalanceScale,
                MidpointRounding.ToPositiveInfinity);

            adjustmentDeltas[key] = median - adjustment.QuantityBefore.Value;
        }

        return adjustmentDeltas;
    }

    /// <summary>
    /// Accounts whose creation time was never set (the DateTime minimum) take their register date.
    /// </summary>
    public async Task BackfillAccountCreatedAtAsync(ERPDbContext context)
    {
        await context.Accounts
            .IgnoreQueryFilters()
            .Where(a => a.CreatedAt == DateTime.MinValue)
            .ExecuteUpdateAsync(s => s.SetProperty(a => a.CreatedAt, a => a.RegisterDate));
    }

    /// <summary>
    /// Movements with no creation time take their movement date.
    /// </summary>
    public async Task BackfillItemMovementCreatedAtAsync(ERPDbContext context)
    {
        await FillCreatedAtFromDateAsync<ItemMovement>(context);
    }

    /// <summary>
    /// Rows of T (which has a nullable CreatedAt and a Date) with no creation time take their date.
    /// </summary>
    private static Task<int> FillCreatedAtFromDateAsync<T>(ERPDbContext context) where T : class =>
        context.Set<T>()
            .IgnoreQueryFilters()
            .Where(e => EF.Property<DateTime?>(e, "CreatedAt") == null)
            .ExecuteUpdateAsync(s => s.SetProperty(e => EF.Property<DateTime?>(e, "CreatedAt"), e => (DateTime?)EF.Property<DateTime>(e, "Date")));

    /// <summary>
    /// Invoices and returns with no creation time take their document date.
    /// </summary>
    public async Task BackfillDocumentCreatedAtAsync(ERPDbContext context)
    {
        await FillCreatedAtFromDateAsync<SalesInvoice>(context);
        await FillCreatedAtFromDateAsync<PurchaseInvoice>(context);
        await FillCreatedAtFromDateAsync<RecoveredSale>(context);
        await FillCreatedAtFromDateAsync<RecoveredPurchase>(context);
        await FillCreatedAtFromDateAsync<ManualRecoveredSale>(context);
        await FillCreatedAtFromDateAsync<ManualRecoveredPurchase>(context);
    }

    /// <summary>
    /// Vouchers, transfers, damages and shortcoming lists with no creation time take their date.
    /// </summary>
    public async Task BackfillDocumentHeaderCreatedAtAsync(ERPDbContext context)
    {
        await FillCreatedAtFromDateAsync<Voucher>(context);
        await FillCreatedAtFromDateAsync<TransferVoucher>(context);
        await FillCreatedAtFromDateAsync<AccountTransfer>(context);
        await FillCreatedAtFromDateAsync<ItemDamage>(context);
        await FillCreatedAtFromDateAsync<Shortcoming>(context);
    }

    /// <summary>
    /// Sale and purchase movements take the creation time of their invoice (same number and
    /// department) whenever the two differ; invoices with no creation time are skipped.
    /// </summary>
    public async Task BackfillItemMovementCreatedAtFromDocumentsAsync(ERPDbContext context)
    {
        var movements = context.ItemMovements.IgnoreQueryFilters();
        var sales = context.SalesInvoices.IgnoreQueryFilters();
        var purchases = context.PurchaseInvoices.IgnoreQueryFilters();

        await movements
            .Where(m => m.ItemMovementType == ItemMovementType.SaleBill
                        && sales.Any(si => si.Number == m.OperationNumber && si.DepartmentId == m.DepartmentId
                                           && si.CreatedAt != null && si.CreatedAt != m.CreatedAt))
            .ExecuteUpdateAsync(s => s.SetProperty(m => m.CreatedAt,
                m => sales.Where(si => si.Number == m.OperationNumber && si.DepartmentId == m.DepartmentId).Select(si => si.CreatedAt).First()));

        await movements
            .Where(m => m.ItemMovementType == ItemMovementType.PurchaseBill
                        && purchases.Any(pi => pi.Number == m.OperationNumber && pi.DepartmentId == m.DepartmentId
                                               && pi.CreatedAt != null && pi.CreatedAt != m.CreatedAt))
            .ExecuteUpdateAsync(s => s.SetProperty(m => m.CreatedAt,
                m => purchases.Where(pi => pi.Number == m.OperationNumber && pi.DepartmentId == m.DepartmentId).Select(pi => pi.CreatedAt).First()));
    }

    /// <summary>
    /// Deactivates main-treasury accounts (number 1020100001) that no treasury uses and that have
    /// no entries.
    /// </summary>
    public async Task DisableOrphanMainTreasuryAccountsAsync(ERPDbContext context)
    {
        var treasuries = context.Treasuries.IgnoreQueryFilters();
        var details = context.AccountDetails.IgnoreQueryFilters();

        await context.Accounts
            .IgnoreQueryFilters()
            .Where(a => a.IsActive
                        && a.Type == AccountType.Treasury
                        && a.Number == AccountsNumbers.CashTreasury
                        && !treasuries.Any(t => t.AccountId == a.Id)
                        && !details.Any(d => d.AccountId == a.Id))
            .ExecuteUpdateAsync(s => s.SetProperty(a => a.IsActive, false));
    }

    /// <summary>
    /// Every account without a wallet gets its wallet in the base (Denar) currency. Nothing is done
    /// while the Denar currency is not seeded.
    /// </summary>
    public async Task BackfillWalletsAsync(ERPDbContext context)
    {
        var denar = await context.Currencies
            .OrderBy(c => c.IsDeleted)
            .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode);
        if (denar is null)
            return;

        var accounts = await context.Accounts
            .IgnoreQueryFilters()
            .Where(a => !context.Wallets.Any(w => w.AccountId == a.Id))
            .ToListAsync();
        if (accounts.Count == 0)
            return;

        foreach (var account in accounts)
            await context.Wallets.AddAsync(new Wallet(account, denar));

        await context.SaveChangesAsync();
    }

    public async Task BackfillAccountTransferWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<AccountTransfer>(context, ("DebitWalletId", "DebitAccountId"), ("CreditWalletId", "CreditAccountId"));
    }

    public async Task BackfillPurchaseInvoiceWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<PurchaseInvoice>(context, ("TargetWalletId", "TargetAccountId"), ("PaymentWalletId", "PaymentAccountId"));
    }

    public async Task BackfillSalesInvoiceWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<SalesInvoice>(context, ("TargetWalletId", "TargetAccountId"), ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<SalesInvoicePayment>(context, ("PaymentWalletId", "PaymentAccountId"));
    }

    /// <summary>
    /// Sales and purchase returns, manual ones included.
    /// </summary>
    public async Task BackfillRecoveredWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<RecoveredSale>(context, ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<RecoveredPurchase>(context, ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<ManualRecoveredSale>(context, ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<ManualRecoveredPurchase>(context, ("PaymentWalletId", "PaymentAccountId"));
    }

    /// <summary>
    /// The remaining wallet links: account entries, cash-session lines and manufacturing expenses.
    /// </summary>
    public async Task BackfillMiscDocumentWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<AccountDetail>(context, ("WalletId", "AccountId"));
        await BackfillDocumentWalletsAsync<SessionDetail>(context, ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<ManufacturingExpense>(context, ("PaymentWalletId", "PaymentAccountId"), ("TargetWalletId", "TargetAccountId"));
    }

    /// <summary>
    /// Sets each wallet id a row of T left empty to the wallet of the paired account in the row's
    /// currency (a CurrencyId column when T has one, else the Denar). Rows whose account has no
    /// such wallet keep null.
    /// </summary>
    private static async Task BackfillDocumentWalletsAsync<T>(ERPDbContext context, params (string Wallet, string Account)[] links) where T : class
    {
        var denarId = await GetDenarIdAsync(context);
        if (denarId is null)
            return;

        var entityType = context.Model.FindEntityType(typeof(T))!;
        var hasCurrency = entityType.FindProperty("CurrencyId") != null;
        Dictionary<(Guid AccountId, Guid CurrencyId), Guid>? wallets = null;

        foreach (var (walletProperty, accountProperty) in links)
        {
            var rows = await context.Set<T>()
                .IgnoreQueryFilters()
                .Where(e => EF.Property<Guid?>(e, walletProperty) == null)
                .ToListAsync();
            if (rows.Count == 0)
                continue;

            wallets ??= (await context.Wallets.IgnoreQueryFilters()
                    .Select(w => new { w.Id, w.AccountId, w.CurrencyId })
                    .ToListAsync())
                .GroupBy(w => (w.AccountId, w.CurrencyId))
                .ToDictionary(g => g.Key, g => g.First().Id);

            foreach (var row in rows)
            {
                var entry = context.Entry(row);
                var accountId = entry.Property(accountProperty).CurrentValue as Guid?;
                var currencyId = (hasCurrency ? entry.Property("CurrencyId").CurrentValue as Guid? : null) ?? denarId.Value;
                if (accountId is Guid account && wallets.TryGetValue((account, currencyId), out var walletId))
                    entry.Property(walletProperty).CurrentValue = (Guid?)walletId;
            }

            await context.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Vouchers and transfer vouchers left without wallets take their accounts' wallets in the
    /// voucher's currency (transfer vouchers in the Denar).
    /// </summary>
    public async Task BackfillVoucherWalletsAsync(ERPDbContext context)
    {
        await BackfillDocumentWalletsAsync<Voucher>(context, ("TargetWalletId", "TargetAccountId"), ("PaymentWalletId", "PaymentAccountId"));
        await BackfillDocumentWalletsAsync<TransferVoucher>(context, ("TargetWalletId", "TargetAccountId"), ("PaymentWalletId", "PaymentAccountId"));
    }


    /// <summary>
    /// Looks up the currency with the Denar code, preferring a row that is not deleted, since false
    /// sorts first. Returns null when there is none.
    /// </summary>
    private static async Task<Guid?> GetDenarIdAsync(ERPDbContext context)
    {
        return await context.Currencies
            .Where(c => c.Code == Titles.DenarCode)
            .OrderBy(c => c.IsDeleted)
            .Select(c => (Guid?)c.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Writes a created event with sequence 1 for each wallet with no Wallet events.
    /// </summary>
    public async Task BuildWalletEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Wallet");

        var wallets = await context.Wallets
            .IgnoreQueryFilters()
            .Include(w => w.Currency)
            .Where(w => !existingIds.Contains(w.Id))
            .ToListAsync();

        if (wallets.Count == 0) return;

        foreach (var wallet in wallets)
        {
            await context.EventStore.AddAsync(wallet.ToCreatedDto().ToBackfillStoredEvent(wallet.Id, 1));
            wallet.SetSequence(1);
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// For each wallet whose only event is its creation, writes a transaction event per account
    /// entry posted to it, in date then number order, continuing the wallet's sequence.
    /// </summary>
    public async Task BuildWalletTransactionEventsAsync(ERPDbContext context)
    {
        var walletIds = await context.EventStore
            .IgnoreQueryFilters()
            .Where(e => e.AggregateType == "Wallet")
            .GroupBy(e => e.AggregateId)
            .Where(g => g.Count() == 1)
            .Select(g => g.Key)
            .ToListAsync();
        if (walletIds.Count == 0) return;

        var wallets = await context.Wallets
            .IgnoreQueryFilters()
            .Where(w => walletIds.Contains(w.Id))
            .ToListAsync();

        foreach (var wallet in wallets)
        {
            var details = await context.AccountDetails
                .IgnoreQueryFilters()
                .Where(ad => ad.WalletId == wallet.Id)
                .OrderBy(ad => ad.Date).ThenBy(ad => ad.Number)
                .ToListAsync();
            if (details.Count == 0) continue;

            foreach (var detail in details)
            {
                var dto = detail.ToTransactionCreatedDto(wallet.Id, wallet.CurrencyId);
                await context.EventStore.AddAsync(dto.ToBackfillStoredEvent(wallet.Id, wallet.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }



    /// <summary>
    /// Reads the global EventSourcing.Enabled setting. A missing row or a value that does not parse
    /// as a bool falls back to the appsettings value.
    /// </summary>
    private async Task<bool> ReadEventSourcingEnabledAsync(ERPDbContext context, bool appsettingsDefault)
    {
        var value = await context.Settings
            .IgnoreQueryFilters()
            .Where(s => s.Scope == SettingScope.Global && s.ScopeId == null && s.Key == "EventSourcing.Enabled")
            .Select(s => s.Value)
            .FirstOrDefaultAsync();

        return bool.TryParse(value, out var enabled) ? enabled : appsettingsDefault;
    }

    /// <summary>
    /// Empties the outbox and the event store and resets wallet sequences, so the builders that
    /// follow start every stream at 1.
    /// </summary>
    public async Task WipeEventStoreAsync(ERPDbContext context)
    {
        await context.OutboxMessages.IgnoreQueryFilters().ExecuteDeleteAsync();
        // User-log lines keep their entry and lose the link to the event they recorded.
        await context.UserLogs.IgnoreQueryFilters().Where(l => l.StoredEventId != null)
            .ExecuteUpdateAsync(s => s.SetProperty(l => l.StoredEventId, (Guid?)null));
        await context.EventStore.IgnoreQueryFilters().ExecuteDeleteAsync();
        await context.Wallets.IgnoreQueryFilters()
            .Where(w => w.Sequence != 0)
            .ExecuteUpdateAsync(s => s.SetProperty(w => w.Sequence, 0L));
    }

    /// <summary>
    /// The wipe runs only when there is something to clear: stored events, outbox messages, or
    /// wallets with a non-zero sequence.
    /// </summary>
    public async Task PurgeEventStoreWhenDisabledAsync(ERPDbContext context)
    {
        var hasEvents = await context.EventStore
            .IgnoreQueryFilters()
            .AnyAsync();
        var hasOutbox = await context.Set<OutboxMessage>()
            .IgnoreQueryFilters()
            .AnyAsync();
        var hasSequencedWallets = await context.Wallets
            .IgnoreQueryFilters()
            .AnyAsync(w => w.Sequence != 0);

        if (hasEvents || hasOutbox || hasSequencedWallets)
            await WipeEventStoreAsync(context);
    }

    private async Task RebuildReferenceAggregateEventsAsync()
    {
        await _mediator!.Send(new Application.Handlers.Bank.Commands.BuildEvents.BuildBankEventsModel());
        await _mediator.Send(new Application.Handlers.Currency.Commands.BuildEvents.BuildCurrencyEventsModel());
        await _mediator.Send(new Application.Handlers.Accounts.Commands.BuildEvents.BuildAccountEventsModel());
        await _mediator.Send(new Application.Handlers.AccountsTree.Commands.BuildEvents.BuildAccountsTreeEventsModel());
        await _mediator.Send(new Application.Handlers.Supplier.Commands.BuildEvents.BuildSupplierEventsModel());
        await _mediator.Send(new Application.Handlers.User.Commands.BuildEvents.BuildUserEventsModel());
        await _mediator.Send(new Application.Handlers.Item.Commands.BuildEvents.BuildItemEventsModel());
        await _mediator.Send(new Application.Handlers.MeasureUnit.Commands.BuildEvents.BuildMeasureUnitEventsModel());
        await _mediator.Send(new Application.Handlers.Locker.Commands.BuildEvents.BuildLockerEventsModel());
        await _mediator.Send(new Application.Handlers.Place.Commands.BuildEvents.BuildPlaceEventsModel());
        await _mediator.Send(new Application.Handlers.Department.Commands.BuildEvents.BuildDepartmentEventsModel());
        await _mediator.Send(new Application.Handlers.Inventory.Commands.BuildEvents.BuildInventoryEventsModel());
        await _mediator.Send(new Application.Handlers.Market.Commands.BuildEvents.BuildMarketEventsModel());
        await _mediator.Send(new Application.Handlers.Marketer.Commands.BuildEvents.BuildMarketerEventsModel());
        await _mediator.Send(new Application.Handlers.PurchaseInvoice.Commands.BuildEvents.BuildPurchaseInvoiceEventsModel());
    }

    /// <summary>
    /// Returns the ids of aggregates that already have at least one stored event of the given type,
    /// so builders can skip them.
    /// </summary>
    private async Task<HashSet<Guid>> GetAggregatesWithEventsAsync(ERPDbContext context, string aggregateType)
    {
        var ids = await context.EventStore
            .IgnoreQueryFilters()
            .Where(e => e.AggregateType == aggregateType)
            .Select(e => e.AggregateId)
            .Distinct()
            .ToListAsync();
        return ids.ToHashSet();
    }

    /// <summary>
    /// Writes a created event with sequence 1 for each group with no events, and a deleted event at
    /// the next sequence when the group is soft-deleted.
    /// </summary>
    public async Task BuildGroupEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, nameof(Group));

        var groups = await context.Groups
            .IgnoreQueryFilters()
            .Include(g => g.Permissions)
            .ThenInclude(gp => gp.Permission)
            .Where(g => !existingIds.Contains(g.Id))
            .ToListAsync();

        if (groups.Count == 0) return;

        foreach (var group in groups)
        {
            var createdDto = group.ToCreatedDto();
            await context.EventStore.AddAsync(createdDto.ToBackfillStoredEvent(group.Id, 1));
            // The sequence is set to 1 before NextSequence is called, so that call gives the
            // deleted event's sequence after the created one.
            group.SetSequence(1);

            if (group.IsDeleted)
            {
                var deletedDto = group.ToDeletedDto();
                await context.EventStore.AddAsync(deletedDto.ToBackfillStoredEvent(group.Id, group.NextSequence()));
            }
        }

        await context.SaveChangesAsync();
    }
}
