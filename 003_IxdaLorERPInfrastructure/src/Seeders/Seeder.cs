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
    /// Recomputes running stock balances for every non-deleted movement with BalanceVersion 0,
    /// grouped by item, department and inventory. A null department or inventory is keyed as
    /// Guid.Empty, so null and empty ids share one scope.
    /// </summary>
    public async Task BackfillItemMovementBalancesAsync(ERPDbContext context)
    {
        var movements = await context.ItemMovements
            .IgnoreQueryFilters()
            .Where(m => !m.IsDeleted)
            .ToListAsync();

        // Nothing is created or saved when there are no movements.
        if (movements.Count == 0)
            return;

        var adjustmentDeltas = await LoadAdjustmentDeltasAsync(context);

        var measureUnitIds = movements
            .Select(m => m.ItemMeasureUnitId)
            .Distinct()
            .ToArray();

        var measureUnits = await context.ItemMeasureUnits
            .IgnoreQueryFilters()
            .Where(m => measureUnitIds.Contains(m.Id))
            .ToListAsync();

        var measureUnitsById = measureUnits.ToDictionary(m => m.Id);
        var balanceScopes = movements
            .Select(m => new
            {
                m.ItemMeasureUnit.ItemId,
                m.DepartmentId,
                m.InventoryId
            })
            .Distinct()
            .ToArray();

        // Balances are loaded only by item id, so rows for other departments or inventories of the
        // same items come back as well. The dictionary below keeps the first row per scope.
        var existingBalances = await context.ItemMovementBalances
            .IgnoreQueryFilters()
            .Where(b => balanceScopes.Select(s => s.ItemId).Contains(b.ItemId))
            .ToListAsync();

        var balancesByScope = existingBalances
            .GroupBy(b => (
                b.ItemId,
                DepartmentKey: b.DepartmentId ?? Guid.Empty,
                InventoryKey: b.InventoryId ?? Guid.Empty))
            .ToDictionary(g => g.Key, g => g.First());

        var scopes = await context.ItemMovementBalances
            .IgnoreQueryFilters()
            .Where(b => balanceScopes.Select(s => s.ItemId).Contains(b.ItemId))
            .Select(b => new
            {
                b.ItemId,
                b.DepartmentId,
                b.InventoryId
            })
            .Distinct()
            .ToDictionaryAsync(
                s => (
                    s.ItemId,
                    DepartmentKey: s.DepartmentId ?? Guid.Empty,
                    InventoryKey: s.InventoryId ?? Guid.Empty),
                s => true);

        foreach (var scope in balanceScopes)
        {
            var key = (scope.ItemId, scope.DepartmentId ?? Guid.Empty, scope.InventoryId ?? Guid.Empty);
            if (scopes.ContainsKey(key))
                continue;

            var balance = new ItemMovementBalance(scope.ItemId, scope.DepartmentId, scope.InventoryId);
            context.ItemMovementBalances.Add(balance);
            balancesByScope[key] = balance;
        }

        // Movements with BalanceVersion 0 are replayed in date order, then creation order, so each
        // one's before and after quantities chain from the one before it in the same item,
        // department and inventory scope.
        foreach (var movement in movements.Where(m => m.BalanceVersion == 0).OrderBy(m => m.Date).ThenBy(m => m.CreatedAt))
        {
            // A movement whose delta cannot be worked out is skipped, leaving its ledger
            // quantities and the balance untouched.
            if (!TryGetBackfillDelta(movement, adjustmentDeltas, out var delta))
                continue;

            var unit = measureUnitsById[movement.ItemMeasureUnitId];
            var key = (
                unit.ItemId,
                movement.DepartmentId ?? Guid.Empty,
                movement.InventoryId ?? Guid.Empty);

            // Movements whose scope was not in the first pass still get a balance row here, so the
            // loop never depends on the pre-created set being complete.
            if (!balancesByScope.TryGetValue(key, out var balance))
            {
                balance = new ItemMovementBalance(unit.ItemId, movement.DepartmentId, movement.InventoryId);
                context.ItemMovementBalances.Add(balance);
                balancesByScope[key] = balance;
            }

            // Both sides are normalized, so the before value written to the movement matches the
            // balance after rounding to the balance scale.
            var before = ItemMovementBalance.NormalizeQuantity(balance.Quantity);
            var after = ItemMovementBalance.NormalizeQuantity(before + delta);

            balance.SetQuantity(after);
            movement.SetLedgerQuantities(before, after);
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Resolves how much a movement changes stock, in base units. The type's sign comes first, then
    /// any stored before and after pair, then the adjustment lookup. A false return means the
    /// movement is skipped.
    /// </summary>
    private static bool TryGetBackfillDelta(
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
        // LoadAdjustmentDeltasAsync builds.
        var adjustmentKey = (movement.OperationNumber, movement.DepartmentId, movement.ItemMeasureUnit.ItemId);
        return adjustmentDeltas.TryGetValue(adjustmentKey, out delta);
    }

    /// <summary>
    /// Builds a delta per adjustment key from its stored before and after quantities. Adjustments
    /// missing either value add no entry.
    /// </summary>
    private static async Task<Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>>
        LoadAdjustmentDeltasAsync(ERPDbContext context)
    {
        var adjustments = await context.ItemMovements
            .IgnoreQueryFilters()
            .Where(m => !m.IsDeleted && m.ItemMovementType == ItemMovementType.Adjustment)
            .ToListAsync();

        var measureUnitIds = adjustments
            .Select(a => a.ItemMeasureUnitId)
            .Distinct()
            .ToArray();

        var units = await context.ItemMeasureUnits
            .IgnoreQueryFilters()
            .Where(m => measureUnitIds.Contains(m.Id))
            .ToListAsync();

        var unitsById = units.ToDictionary(m => m.Id);
        var documentIds = adjustments.Select(a => a.DocumentId).Distinct().ToArray();

        var documentInfos = await context.DocumentHeaders
            .IgnoreQueryFilters()
            .Where(d => documentIds.Contains(d.Id))
            .Select(d => new { d.Id, d.CreatedAt })
            .ToListAsync();

        var documentCreatedAtById = documentInfos.ToDictionary(d => d.Id, d => d.CreatedAt);
        var adjustmentDeltas = new Dictionary<(int OperationNumber, Guid? DepartmentId, Guid ItemId), decimal>();

        // Adjustments are ordered by their document's creation time, falling back to the movement
        // date when the document is not found. A later adjustment with the same key overwrites an
        // earlier one, so the last in this order wins.
        foreach (var adjustment in adjustments
            .OrderBy(a => documentCreatedAtById.GetValueOrDefault(a.DocumentId, a.Date))
            .ThenBy(a => a.Date)
            .ThenBy(a => a.CreatedAt))
        {
            if (adjustment.QuantityBefore is null || adjustment.QuantityAfter is null)
                continue;

            var unit = unitsById[adjustment.ItemMeasureUnitId];
            var key = (
                adjustment.OperationNumber,
                adjustment.DepartmentId,
                unit.ItemId);

            // The delta is the distance from before to the midpoint of before and after, rounded
            // up at the balance scale. For example, before 10 and after 15 give a midpoint of 12.5
            // and a delta of 2.5.
            var median = decimal.Round(
                (adjustment.QuantityBefore.Value + adjustment.QuantityAfter.Value) / 2m,
                ItemMovementBalance.Scale,
                MidpointRounding.ToPositiveInfinity);

            adjustmentDeltas[key] = median - adjustment.QuantityBefore.Value;
        }

        return adjustmentDeltas;
    }

    public async Task BackfillAccountCreatedAtAsync(ERPDbContext context)
    {
        // Fills creation times that still hold the DateTimeOffset minimum from the earliest linked
        // document header, trying each link in the COALESCE order. Rows that match no link are set
        // to NULL by the COALESCE.
        await context.Database.ExecuteSqlInterpolatedAsync($"""
            UPDATE [Core].[Accounts]
            SET [CreatedAt] = COALESCE(
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[Id] = [DocumentHeaderId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[SalesInvoiceId] = [SalesInvoiceId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[PurchaseInvoiceId] = [PurchaseInvoiceId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[VoucherId] = [VoucherId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[AccountTransferId] = [AccountTransferId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[RecoverySaleId] = [RecoverySaleId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[RecoveryPurchaseId] = [RecoveryPurchaseId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[InventoryId] = [InventoryId] AND dh.[DocumentType] = N'InventoryTransferReception'),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[Date] = [CreatedAt] AND dh.[CreatedAt] = [CreatedAt]),
                (SELECT MIN(mo.[CreatedAt]) FROM [Core].[ManufacturingOperations] mo WHERE mo.[Id] = [ManufacturingOperationId]),
                (SELECT MIN(id.[CreatedAt]) FROM [Core].[InventoryDetails] id WHERE id.[Id] = [InventoryDetailId]),
                (SELECT MIN(idam.[CreatedAt]) FROM [Core].[ItemDamageMovements] idam WHERE idam.[Id] = [ItemDamageId]),
                (SELECT MIN(dh.[CreatedAt]) FROM [Core].[DocumentHeaders] dh WHERE dh.[Id] = [CreatedAt]))
            WHERE [CreatedAt] = CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset);
            """);
    }

    public async Task BackfillItemMovementCreatedAtAsync(ERPDbContext context)
    {
        // Pulls a movement's creation time back to its document's time when the movement is later.
        // Documents still at the minimum value are skipped, so they never drag movements back to
        // it.
        await context.Database.ExecuteSqlRawAsync(
            """
            UPDATE m
            SET m.[CreatedAt] = dh.[CreatedAt]
            FROM [Core].[ItemMovements] m
            INNER JOIN [Core].[DocumentHeaders] dh ON dh.[Id] = m.[DocumentId]
            WHERE m.[CreatedAt] > dh.[CreatedAt]
                AND dh.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset);
            """);
    }

    public async Task BackfillDocumentCreatedAtAsync(ERPDbContext context)
    {
        // Sets a document header's creation time to the earliest non-minimum time among its
        // movements, reception lines, inventories and departmental accounts, falling back to the
        // document date when none exist. The WHERE repeats the same subquery to pick rows that are
        // unset, equal to Date, or later than their earliest child.
        await context.Database.ExecuteSqlInterpolatedAsync($"""
            UPDATE d
            SET d.[CreatedAt] = ISNULL(
                (
                    SELECT MIN(v.Dt)
                    FROM (
                        SELECT m.[CreatedAt] AS Dt
                        FROM [Core].[ItemMovements] m
                        WHERE m.[DocumentId] = d.[Id] AND m.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                        UNION ALL
                        SELECT mol.[CreatedAt]
                        FROM [Core].[ManufacturingOperationLines] mol
                        INNER JOIN [Core].[InventoryTransferReceptions] itr ON itr.[Id] = mol.[InventoryTransferReceptionId]
                        WHERE itr.[DocumentHeaderId] = d.[Id] AND mol.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                        UNION ALL
                        SELECT ii.[CreatedAt]
                        FROM [Core].[ItemInventories] ii
                        INNER JOIN [Core].[InventoryTransferReceptions] itr ON itr.[Id] = ii.[InventoryTransferReceptionId]
                        WHERE itr.[DocumentHeaderId] = d.[Id] AND ii.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                        UNION ALL
                        SELECT dpa.[CreatedAt]
                        FROM [Core].[DepartmentalAccounts] dpa
                        WHERE dpa.[DocumentHeaderId] = d.[Id] AND dpa.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                        UNION ALL
                        SELECT d.[Date] WHERE d.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                    ) v
                ),
                d.[Date]
            )
            FROM [Core].[DocumentHeaders] d
            WHERE d.[CreatedAt] = CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
               OR d.[CreatedAt] = d.[Date]
               OR d.[CreatedAt] > ISNULL(
                    (
                        SELECT MIN(v.Dt)
                        FROM (
                            SELECT m.[CreatedAt] AS Dt
                            FROM [Core].[ItemMovements] m
                            WHERE m.[DocumentId] = d.[Id] AND m.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                            UNION ALL
                            SELECT mol.[CreatedAt]
                            FROM [Core].[ManufacturingOperationLines] mol
                            INNER JOIN [Core].[InventoryTransferReceptions] itr ON itr.[Id] = mol.[InventoryTransferReceptionId]
                            WHERE itr.[DocumentHeaderId] = d.[Id] AND mol.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                            UNION ALL
                            SELECT ii.[CreatedAt]
                            FROM [Core].[ItemInventories] ii
                            INNER JOIN [Core].[InventoryTransferReceptions] itr ON itr.[Id] = ii.[InventoryTransferReceptionId]
                            WHERE itr.[DocumentHeaderId] = d.[Id] AND ii.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                            UNION ALL
                            SELECT dpa.[CreatedAt]
                            FROM [Core].[DepartmentalAccounts] dpa
                            WHERE dpa.[DocumentHeaderId] = d.[Id] AND dpa.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                            UNION ALL
                            SELECT d.[Date] WHERE d.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset)
                        ) v
                    ),
                    d.[CreatedAt]
                );
            """);
    }

    public async Task BackfillDocumentHeaderCreatedAtAsync(ERPDbContext context)
    {
        // Aligns a header's creation time with its source record, choosing the first link that is
        // set in CASE order. Only rows whose source time differs are updated.
        await context.Database.ExecuteSqlInterpolatedAsync($"""
            UPDATE d
            SET d.[CreatedAt] = CASE
                WHEN d.[SalesInvoiceId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[SalesInvoices] WHERE [Id] = d.[SalesInvoiceId])
                WHEN d.[PurchaseInvoiceId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[PurchaseInvoices] WHERE [Id] = d.[PurchaseInvoiceId])
                WHEN d.[VoucherId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[Vouchers] WHERE [Id] = d.[VoucherId])
                WHEN d.[AccountTransferId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[AccountTransfers] WHERE [Id] = d.[AccountTransferId])
                WHEN d.[RecoverySaleId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[RecoverySales] WHERE [Id] = d.[RecoverySaleId])
                WHEN d.[RecoveryPurchaseId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[RecoveryPurchases] WHERE [Id] = d.[RecoveryPurchaseId])
                WHEN d.[PortExpenseId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[PortExpenses] WHERE [Id] = d.[PortExpenseId])
                WHEN d.[AdvanceVoucherPortionId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[AdvanceVoucherPortions] WHERE [Id] = d.[AdvanceVoucherPortionId])
                WHEN d.[DocumentType] = N'InventoryTransferReception' AND d.[InventoryId] IS NOT NULL THEN (SELECT [CreatedAt] FROM [Core].[Inventories] WHERE [Id] = d.[InventoryId])
                ELSE d.[CreatedAt]
            END
            FROM [Core].[DocumentHeaders] d
            WHERE (d.[SalesInvoiceId] IS NOT NULL OR d.[PurchaseInvoiceId] IS NOT NULL OR d.[VoucherId] IS NOT NULL OR d.[AccountTransferId] IS NOT NULL OR d.[RecoverySaleId] IS NOT NULL OR d.[RecoveryPurchaseId] IS NOT NULL OR d.[PortExpenseId] IS NOT NULL OR d.[AdvanceVoucherPortionId] IS NOT NULL OR (d.[DocumentType] = N'InventoryTransferReception' AND d.[InventoryId] IS NOT NULL))
              AND (SELECT src.[CreatedAt] FROM (
                    SELECT [CreatedAt] FROM [Core].[SalesInvoices] WHERE [Id] = d.[SalesInvoiceId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[PurchaseInvoices] WHERE [Id] = d.[PurchaseInvoiceId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[Vouchers] WHERE [Id] = d.[VoucherId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[AccountTransfers] WHERE [Id] = d.[AccountTransferId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[RecoverySales] WHERE [Id] = d.[RecoverySaleId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[RecoveryPurchases] WHERE [Id] = d.[RecoveryPurchaseId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[PortExpenses] WHERE [Id] = d.[PortExpenseId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[AdvanceVoucherPortions] WHERE [Id] = d.[AdvanceVoucherPortionId]
                    UNION ALL SELECT [CreatedAt] FROM [Core].[Inventories] WHERE [Id] = d.[InventoryId] AND d.[DocumentType] = N'InventoryTransferReception'
                ) src) != d.[CreatedAt];
            """);
    }

    public async Task BackfillItemMovementCreatedAtFromDocumentsAsync(ERPDbContext context)
    {
        // Unlike the earlier movement pass, this copies the document time onto the movement
        // whenever the two differ, not only when the movement is later.
        await context.Database.ExecuteSqlRawAsync(
            """
            UPDATE m
            SET m.[CreatedAt] = dh.[CreatedAt]
            FROM [Core].[ItemMovements] m
            INNER JOIN [Core].[DocumentHeaders] dh ON dh.[Id] = m.[DocumentId]
            WHERE (m.[CreatedAt] <> dh.[CreatedAt])
                AND dh.[CreatedAt] <> CAST('0001-01-01T00:00:00.0000000+00:00' AS datetimeoffset);
            """);
    }

    public async Task DisableOrphanMainTreasuryAccountsAsync(ERPDbContext context)
    {
        // Moves main-treasury accounts from State 2 to State 1 when nothing refers to them: no
        // warehouse, customer, supplier, departmental account, movement, document, transfer,
        // cheque or third-person link.
        await context.Database.ExecuteSqlInterpolatedAsync($"""
            UPDATE a
            SET a.[State] = 1
            FROM [Core].[Accounts] a
            WHERE a.[State] = 2
                AND a.[IsDeleted] = 0
                AND a.[TreasuryId] IN (SELECT [Id] FROM [Core].[Treasuries] WHERE [Type] = 0)
                AND NOT EXISTS (SELECT 1 FROM [Core].[Accounts] wh WHERE wh.[WarehouseId] = a.[TreasuryId])
                AND NOT EXISTS (SELECT 1 FROM [Core].[Customers] c WHERE c.[AccountingTreeNodeId] = a.[AccountingTreeNodeId])
                AND NOT EXISTS (SELECT 1 FROM [Core].[Suppliers] sup WHERE sup.[AccountingTreeNodeId] = a.[AccountingTreeNodeId])
                AND NOT EXISTS (SELECT 1 FROM [Core].[DepartmentalAccounts] dep WHERE dep.[AccountId] = a.[Id])
                AND NOT EXISTS (SELECT 1 FROM [Core].[ItemMovements] im WHERE im.[AccountId] = a.[Id])
                AND NOT EXISTS (SELECT 1 FROM [Core].[DocumentHeaders] dh WHERE dh.[AccountId] = a.[Id])
                AND NOT EXISTS (SELECT 1 FROM [Core].[AccountTransfers] at WHERE at.[SourceAccountId] = a.[Id] OR at.[DestinationAccountId] = a.[Id])
                AND NOT EXISTS (SELECT 1 FROM [Core].[ChequeTransactions] ct WHERE ct.[SourceTreasuryId] = a.[Id] OR ct.[DestinationTreasuryId] = a.[Id])
                AND NOT EXISTS (SELECT 1 FROM [Core].[RecoveryThirdPersons] rtp WHERE rtp.[AccountId] = a.[Id]);
            """);
    }

    /// <summary>
    /// Creates one wallet per transfer and settlement account for settlements that have no wallet,
    /// and reuses an existing wallet that has the same transfer and account. Then it gives
    /// transfers that have no operation date the earliest date of their document headers.
    /// </summary>
    public async Task BackfillWalletsAsync(ERPDbContext context)
    {
        var oldIssueSettlements = await context.AccountTransferIssueSettlements
            .Where(s => !s.IsDeleted && s.WalletId == null)
            .Include(s => s.AccountTransfer)
            .ToListAsync();

        // Date and department are part of the Distinct key, so one transfer and account pair with
        // several dates goes round the loop more than once. The existing-wallet lookup then reuses
        // the wallet whenever it can be seen by the query.
        var pairGroups = oldIssueSettlements
            .Select(s => new
            {
                s.AccountTransferId,
                AccountId = s.SettlementAccountId,
                s.Account.CurrencyId,
                s.Date,
                s.DepartmentId
            })
            .Distinct()
            .ToList();

        foreach (var pair in pairGroups)
        {
            var existingWallet = await context.Wallets
                .FirstOrDefaultAsync(w => w.AccountTransferId == pair.AccountTransferId
                    && w.AccountId == pair.AccountId);

            Guid walletId;
            if (existingWallet is not null)
            {
                walletId = existingWallet.Id;
            }
            else
            {
                var wallet = new Wallet
                {
                    Recordable = Recordable.Create(pair.Date, pair.DepartmentId),
                    AccountTransferId = pair.AccountTransferId,
                    WalletType = WalletType.Issue,
                    WalletStatus = WalletStatus.Arrived,
                    DepartmentPermissionLevel = DepartmentPermissionLevel.None,
                    DepartmentListId = null,
                    TreasuryId = null,
                    DepartmentId = pair.DepartmentId,
                    CurrencyId = pair.CurrencyId,
                    AccountId = pair.AccountId,
                    Amount = null,
                    Code = null,
                    CodingPart = null,
                    RequestNumber = null,
                    LinkCode = null,
                    DocumentNumber = null,
                    Archive = false,
                    Confirmed = false
                };

                // The new wallet is only tracked and not yet saved. The Id read here is the one
                // written to the transactions by ExecuteUpdateAsync straight away.
                await context.Wallets.AddAsync(wallet);
                walletId = wallet.Id;
            }

            // ExecuteUpdateAsync writes directly to the database, outside the change tracker and
            // before SaveChangesAsync runs.
            await context.AccountTransactions
                .Where(s => s.AccountTransferId == pair.AccountTransferId
                    && s.SettlementAccountId == pair.AccountId
                    && !s.IsDeleted
                    && s.WalletId == null)
                .ExecuteUpdateAsync(s => s.SetProperty(p => p.WalletId, walletId));
        }

        var oldReceiveSettlements = await context.AccountTransferReceiveSettlements
            .Where(s => !s.IsDeleted && s.WalletId == null)
            .Include(s => s.AccountTransfer)
            .ToListAsync();

        var receivePairGroups = oldReceiveSettlements
            .Select(s => new
            {
                s.AccountTransferId,
                AccountId = s.SettlementAccountId,
                s.Account.CurrencyId,
                s.Date,
                s.DepartmentId
            })
            .Distinct()
            .ToList();

        foreach (var pair in receivePairGroups)
        {
            var existingWallet = await context.Wallets
                .FirstOrDefaultAsync(w => w.AccountTransferId == pair.AccountTransferId
                    && w.AccountId == pair.AccountId);

            Guid walletId;
            if (existingWallet is not null)
            {
                walletId = existingWallet.Id;
            }
            else
            {
                var wallet = new Wallet
                {
                    Recordable = Recordable.Create(pair.Date, pair.DepartmentId),
                    AccountTransferId = pair.AccountTransferId,
                    WalletType = WalletType.Receive,
                    WalletStatus = WalletStatus.Arrived,
                    DepartmentPermissionLevel = DepartmentPermissionLevel.None,
                    DepartmentListId = null,
                    TreasuryId = null,
                    DepartmentId = pair.DepartmentId,
                    CurrencyId = pair.CurrencyId,
                    AccountId = pair.AccountId,
                    Amount = null,
                    Code = null,
                    CodingPart = null,
                    RequestNumber = null,
                    LinkCode = null,
                    DocumentNumber = null,
                    Archive = false,
                    Confirmed = false
                };

                await context.Wallets.AddAsync(wallet);
                walletId = wallet.Id;
            }

            await context.AccountTransactions
                .Where(s => s.AccountTransferId == pair.AccountTransferId
                    && s.SettlementAccountId == pair.AccountId
                    && !s.IsDeleted
                    && s.WalletId == null)
                .ExecuteUpdateAsync(s => s.SetProperty(p => p.WalletId, walletId));
        }

        var withoutDate = await context.AccountTransfers
            .Where(t => t.OperationDate == DateOnly.MinValue)
            .Include(t => t.SourceAccount)
            .Include(t => t.DestinationAccount)
            .ToListAsync();
        
        var transferIds = withoutDate.Select(t => t.Id).ToList();
        var dochs = await context.DocumentHeaders.IgnoreQueryFilters()
            .Where(d => !d.IsDeleted && d.AccountTransferId != null && transferIds.Contains(d.AccountTransferId!.Value))
            .Select(d => new { d.AccountTransferId, d.Date })
            .ToListAsync();
        
        var dochMap = dochs.GroupBy(d => d.AccountTransferId!.Value)
            .ToDictionary(g => g.Key, g => g.Min(d => d.Date));

        foreach (var transfer in withoutDate)
        {
            // Transfers with no linked document header keep their minimum operation date.
            if (!dochMap.TryGetValue(transfer.Id, out var date)) continue;
            transfer.OperationDate = date;
            transfer.Date = date.ToDateTime(TimeOnly.MinValue);

            if (transfer.SourceAccount is not null)
                transfer.SourceAccount.OperationDate = date;
            if (transfer.DestinationAccount is not null)
                transfer.DestinationAccount.OperationDate = date;

            // Only wallets still on the minimum document date are changed, so dates that are
            // already set are kept.
            await context.Wallets
                .Where(w => w.AccountTransferId == transfer.Id && w.DocumentDate == DateOnly.MinValue)
                .ExecuteUpdateAsync(w => w.SetProperty(x => x.DocumentDate, date));
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Works like BackfillWalletsAsync, but for voucher issue and receive settlements. Vouchers
    /// without an operation date take the earliest date of their document headers.
    /// </summary>
    public async Task BackfillVoucherWalletsAsync(ERPDbContext context)
    {
        var backfilled = await context.VoucherIssueSettlements
            .Where(s => !s.IsDeleted && s.WalletId == null)
            .Include(s => s.Account)
            .Include(s => s.Voucher)
            .ToListAsync();

        var pairGroups = backfilled
            .Select(s => new
            {
                VoucherId = s.VoucherId,
                AccountId = s.SettlementAccountId,
                s.Account.CurrencyId,
                s.Date,
                s.DepartmentId
            })
            .Distinct()
            .ToList();

        foreach (var pair in pairGroups)
        {
            var existingWallet = await context.Wallets
                .FirstOrDefaultAsync(w => w.VoucherId == pair.VoucherId
                    && w.AccountId == pair.AccountId);

            Guid walletId;
            if (existingWallet is not null)
            {
                walletId = existingWallet.Id;
            }
            else
            {
                var wallet = new Wallet
                {
                    Recordable = Recordable.Create(pair.Date, pair.DepartmentId),
                    VoucherId = pair.VoucherId,
                    WalletType = WalletType.Issue,
                    WalletStatus = WalletStatus.Arrived,
                    DepartmentPermissionLevel = DepartmentPermissionLevel.None,
                    DepartmentListId = null,
                    TreasuryId = null,
                    DepartmentId = pair.DepartmentId,
                    CurrencyId = pair.CurrencyId,
                    AccountId = pair.AccountId,
                    Amount = null,
                    Code = null,
                    CodingPart = null,
                    RequestNumber = null,
                    LinkCode = null,
                    DocumentNumber = null,
                    Archive = false,
                    Confirmed = false
                };

                await context.Wallets.AddAsync(wallet);
                walletId = wallet.Id;
            }

            await context.AccountTransactions
                .Where(s => s.VoucherId == pair.VoucherId
                    && s.SettlementAccountId == pair.AccountId
                    && !s.IsDeleted
                    && s.WalletId == null)
                .ExecuteUpdateAsync(s => s.SetProperty(p => p.WalletId, walletId));
        }

        var receiveSettlements = await context.VoucherReceiveSettlements
            .Where(s => !s.IsDeleted && s.WalletId == null)
            .Include(s => s.Account)
            .Include(s => s.Voucher)
            .ToListAsync();

        var receivePairGroups = receiveSettlements
            .Select(s => new
            {
                VoucherId = s.VoucherId,
                AccountId = s.SettlementAccountId,
                s.Account.CurrencyId,
                s.Date,
                s.DepartmentId
            })
            .Distinct()
            .ToList();

        foreach (var pair in receivePairGroups)
        {
            var existingWallet = await context.Wallets
                .FirstOrDefaultAsync(w => w.VoucherId == pair.VoucherId
                    && w.AccountId == pair.AccountId);

            Guid walletId;
            if (existingWallet is not null)
            {
                walletId = existingWallet.Id;
            }
            else
            {
                var wallet = new Wallet
                {
                    Recordable = Recordable.Create(pair.Date, pair.DepartmentId),
                    VoucherId = pair.VoucherId,
                    WalletType = WalletType.Receive,
                    WalletStatus = WalletStatus.Arrived,
                    DepartmentPermissionLevel = DepartmentPermissionLevel.None,
                    DepartmentListId = null,
                    TreasuryId = null,
                    DepartmentId = pair.DepartmentId,
                    CurrencyId = pair.CurrencyId,
                    AccountId = pair.AccountId,
                    Amount = null,
                    Code = null,
                    CodingPart = null,
                    RequestNumber = null,
                    LinkCode = null,
                    DocumentNumber = null,
                    Archive = false,
                    Confirmed = false
                };

                await context.Wallets.AddAsync(wallet);
                walletId = wallet.Id;
            }

            await context.AccountTransactions
                .Where(s => s.VoucherId == pair.VoucherId
                    && s.SettlementAccountId == pair.AccountId
                    && !s.IsDeleted
                    && s.WalletId == null)
                .ExecuteUpdateAsync(s => s.SetProperty(p => p.WalletId, walletId));
        }

        var withoutDate = await context.Vouchers
            .Where(v => v.OperationDate == DateOnly.MinValue)
            .ToListAsync();

        var voucherIds = withoutDate.Select(v => v.Id).ToList();
        var dochs = await context.DocumentHeaders.IgnoreQueryFilters()
            .Where(d => !d.IsDeleted && d.VoucherId != null && voucherIds.Contains(d.VoucherId!.Value))
            .Select(d => new { d.VoucherId, d.Date })
            .ToListAsync();

        var dochMap = dochs.GroupBy(d => d.VoucherId!.Value)
            .ToDictionary(g => g.Key, g => g.Min(d => d.Date));

        foreach (var voucher in withoutDate)
        {
            if (!dochMap.TryGetValue(voucher.Id, out var date)) continue;
            voucher.OperationDate = date;

            await context.Wallets
                .Where(w => w.VoucherId == voucher.Id && w.DocumentDate == DateOnly.MinValue)
                .ExecuteUpdateAsync(w => w.SetProperty(x => x.DocumentDate, date));
        }

        await context.SaveChangesAsync();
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
    /// Writes a created event and a link-code event for each wallet with no Wallet events, plus a
    /// deleted event for soft-deleted wallets. Sequences continue from the highest one already
    /// stored.
    /// </summary>
    public async Task BuildWalletEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, "Wallet");

        var wallets = await context.Wallets
            .IgnoreQueryFilters()
            .Where(w => !existingIds.Contains(w.Id))
            .ToListAsync();

        if (wallets.Count == 0) return;

        var latestSeqByWallet = await context.EventStore
            .IgnoreQueryFilters()
            .Where(e => e.AggregateType == "Wallet" && wallets.Select(w => w.Id).Contains(e.AggregateId))
            .GroupBy(e => e.AggregateId)
            .Select(g => new { AggregateId = g.Key, LatestSequence = g.Max(e => e.Sequence) })
            .ToDictionaryAsync(x => x.AggregateId, x => x.LatestSequence);

        foreach (var wallet in wallets)
        {
            // The query above already leaves these out, so this check only guards against the set
            // changing.
            if (existingIds.Contains(wallet.Id)) continue;

            // Sequences start after the latest stored one, or after 0 when there is none, so the
            // first event is 1.
            var latestSeq = latestSeqByWallet.TryGetValue(wallet.Id, out var seq) ? seq : 0L;
            wallet.SetSequence(latestSeq);

            var createdDto = WalletDtoExtensions.ToCreatedDto(wallet);
            await context.EventStore.AddAsync(new IxdaLor.ERP.Core.Entities.Events.StoredEvent
            {
                Id = Guid.NewGuid(),
                AggregateId = wallet.Id,
                AggregateType = "Wallet",
                EventType = nameof(WalletCreatedDto),
                Payload = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(createdDto,
                    createdDto.GetType(), EventPayloadExtensions.SerializerOptions),
                OccurredAt = wallet.CreatedAt,
                Sequence = ++latestSeq,
                IdempotencyKey = Guid.NewGuid().ToString()
            });

            await context.EventStore.AddAsync(new IxdaLor.ERP.Core.Entities.Events.StoredEvent
            {
                Id = Guid.NewGuid(),
                AggregateId = wallet.Id,
                AggregateType = "Wallet",
                EventType = nameof(WalletLinkCodeUpdatedDto),
                Payload = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(
                    WalletDtoExtensions.ToLinkCodeUpdatedDto(wallet),
                    typeof(WalletLinkCodeUpdatedDto),
                    EventPayloadExtensions.SerializerOptions),
                OccurredAt = DateTimeOffset.UtcNow,
                Sequence = ++latestSeq,
                IdempotencyKey = Guid.NewGuid().ToString()
            });

            if (wallet.IsDeleted)
            {
                await context.EventStore.AddAsync(new IxdaLor.ERP.Core.Entities.Events.StoredEvent
                {
                    Id = Guid.NewGuid(),
                    AggregateId = wallet.Id,
                    AggregateType = "Wallet",
                    EventType = nameof(WalletDeletedDto),
                    Payload = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(
                        WalletDtoExtensions.ToDeletedDto(wallet),
                        typeof(WalletDeletedDto),
                        EventPayloadExtensions.SerializerOptions),
                    OccurredAt = DateTimeOffset.UtcNow,
                    Sequence = ++latestSeq,
                    IdempotencyKey = Guid.NewGuid().ToString()
                });
            }

            // Changes are saved once per wallet, so a failure partway through leaves earlier
            // wallets with events, and the existingIds filter skips them on the next run.
            await context.SaveChangesAsync();
            Console.WriteLine($"  [Wallet Event] {wallet.Id} built with {wallet.NextSequence()} events");
        }
    }

    /// <summary>
    /// Builds one created event with sequence 1 for each transaction that has no events and is not
    /// archived.
    /// </summary>
    public async Task BuildWalletTransactionEventsAsync(ERPDbContext context)
    {
        var existingIds = await GetAggregatesWithEventsAsync(context, nameof(WalletTransaction));

        var transactions = await context.WalletTransactions
            .Where(w => !existingIds.Contains(w.Id) && w.IsArchived == false)
            .Include(w => w.Wallet)
            .ToListAsync();

        if (transactions.Count == 0) return;

        foreach (var transaction in transactions)
        {
            var createdDto = WalletTransactionCreatedDtoExtensions.ToCreatedDto(transaction);
            await context.EventStore.AddAsync(new IxdaLor.ERP.Core.Entities.Events.StoredEvent
            {
                Id = Guid.NewGuid(),
                AggregateId = transaction.Id,
                AggregateType = nameof(WalletTransaction),
                EventType = createdDto.GetType().Name,
                Payload = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(createdDto,
                    createdDto.GetType(), EventPayloadExtensions.SerializerOptions),
                OccurredAt = transaction.CreatedAt,
                Sequence = 1,
                IdempotencyKey = Guid.NewGuid().ToString()
            });
        }

        await context.SaveChangesAsync();
        Console.WriteLine($"  [WalletTransaction Event] {transactions.Count} transactions built");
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
