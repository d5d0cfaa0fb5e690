/*
 * Reads and aggregates ledger rows (AccountDetails) through Entity Framework Core to produce next
 * sequence numbers, running balances, filtered statements, recent operations and a period
 * profit-and-loss summary. Most per-account methods first map the account to a wallet through
 * ResolveMigrationWalletIdAsync. They then filter by WalletId when exactly one wallet exists and
 * by AccountId when none does, and a WalletId already present on the caller's model takes priority
 * over that lookup. The current balance is the stored Balance of the newest row, ordered by Date
 * and then Number. A new balance adds the value for debtor processes and subtracts it for any
 * other nature, and wallet lookups are memoized per repository instance.
 */
namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountingRepositories
{
    using Microsoft.EntityFrameworkCore;
    using IxdaLor.ERP.Application.IRepositories.AccountingRepositories;
    using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
    using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
    using IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
    using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
    using IxdaLor.ERP.Infrastructure.Persistence.Repositories;
    using IxdaLor.ERP.Resource;
    using OutputModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.OutputModel;
    using FilterModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.FilterModel;

    /// <summary>
    /// تطبيق مستودع تفاصيل الحساب
    /// </summary>
    public class AccountDetailRepository : Repository<AccountDetail>, IAccountDetailRepository
    {
        /// <summary>
        /// Stored for the queries below, which reach the AccountDetails and Wallets sets directly.
        /// </summary>
        private readonly ERPDbContext _context;
        /// <summary>
        /// Maps an account id to its single wallet id or to null. Null is stored as a result too,
        /// so an account without a wallet is not queried again. The dictionary is filled only by
        /// ResolveMigrationWalletIdAsync and lives as long as this repository instance.
        /// </summary>
        private readonly Dictionary<Guid, Guid?> _migrationWalletCache = new();

        /// <summary>
        /// تهيئة مستودع تفاصيل الحساب مع سياق قاعدة البيانات
        /// </summary>
        public AccountDetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// الحصول على آخر العمليات على مستوى جميع الحسابات
        /// </summary>
        public async Task<List<RecentOperationModel>> GetLatestOperationsAsync(int count, Guid? departmentId)
        {
            var query = _context.AccountDetails
                .AsNoTracking();

            // A null department means rows from every department are included.
            if (departmentId.HasValue)
                query = query.Where(a => a.DepartmentId == departmentId.Value);

            // The effective date is OperationDate when it is set and Date otherwise, and Number
            // breaks ties on equal dates. Value is signed: a row with debit 100 and credit 0
            // yields 100, while debit 0 and credit 40 yields -40.
            return await query
                .OrderByDescending(a => a.OperationDate ?? a.Date)
                .ThenByDescending(a => a.Number)
                .Take(count)
                .Select(a => new RecentOperationModel
                {
                    Date = a.OperationDate ?? a.Date,
                    AccountName = a.Account.Name,
                    Note = a.Note,
                    Value = a.Debtor - a.Creditor
                })
                .ToListAsync();
        }

        /// <summary>
        /// تحديد محفظة الحساب أثناء الهجرة إلى مفتاح المحفظة.
        /// يُرجع المحفظة الوحيدة للحساب أو null إن لم توجد، ويرفض الحساب الذي يحمل أكثر من محفظة، مع حفظ النتيجة مؤقتاً.
        /// </summary>
        private async Task<Guid?> ResolveMigrationWalletIdAsync(Guid accountId)
        {
            // TryGetValue also returns a cached null, which keeps "no wallet" apart from "not
            // looked up yet".
            if (_migrationWalletCache.TryGetValue(accountId, out var cached))
            {
                return cached;
            }

            // Take(2) is enough to tell zero, one or several wallets apart without loading all of
            // them.
            var walletIds = await _context.Wallets
                .Where(w => w.AccountId == accountId)
                .Select(w => w.Id)
                .Take(2)
                .ToListAsync();

            // With several wallets the method throws instead of picking one, and the exception
            // reaches every public caller that gets here without an explicit WalletId. Nothing is
            // cached in this case, so each later call queries again.
            if (walletIds.Count > 1)
            {
                throw new InvalidOperationException(
                    $"الحساب {accountId} يحمل أكثر من محفظة، وهذا المسار لم يُهاجَر بعد إلى مفتاح المحفظة. " +
                    "مرِّر WalletId صراحةً قبل السماح بمحفظة غير دينارية.");
            }

            // The cast gives the conditional the type Guid?, so the no-wallet case can be null.
            var walletId = walletIds.Count == 1 ? (Guid?)walletIds[0] : null;
            _migrationWalletCache[accountId] = walletId;
            return walletId;
        }

        /// <summary>
        /// الحصول على الحد الأقصى لرقم العملية لحساب معين باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<int> GetMaxNumber(Guid accountId)
        {
            // This method takes no WalletId, so it always goes through the resolver and can throw
            // for multi-wallet accounts.
            var walletId = await ResolveMigrationWalletIdAsync(accountId);
            var query = walletId.HasValue
                ? _context.AccountDetails.Where(i => i.WalletId == walletId.Value)
                : _context.AccountDetails.Where(i => i.AccountId == accountId);

            // An empty set returns 1 because MaxAsync over an empty sequence of non-nullable int
            // throws. Otherwise existing numbers 1, 2 and 5 give 6.
            if (!await query.AnyAsync())
                return 1;

            return await query
                .MaxAsync(s => s.Number) + 1;
        }

        /// <summary>
        /// الحصول على الحد الأقصى لرقم العملية عبر جميع الفروع باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<int> GetMaxNumberAcrossBranchesAsync(Guid accountId, Guid departmentId)
        {
            var walletId = await ResolveMigrationWalletIdAsync(accountId);
            // IgnoreQueryFilters drops the model's global filters, so rows they would hide still
            // count, and the department is then restricted explicitly. The key choice is the same
            // as in GetMaxNumber, but here it sits inside one predicate.
            var query = _context.AccountDetails
                .IgnoreQueryFilters()
                .Where(i => (walletId.HasValue ? i.WalletId == walletId.Value : i.AccountId == accountId)
                    && i.DepartmentId == departmentId);

            if (!await query.AnyAsync())
                return 1;

            return await query.MaxAsync(s => s.Number) + 1;
        }

        /// <summary>
        /// حساب الرصيد الجديد عبر جميع الفروع باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<decimal> CalculateNewBalanceAcrossBranchesAsync(CalculateBalanceModel model, Guid departmentId)
        {
            // The caller's WalletId wins, and resolution runs only when it is absent.
            var branchWalletId = model.WalletId ?? await ResolveMigrationWalletIdAsync(model.AccountId);
            // Takes the Balance of the latest row in that department. FirstOrDefaultAsync yields 0
            // when there is no row, so the first entry of a branch starts from zero.
            var balance = await _context.AccountDetails
                .IgnoreQueryFilters()
                .Where(a => (branchWalletId.HasValue ? a.WalletId == branchWalletId.Value : a.AccountId == model.AccountId)
                    && a.DepartmentId == departmentId)
                .OrderByDescending(a => a.Date).ThenByDescending(a => a.Number)
                .Select(a => a.Balance)
                .FirstOrDefaultAsync();

            // Starting from a balance of 500 with a value of 200, a debtor process gives 700 and
            // any other process gives 300.
            if (model.ProcessType == AccountNature.Debtor)
                balance += model.Value;
            else
                balance -= model.Value;

            return balance;
        }

        /// <summary>
        /// الحصول على تفاصيل الحساب باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<IEnumerable<OutputModel>> GetAccountDetailsByAccountId(Guid id, FilterModel model)
        {
            var walletId = model.WalletId ?? await ResolveMigrationWalletIdAsync(id);
            var baseQuery = walletId.HasValue
                ? _context.AccountDetails.Where(a => a.WalletId == walletId.Value)
                : _context.AccountDetails.Where(a => a.AccountId == id);

            // In OperationDate mode the filter falls back to Date when OperationDate is null. Both
            // bounds compare only the day part, so the whole end day is included even when EndDate
            // carries a time of day.
            IQueryable<AccountDetail> query = model.DateField == AccountDetailDateField.OperationDate
                ? baseQuery
                    .Where(a => (a.OperationDate ?? a.Date).Date >= model.StartDate.Date && (a.OperationDate ?? a.Date).Date <= model.EndDate.Date)
                    .OrderBy(a => a.OperationDate ?? a.Date).ThenBy(a => a.Number)
                : baseQuery
                    .Where(a => a.Date.Date >= model.StartDate.Date && a.Date.Date <= model.EndDate.Date)
                    .OrderBy(a => a.Date).ThenBy(a => a.Number);

            // Balance is the stored running balance of each row, not a total recomputed for the
            // chosen range.
            return await query.Select(a => new OutputModel
            {
                Id = a.Id,
                Debtor = a.Debtor,
                Creditor = a.Creditor,
                Date = a.Date,
                OperationDate = a.OperationDate,
                Note = a.Note,
                Balance = a.Balance,
                OperationType = a.OperationType,
                OperationNumber = a.OperationNumber
            }).ToListAsync();
        }

        /// <summary>
        /// الحصول على كيان تفاصيل الحساب باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<ICollection<AccountDetail>> GetAccountDetailsByAccountIdAndDate(Guid id, FilterModel model)
        {
            var walletId = model.WalletId ?? await ResolveMigrationWalletIdAsync(id);
            var baseQuery = walletId.HasValue
                ? _context.AccountDetails.Where(a => a.WalletId == walletId.Value)
                : _context.AccountDetails.Where(a => a.AccountId == id);

            // Unlike GetAccountDetailsByAccountId, this compares full DateTime values, so time of
            // day matters. An EndDate at midnight leaves out rows later that day.
            IQueryable<AccountDetail> query = model.DateField == AccountDetailDateField.OperationDate
                ? baseQuery
                    .Where(a => (a.OperationDate ?? a.Date) >= model.StartDate && (a.OperationDate ?? a.Date) <= model.EndDate)
                    .OrderBy(a => a.OperationDate ?? a.Date).ThenBy(a => a.Number)
                : baseQuery
                    .Where(a => a.Date >= model.StartDate && a.Date <= model.EndDate)
                    .OrderBy(a => a.Date).ThenBy(a => a.Number);

            // The query is not marked AsNoTracking, so the returned entities are ordinary context
            // entities.
            return await query.ToListAsync();
        }

        /// <summary>
        /// حساب الرصيد الجديد باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<decimal> CalculateNewBalance(CalculateBalanceModel model)
        {
            // This is the same computation as CalculateNewBalanceAcrossBranchesAsync, but without
            // a department restriction and with the global query filters left in place.
            var walletId = model.WalletId ?? await ResolveMigrationWalletIdAsync(model.AccountId);
            var balance = await (walletId.HasValue
                    ? _context.AccountDetails.Where(a => a.WalletId == walletId.Value)
                    : _context.AccountDetails.Where(a => a.AccountId == model.AccountId))
                .OrderByDescending(a => a.Date).ThenByDescending(a => a.Number)
                .Select(a => a.Balance)
                .FirstOrDefaultAsync();

            if (model.ProcessType == AccountNature.Debtor)
                balance += model.Value;
            else
                balance -= model.Value;

            return balance;
        }

        /// <summary>
        /// رصيد الحساب الحالي باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<decimal> GetBalanceByAccountIdAsync(Guid accountId)
        {
            // Returns 0 when the account or its wallet has no rows.
            var walletId = await ResolveMigrationWalletIdAsync(accountId);
            return await (walletId.HasValue
                    ? _context.AccountDetails.Where(ad => ad.WalletId == walletId.Value)
                    : _context.AccountDetails.Where(ad => ad.AccountId == accountId))
                .OrderByDescending(ad => ad.Date)
                .ThenByDescending(ad => ad.Number)
                .Select(ad => ad.Balance)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// الرصيد الأجنبي الحالي باستخدام مفتاح المحفظة
        /// </summary>
        public async Task<decimal> GetForeignBalanceByWalletIdAsync(Guid walletId)
        {
            // Rows without a ForeignBalance are skipped, so a local-only row does not hide the
            // last foreign balance. The ?? 0m keeps the projection non-nullable, and an empty
            // result gives 0.
            return await _context.AccountDetails
                .Where(ad => ad.WalletId == walletId && ad.ForeignBalance != null)
                .OrderByDescending(ad => ad.Date)
                .ThenByDescending(ad => ad.Number)
                .Select(ad => ad.ForeignBalance ?? 0m)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Adds or subtracts the foreign value on the wallet's latest foreign balance. For example,
        /// 50 with a creditor value of 20 gives 30.
        /// </summary>
        public async Task<decimal> CalculateNewForeignBalanceByWallet(Guid walletId, AccountNature processType, decimal foreignValue)
        {
            decimal foreignBalance = await GetForeignBalanceByWalletIdAsync(walletId);

            if (processType == AccountNature.Debtor)
                foreignBalance += foreignValue;
            else
                foreignBalance -= foreignValue;

            return foreignBalance;
        }

        /// <summary>
        /// حساب الرصيد لفرع معين في فترة زمنية محددة
        /// </summary>
        public async Task<decimal> CalculateBalanceForBranchInRangeAsync(Guid accountId, Guid departmentId, DateTime startDate, DateTime endDate)
        {
            // Sums debit minus credit directly by AccountId without wallet resolution, over whole
            // days inclusive. It ignores global filters and yields 0 when nothing matches.
            return await _context.AccountDetails
                .IgnoreQueryFilters()
                .Where(ad => ad.AccountId == accountId
                             && ad.DepartmentId == departmentId
                             && ad.Date.Date >= startDate.Date
                             && ad.Date.Date <= endDate.Date)
                .SumAsync(ad => ad.Debtor - ad.Creditor);
        }

        public async Task<AccountDetail?> GetSpecificAccountDetailAsync(Guid accounttId, OperationType operationType, int OperationNumber, DateTime date)
        {
            // Matches on the calendar day of the date and returns the first matching row, or null
            // when none matches.
            return await _context.AccountDetails.Where(ad => ad.AccountId == accounttId
            && ad.OperationType == operationType
            && ad.OperationNumber.Value == OperationNumber && ad.Date.Date == date.Date).FirstOrDefaultAsync();
        }

        public async Task<bool> HasAccountDetails(Guid accountId)
        {
            // Checks by AccountId only, so rows stored under any of the account's wallets count as
            // long as they carry this AccountId.
            return await _context.AccountDetails.AnyAsync(ad => ad.AccountId == accountId);
        }

        public async Task<bool> HasStartedBalanceAsync(Guid accountId)
        {
            // Reports whether an opening-balance row exists for the account.
            return await _context.AccountDetails
                .AnyAsync(ad => ad.AccountId == accountId
                             && ad.OperationType == OperationType.StartedBalance);
        }

        /// <summary>
        /// Debit and credit of each profit-and-loss group of the chart over the period, the end day
        /// included; OtherIncome gathers the revenue nodes outside the three named ones.
        /// </summary>
        public async Task<IxdaLor.ERP.Core.Models.AccountReports.OutputModel> GetAccountMonthlyReportsAsync(IxdaLor.ERP.Core.Models.AccountReports.FilterModel model)
        {
            // Sums debit and credit per chart node number of each row's account over inclusive
            // days. The grouping runs in the database, and the filtering into report groups below
            // runs in memory.
            var totals = await _context.AccountDetails
                .Where(ad => ad.Date.Date >= model.StartDate.Date && ad.Date.Date <= model.EndDate.Date)
                .GroupBy(ad => ad.Account.AccountsTree.Number)
                .Select(g => new { Number = g.Key, Debit = g.Sum(ad => ad.Debtor), Credit = g.Sum(ad => ad.Creditor) })
                .ToListAsync();

            // Sums the debit and credit of every group whose node number satisfies the predicate.
            IxdaLor.ERP.Core.Models.AccountReports.AccountModel Of(Func<string, bool> match) => new()
            {
                Debit = totals.Where(t => match(t.Number)).Sum(t => t.Debit),
                Credit = totals.Where(t => match(t.Number)).Sum(t => t.Credit)
            };

            // OtherIncome uses prefix matching. A node starting with Revenues counts unless it
            // starts with one of these three numbers, so descendants of the named nodes are
            // excluded as well.
            string[] namedRevenues = [AccountTreeNumbers.DiscountPayments, AccountTreeNumbers.SalesRevenue, AccountTreeNumbers.RecoveredPurchases];
            return new IxdaLor.ERP.Core.Models.AccountReports.OutputModel
            {
                SalesInvoiceProfit = Of(n => n == AccountTreeNumbers.SalesRevenue),
                PurchaseExpenses = Of(n => n == AccountTreeNumbers.ShippingExpenses),
                EarnedDiscount = Of(n => n == AccountTreeNumbers.DiscountPayments),
                AllowedDiscount = Of(n => n == AccountTreeNumbers.DiscountReceipts),
                RecoveredPurchase = Of(n => n == AccountTreeNumbers.RecoveredPurchases),
                RecoveredSales = Of(n => n == AccountTreeNumbers.RecoveredSales),
                GeneralExpenses = Of(n => n == AccountTreeNumbers.GeneralExpenses),
                WagesAndSalaries = Of(n => n == AccountTreeNumbers.WagesAndSalaries),
                OtherIncome = Of(n => n.StartsWith(AccountTreeNumbers.Revenues) && !namedRevenues.Any(r => n.StartsWith(r)))
            };
        }
    }
}
