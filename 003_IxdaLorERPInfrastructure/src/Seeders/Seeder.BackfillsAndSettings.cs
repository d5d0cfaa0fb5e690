/*
 * Fills in missing data and default rows at startup with raw SQL and bulk EF updates. Most
 * backfills first run a cheap count or existence check and return when nothing matches; the
 * sales-payment backfill and the yearly cost update check a Settings flag instead. The department
 * backfills resolve the main department once, then pass it to AssignMainDepartmentAsync for each
 * entity type, which may renumber clashing rows through RenumberConflictingNullDepartmentRowsAsync
 * before moving them. BackfillDepartmentalAccountDepartmentsAsync only reads owners that already
 * have a department, so it updates more accounts when run after the customer, supplier and
 * treasury backfill.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.Vouchers;

namespace IxdaLor.ERP.Infrastructure.Seeders;

public partial class Seeder
{
    /// <summary>
    /// Before NULL-department rows move to mainId, renumbers those whose Number would clash, either
    /// with a row already in mainId or with another NULL row of the same Number. Both cases are
    /// judged within the same values of partitionCols. Renumbered rows get numbers above their
    /// partition's current maximum, so they cannot collide with any existing row.
    /// </summary>
    private static async Task RenumberConflictingNullDepartmentRowsAsync(ERPDbContext context, string table, string[] partitionCols, Guid mainId)
    {
        // Bracketed column list for the maxes CTE, used both in its SELECT and its GROUP BY.
        var partColsBracketed = partitionCols.Length == 0
            ? string.Empty
            : string.Join(", ", partitionCols.Select(c => $"[{c}]"));
        // Builds extra join conditions matching two aliases on every partition column. With no
        // partitions it is empty, so rows are compared on Number alone.
        string csfFn(string leftAlias, string rightAlias) => partitionCols.Length == 0
            ? string.Empty
            : " AND " + string.Join(" AND ", partitionCols.Select(c => $"{leftAlias}.[{c}] = {rightAlias}.[{c}]"));
        // Alias-qualified partition columns for the SELECT lists of null_ranked and to_renumber.
        string cse(string alias) => partitionCols.Length == 0
            ? string.Empty
            : string.Join(", ", partitionCols.Select(c => $"{alias}.[{c}]"));

        // The doubled braces yield a literal {0}, which SqlQueryRaw binds to mainId as a
        // parameter. Example: a mainId row with Number 5 and Type 2 makes a NULL row with Number 5
        // and Type 2 match. TOP 1 keeps the probe to one row.
        var checkSql = $@"SELECT TOP 1 1 AS [Value] FROM [{table}] src
               WHERE src.[DepartmentId] IS NULL
                 AND EXISTS (
                     SELECT 1 FROM [{table}] t
                     WHERE (t.[DepartmentId] = {{0}}
                            OR (t.[DepartmentId] IS NULL AND t.[Id] <> src.[Id]))
                       AND t.[Number] = src.[Number]
                       {csfFn("t", "src")})";
        // EF maps a scalar query through a column named Value, hence the alias in checkSql. An
        // empty list means no conflict exists.
        var shouldRun = await context.Database.SqlQueryRaw<int>(checkSql, mainId).ToListAsync();
        
        if (shouldRun.Count == 0)
        {
            return;
        }

        // Partition clause for ranking NULL rows; null_ranked later appends Number to it.
        var partitionBySql = partitionCols.Length == 0
            ? string.Empty
            : "PARTITION BY " + string.Join(", ", partitionCols.Select(col => $"n.[{col}]"));
        // Partition clause for numbering the rows to renumber, so each partition counts up from
        // its own maximum.
        var renumberPartitionBy = partitionCols.Length == 0
            ? string.Empty
            : "PARTITION BY " + string.Join(", ", partitionCols.Select(col => $"r.[{col}]"));

        // null_ranked ranks NULL rows sharing partition and Number by Id and flags clashes with
        // mainId (HasMainId) and with other NULL rows (HasNullPeer). to_renumber keeps every row
        // that clashes with mainId, plus each NULL duplicate except the lowest Id. maxes takes the
        // largest Number per partition across all departments, using a dummy column and a CROSS
        // JOIN when there are no partitions. Example: partition maximum 40 and rows A<B to
        // renumber gives A=41 and B=42.
        var sql = $@"
;WITH null_ranked AS (
    SELECT n.[Id], n.[Number]{(partitionCols.Length == 0 ? string.Empty : ", " + cse("n"))},
           ROW_NUMBER() OVER ({partitionBySql}{(partitionCols.Length == 0 ? "PARTITION BY n.[Number]" : ", n.[Number]")} ORDER BY n.[Id]) AS rn,
           CASE WHEN EXISTS (
               SELECT 1 FROM [{table}] m
               WHERE m.[DepartmentId] = {{0}}
                 AND m.[Number] = n.[Number]
                 {csfFn("m", "n")}
           ) THEN 1 ELSE 0 END AS HasMainId,
           CASE WHEN (
               SELECT COUNT(*) FROM [{table}] x
               WHERE x.[DepartmentId] IS NULL
                 AND x.[Number] = n.[Number]
                 {csfFn("x", "n")}
           ) > 1 THEN 1 ELSE 0 END AS HasNullPeer
    FROM [{table}] n
    WHERE n.[DepartmentId] IS NULL
),
to_renumber AS (
    SELECT nr.[Id], nr.[Number]{(partitionCols.Length == 0 ? string.Empty : ", " + cse("nr"))}
    FROM null_ranked nr
    WHERE nr.HasMainId = 1
       OR (nr.HasNullPeer = 1 AND nr.rn > 1)
),
maxes AS (
    SELECT {(partitionCols.Length == 0 ? "1 AS dummy, " : partColsBracketed + ", ")}MAX([Number]) AS MaxN
    FROM [{table}]
    {(partitionCols.Length == 0 ? string.Empty : "GROUP BY " + partColsBracketed)}
),
renumbered AS (
    SELECT r.[Id],
           ISNULL(m.MaxN, 0) + ROW_NUMBER() OVER ({renumberPartitionBy} ORDER BY r.[Id]) AS NewNumber
    FROM to_renumber r
    {(partitionCols.Length == 0 ? "CROSS JOIN maxes m" : "LEFT JOIN maxes m ON " + string.Join(" AND ", partitionCols.Select(c => $"m.[{c}] = r.[{c}]")))}
)
UPDATE t SET t.[Number] = r.NewNumber
FROM [{table}] t
INNER JOIN renumbered r ON r.[Id] = t.[Id];
";
        // ExecuteSqlRawAsync returns the affected row count, which is written to the console.
        var rows = await context.Database.ExecuteSqlRawAsync(sql, mainId);
        Console.WriteLine($"Renumbered {rows} conflicting NULL-department rows in [{table}].");
    }

    /// <summary>
    /// Copies Items.Name into InventoryDetails rows that have an ItemId but an empty or NULL
    /// ItemName.
    /// </summary>
    public static async Task BackfillInventoryDetailItemNamesAsync(ERPDbContext context)
    {
        // The empty array supplies no parameters. COUNT always yields exactly one row, so
        // SingleAsync cannot fail on emptiness.
        var count = await context.Database.SqlQueryRaw<int>(@"
                SELECT COUNT(1) AS Value FROM InventoryDetails
                WHERE (ItemName IS NULL OR ItemName = N'')
                  AND ItemId IS NOT NULL", []).SingleAsync();
        // Nothing to copy, so the batch is skipped.
        if (count == 0)
        {
            return;
        }
        
        // One call handles at most 10000 rows, picked by TOP without ORDER BY. Rows beyond that,
        // and rows whose item is missing or has an empty name, stay empty and match again on a
        // later call.
        const string batchedItemBackfill = @"
            DECLARE @Batch TABLE (Id UNIQUEIDENTIFIER NOT NULL);
            DELETE FROM @Batch;
            INSERT INTO @Batch SELECT TOP (10000) Id FROM InventoryDetails WHERE ItemId IS NOT NULL AND (ItemName IS NULL OR ItemName = N'');

            WITH picked AS (
                SELECT
                    d.Id AS DetailId,
                    (SELECT TOP 1 i2.Name FROM Items i2
                     WHERE i2.Id = d.ItemId) AS NewName
                FROM InventoryDetails d
                INNER JOIN @Batch b ON b.Id = d.Id
            )
            UPDATE d
            SET d.ItemName = p.NewName
            FROM InventoryDetails d
            INNER JOIN picked p ON p.DetailId = d.Id
            WHERE p.NewName IS NOT NULL AND p.NewName <> N'';";

        // Runs the batch once, with no loop over the remaining rows.
        await context.Database.ExecuteSqlRawAsync(batchedItemBackfill);
    }

    /// <summary>
    /// Copies the department id stored in each event's JSON payload at $.Data.DepartmentId into the
    /// EventStore DepartmentId column where that column is NULL.
    /// </summary>
    public static async Task BackfillStoredEventDepartmentsAsync(ERPDbContext context)
    {
        const string checkSql = @"
                SELECT COUNT(1) AS Value FROM EventStore
                WHERE DepartmentId IS NULL
                  AND JSON_VALUE(Payload, '$.Data.DepartmentId') IS NOT NULL";
        // The count only decides whether the UPDATE runs at all.
        var count = await context.Database.SqlQueryRaw<int>(checkSql).SingleAsync();
        
        if (count == 0)
        {
            return;
        }
        // TRY_CAST turns text that is not a GUID into NULL, so those rows stay NULL and keep
        // matching the check on later runs.
        const string updateSql = @"
            UPDATE EventStore
            SET DepartmentId = TRY_CAST(JSON_VALUE(Payload, '$.Data.DepartmentId') AS UNIQUEIDENTIFIER)
            WHERE DepartmentId IS NULL
              AND JSON_VALUE(Payload, '$.Data.DepartmentId') IS NOT NULL
        ";
        await context.Database.ExecuteSqlRawAsync(updateSql);
    }

    /// <summary>
    /// Treats a NULL OperationDate or the default DateTime value (0001-01-01) as missing, and
    /// copies [Date] into it when [Date] holds a real value.
    /// </summary>
    public static async Task BackfillAccountDetailOperationDateAsync(ERPDbContext context)
    {
        var query = "SELECT COUNT(1) as Value FROM [AccountDetails] WHERE (OperationDate IS NULL OR OperationDate = '0001-01-01') " +
                    "AND ([Date] IS NOT NULL AND [Date] <> '0001-01-01')";
        var nullOperationDateCount = await context.Database.SqlQueryRaw<int>(query).SingleAsync();

        if (nullOperationDateCount == 0)
        {
            return;
        }

        // Uses the same filter as the count, so it changes exactly the rows that were counted.
        var nextQuery = "UPDATE [AccountDetails] SET OperationDate = [Date] WHERE (OperationDate IS NULL OR OperationDate = '0001-01-01') " +
                              "AND ([Date] IS NOT NULL AND [Date] <> '0001-01-01')";
        await context.Database.ExecuteSqlRawAsync(nextQuery);
    }

    /// <summary>
    /// Creates one SalesInvoicePayments row per sales invoice that has a positive PaidValue but no
    /// payment rows yet, using the invoice's PaymentAccountId and PaidValue. A global Settings flag
    /// records that the backfill ran.
    /// </summary>
    public static async Task BackfillSalesInvoicePaymentsAsync(ERPDbContext context)
    {
        // IgnoreQueryFilters lets the flag be found even if a global filter would hide it.
        var flag = await context.Settings
            .IgnoreQueryFilters()
            .FirstOrDefaultAsync(s => s.Key == SalesInvoicePaymentsBackfillFlag && s.Scope == SettingScope.Global);
        // Only the value "true", matched case-insensitively, skips the work. Any other value runs
        // the backfill again.
        if (flag is not null && string.Equals(flag.Value, "true", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // NOT EXISTS skips invoices that already have payments, so a rerun after a failed flag
        // save inserts no duplicates.
        const string backfillSql = @"
            INSERT INTO SalesInvoicePayments (Id, SalesInvoiceId, PaymentAccountId, Value)
            SELECT NEWID(), si.Id, si.PaymentAccountId, si.PaidValue
            FROM SalesInvoices si
            WHERE si.PaidValue > 0
              AND NOT EXISTS (
                  SELECT 1 FROM SalesInvoicePayments sip
                  WHERE sip.SalesInvoiceId = si.Id
              );
        ";
        await context.Database.ExecuteSqlRawAsync(backfillSql);

        // Creates the flag on the first run and updates it in place afterwards. A single
        // SaveChangesAsync persists either case.
        if (flag is null)
        {
            await context.Settings.AddAsync(new Setting(
                SalesInvoicePaymentsBackfillFlag,
                "true"));
        }
        else
        {
            flag.SetValue("true");
        }
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Adds each default global setting whose key is missing and never overwrites a value that
    /// already exists.
    /// </summary>
    public async Task SeedSettingsAsync(ERPDbContext context)
    {
        (string Key, string Value)[] defaults =
        [
            ("ActivityDomain", "0"),
            ("SalesInvoiceType", "1"),
            ("ItemViewType", "1"),
            ("SelectedFastMenuType", "0"),
            ("PurchaseInvoiceViewType", "0"),
            ("ClaimsMenuViewType", "0"),
            ("FunctionKeys", "false"),
            ("PurchaseFunctionKeys", "false"),
            ("DirectInsertion", "false"),
            ("DefaultPayMethod", "false"),
            ("PrintSalesInvoices", "false"),
            ("PrintPurchaseInvoices", "false"),
            ("PrintRecoveredSales", "false"),
            ("PrintRecoveredPurchases", "false"),
            ("PrintVoucherExchange", "false"),
            ("PrintVoucherReceive", "false"),
            ("PrintSessionReport", "false"),
            ("SalesInvoicePrintCopies", "1"),
            ("PrintWarehouseCopyWithSalesInvoice", "false"),
            ("PaperA4", "false"),
            ("PaperSalesXP", "false"),
            ("SalesSearchIncludeSpace", "false"),
            ("SalesSearchAnyWord", "false"),
            ("SalesSearchIncludeZeroQuantity", "false"),
            ("NumberOfBarcode", "0"),
            ("BeginningNumberOfBarcode", "0"),
            ("ItemNumberLength", "0"),
            ("LengthOfDecimalPoint", "2"),
            ("IsLableBarcode", "false"),
            ("IsStrip", "false"),
            ("IsRecoveredSaleHasValue", "false"),
            ("PrudactPrice", "true"),
            ("MarketName", "false"),
            ("PrudactName", "true"),
            ("MinimumItemQuantity", "50"),
            ("NumberOfAlertDays", "50"),
            ("SalesPaymentType", "1"),
            // Item DataGridView column visibility
            ("itemdgrdBoxQuantity", "true"),
            ("itemdgrdPiceQuantity", "true"),
            ("itemdgrdBoxCost", "false"),
            ("itemdgrdPiceCost", "false"),
            ("itemdgrdPicePrice", "true"),
            ("itemdgrdBoxPrice", "true"),
            ("itemdgrdClassification", "false"),
            ("itemdgrdCapacity", "false"),
            ("itemdgrdAvgBoxPrice", "false"),
            ("itemdgrdAvgPicePrice", "false"),
            ("itemdgrdItemName", "true"),
            ("itemdgrdLocker", "false"),
            ("itemdgrdMaxPurchasePrice", "false"),
            ("itemdgrdMaxPurchasePriceBoxSize", "false"),
            ("itemdgrdLastPurchasePrice", "false"),
            ("itemdgrdLastPurchasePriceBoxSize", "false"),
            ("ShowExpiryDateInItem", "false"),
            ("ShowSecondItemPrice", "false"),
            ("ShowQuantityOfBoxInItem", "false"),
            ("ShowBarcodeInItem", "false"),
            ("ShowRecoveredSalesItem", "false"),
            // Print options
            ("PrintShowHeader", "true"),
            ("PrintShowNotes", "true"),
            ("PrintShowBalances", "true"),
            ("PrintShowBarcode", "true"),
            ("AutoSalePricingEnabled", "false"),
            ("AutoSalePricingMarginPercent", "0"),
            ("AutoSalePricingRounding", "0"),
            // Commission settings
            ("OrdersCommission", "0"),
            ("DirectSellingCommission", "0"),
            ("JumletAljumlaCommission", "0"),
            ("JumlaCommission", "0"),
            ("SectoralCommission", "0"),
            ("CommissionCalculationType", "0"),
            ("CommissionDecimal", "2"),
            ("CommissionMarketPercentage", "0"),
            ("CommissionMarketerPercentage", "0"),
            ("CommissionCustomerPercentage", "0"),
            ("IsCommissionCalculater", "false"),
            
            ("CompanyName", ""),
            ("CompanyImage", ""),
            ("CompanyNote", ""),
            ("BackupPath", ""),
            ("AutoBackup", "false"),
            ("ProfitRatioFromExcel", "0"),
        ];

        // Pre-fetch existing keys to avoid N+1 / repeated queries inside the loop
        var existingKeys = new HashSet<string>(
            await context.Settings
                .Where(s => s.Scope == SettingScope.Global && s.ScopeId == null)
                .Select(s => s.Key)
                .ToListAsync(),
            StringComparer.Ordinal);

        // Collects only the missing keys, so existing settings keep their values.
        var toAdd = new List<Setting>();
        foreach (var (key, defaultValue) in defaults)
        {
            if (!existingKeys.Contains(key))
            {
                toAdd.Add(new Setting(key, defaultValue));
            }
        }

        // Skips SaveChangesAsync when every default is already present.
        if (toAdd.Count > 0)
        {
            await context.Settings.AddRangeAsync(toAdd);
            await context.SaveChangesAsync();     
        }
    }

    /// <summary>
    /// Ensures a fiscal year covering today's local date exists, creating a calendar-year one owned
    /// by the system user if none does.
    /// </summary>
    public async Task SeedCurrentFiscalYearAsync(ERPDbContext context)
    {
        var today = DateTime.Now.Date;

        var hasCurrentYear = await context.FiscalYears.AnyAsync(f => f.StartDate <= today && f.EndDate >= today);
        // Any overlapping year counts, whatever its dates or code.
        if (hasCurrentYear) return;

        // The owner is looked up by a fixed user name, with query filters ignored.
        var systemUser = await context.Users.IgnoreQueryFilters()
            .FirstOrDefaultAsync(u => u.Name == "مستخدم النظام");

        // Without that user, no year is created and the next call tries again.
        if (systemUser is null) return;

        var code = $"FY{today.Year}";
        var suffix = 1;
        // Each probe is one query. Example for year Y: when "FY"+Y is taken, suffix pre-increments
        // to 2, so the next try is "FY"+Y+"-2", then "-3", and so on.
        while (await context.FiscalYears.AnyAsync(f => f.Code == code))
        {
            code = $"FY{today.Year}-{++suffix}";
        }

        // January 1 to December 31 of the current year, not a span starting today.
        var start = new DateTime(today.Year, 1, 1);
        var end = new DateTime(today.Year, 12, 31);

        var fiscalYear = new FiscalYear(code, start, end, systemUser.Id);

        await context.FiscalYears.AddAsync(fiscalYear);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Created once when the type initializes and shared by every Seeder instance.
    /// </summary>
    private static readonly IPasswordHasherService PasswordHasher = new PasswordHasherService();

    /// <summary>
    /// Invoices and returns with no department move to the main department.
    /// </summary>
    public async Task BackfillInvoiceDepartmentsAsync(ERPDbContext context)
    {
        // Exits without changes when the main department row does not exist.
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        // An empty, non-null partition list turns on renumbering, with numbers compared across the
        // whole table on Number alone.
        await AssignMainDepartmentAsync<SalesInvoice>(context, mainId, []);
        await AssignMainDepartmentAsync<PurchaseInvoice>(context, mainId, []);
        await AssignMainDepartmentAsync<RecoveredSale>(context, mainId, []);
        await AssignMainDepartmentAsync<RecoveredPurchase>(context, mainId, []);
        await AssignMainDepartmentAsync<ManualRecoveredSale>(context, mainId, []);
        await AssignMainDepartmentAsync<ManualRecoveredPurchase>(context, mainId, []);
    }

    /// <summary>
    /// Vouchers, transfers, account entries and purchase expenses.
    /// </summary>
    public async Task BackfillAccountingDepartmentsAsync(ERPDbContext context)
    {
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        // Numbers are compared per Type, so only rows with the same Type and Number clash.
        await AssignMainDepartmentAsync<Voucher>(context, mainId, ["Type"]);
        await AssignMainDepartmentAsync<TransferVoucher>(context, mainId, ["Type"]);
        await AssignMainDepartmentAsync<AccountTransfer>(context, mainId, []);
        // With the partition argument omitted (null), no renumbering happens and rows move with
        // their numbers unchanged.
        await AssignMainDepartmentAsync<AccountDetail>(context, mainId);
        await AssignMainDepartmentAsync<PurchaseExpense>(context, mainId);
    }

    /// <summary>
    /// Stock movements, damages, cash sessions, the user log and the inventory accounting history.
    /// </summary>
    public async Task BackfillMovementAndAuditDepartmentsAsync(ERPDbContext context)
    {
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        await AssignMainDepartmentAsync<ItemMovement>(context, mainId);
        // DamageState is the partition, so damage numbers clash only within the same state.
        await AssignMainDepartmentAsync<ItemDamage>(context, mainId, ["DamageState"]);
        await AssignMainDepartmentAsync<Session>(context, mainId);
        await AssignMainDepartmentAsync<UserLog>(context, mainId);
        await AssignMainDepartmentAsync<InventoryDetailAccountingHistory>(context, mainId);
    }

    /// <summary>
    /// Customers, suppliers, treasuries, inventories and users.
    /// </summary>
    public async Task BackfillCustomerSupplierTreasuryDepartmentsAsync(ERPDbContext context)
    {
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        // Customers are renumbered per Type. Suppliers, on the next line, are renumbered across
        // the table.
        await AssignMainDepartmentAsync<Customer>(context, mainId, ["Type"]);
        await AssignMainDepartmentAsync<Supplier>(context, mainId, []);
        await AssignMainDepartmentAsync<Treasury>(context, mainId);
        await AssignMainDepartmentAsync<Inventory>(context, mainId);
        await AssignMainDepartmentAsync<User>(context, mainId);
    }

    /// <summary>
    /// Moves marketers with no department to the main department, without renumbering.
    /// </summary>
    public async Task BackfillMarketerDepartmentsAsync(ERPDbContext context)
    {
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        await AssignMainDepartmentAsync<Marketer>(context, mainId);
    }

    /// <summary>
    /// Moves markets with no department to the main department, without renumbering.
    /// </summary>
    public async Task BackfillMarketDepartmentsAsync(ERPDbContext context)
    {
        if (await ExistingMainDepartmentIdAsync(context) is not Guid mainId) return;
        await AssignMainDepartmentAsync<Market>(context, mainId);
    }

    /// <summary>
    /// Accounts of customers, suppliers and treasuries take their owner's department when they
    /// have none, unless that department already holds an account with the same number. Shared
    /// system accounts (no owner) keep no department.
    /// </summary>
    public async Task BackfillDepartmentalAccountDepartmentsAsync(ERPDbContext context)
    {
        // These are IQueryable objects, so each pass below becomes one server-side UPDATE with
        // subqueries.
        var accounts = context.Accounts.IgnoreQueryFilters();
        var customers = context.Customers.IgnoreQueryFilters().Where(c => c.DepartmentId != null).Select(c => new { c.AccountId, c.DepartmentId });
        var suppliers = context.Suppliers.IgnoreQueryFilters().Where(s => s.DepartmentId != null).Select(s => new { s.AccountId, s.DepartmentId });
        var treasuries = context.Treasuries.IgnoreQueryFilters().Where(t => t.DepartmentId != null).Select(t => new { t.AccountId, t.DepartmentId });

        // Passes run in the order customers, suppliers, treasuries. An account given a department
        // in one pass is no longer NULL, so later passes skip it.
        foreach (var owners in new[] { customers, suppliers, treasuries })
        {
            // Example: an account numbered 120 owned by a customer in department D stays NULL when
            // D already holds an account numbered 120. When several owners reference one account,
            // First takes the department of one of them.
            await accounts
                .Where(a => a.DepartmentId == null
                            && owners.Any(o => o.AccountId == a.Id
                                               && !accounts.Any(other => other.Number == a.Number && other.DepartmentId == o.DepartmentId)))
                .ExecuteUpdateAsync(s => s.SetProperty(a => a.DepartmentId,
                    a => owners.Where(o => o.AccountId == a.Id).Select(o => o.DepartmentId).First()));
        }
    }

    /// <summary>
    /// The main department's id when its row exists, otherwise null (nothing to move rows to).
    /// </summary>
    private static async Task<Guid?> ExistingMainDepartmentIdAsync(ERPDbContext context)
    {
        // Resolves the id first, then confirms the row exists, because callers must not point rows
        // at a missing department.
        var mainId = await GetMainDepartmentIdAsync(context);
        return await context.Departments.IgnoreQueryFilters().AnyAsync(d => d.Id == mainId) ? mainId : null;
    }

    /// <summary>
    /// Rows of T with no department move to the main department. When T numbers its rows per
    /// department (numberPartition given), rows whose number would clash are renumbered first.
    /// </summary>
    private static async Task AssignMainDepartmentAsync<T>(ERPDbContext context, Guid mainId, string[]? numberPartition = null) where T : class
    {
        // The table name comes from the EF model, so the raw SQL targets T's actual mapped table.
        if (numberPartition is not null)
            await RenumberConflictingNullDepartmentRowsAsync(context, context.Model.FindEntityType(typeof(T))!.GetTableName()!, numberPartition, mainId);

        // EF.Property reaches the DepartmentId column on any T. IgnoreQueryFilters includes rows
        // hidden by global filters, and the bulk update bypasses the change tracker.
        await context.Set<T>()
            .IgnoreQueryFilters()
            .Where(e => EF.Property<Guid?>(e, "DepartmentId") == null)
            .ExecuteUpdateAsync(s => s.SetProperty(e => EF.Property<Guid?>(e, "DepartmentId"), (Guid?)mainId));
    }

    /// <summary>
    /// Key of the Settings row that marks the yearly cost update as done.
    /// </summary>
    private const string InventoryCostsUpdatedAfterYearKey = "InventoryCostsUpdatedAfterYear";

    /// <summary>
    /// Once a year has passed since the first purchase invoice, each batch is costed at its
    /// purchase-out cost (PurchaseOutReduction, where set), as the inventory screen's yearly update
    /// reads it. Runs once, recorded by a Settings row.
    /// </summary>
    public async Task UpdateInventoryCostsAfterYearAsync(ERPDbContext context)
    {
        // The key's mere presence in any scope stops the update, whatever its value.
        if (await context.Settings.AnyAsync(s => s.Key == InventoryCostsUpdatedAfterYearKey))
            return;

        // The nullable cast makes MinAsync return null on an empty table instead of throwing.
        var firstInvoiceDate = await context.PurchaseInvoices.IgnoreQueryFilters().MinAsync(p => (DateTime?)p.Date);
        // Example: if the first invoice is dated D, the update runs only once the current time
        // reaches D plus one year.
        if (firstInvoiceDate is null || DateTime.Now < firstInvoiceDate.Value.AddYears(1))
            return;

        // The filter skips rows without a positive PurchaseOutReduction and rows already equal to
        // it, so a rerun changes nothing.
        await context.InventoryDetails
            .IgnoreQueryFilters()
            .Where(d => d.PurchaseOutReduction > 0 && d.PurchasePrice != d.PurchaseOutReduction)
            .ExecuteUpdateAsync(s => s.SetProperty(d => d.PurchasePrice, d => d.PurchaseOutReduction));

        // Written only after the update succeeds. If this save fails, the next call repeats the
        // update harmlessly.
        await context.Settings.AddAsync(new Setting(InventoryCostsUpdatedAfterYearKey, "true", SettingScope.Global, null));
        await context.SaveChangesAsync();
    }
}
