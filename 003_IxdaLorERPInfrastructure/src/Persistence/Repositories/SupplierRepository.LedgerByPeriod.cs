/*
 * Builds a supplier's detailed ledger for one date range. It takes the range from explicit dates,
 * a financial period, a month and year, or the supplier's own period, in that order of use. It
 * queries joined journal header and detail rows twice: once before the range to build the opening
 * balance, and once inside it for the listed lines. Each listed line is then given a signed debit
 * or credit amount and a running balance that starts from the opening balance.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

/// <summary>
/// مستودع الموردين
/// </summary>
public partial class SupplierRepository : Repository<Supplier>, ISupplierRepository
{
    /// <summary>
    /// كشف حساب مورد مفصل (حركات + رصيد جاري)
    /// تدعم الفترة: startDate/endDate (يوم بيوم) أو financialPeriodId/month/year
    /// الرصيد الجاري = رصيد ما قبل بداية الفترة + الحركات ضمن الفترة
    /// </summary>
    public async Task<SupplierLedgerResult> GetSupplierLedgerAsync(
        Guid supplierId,
        DateTime? startDate = null,
        DateTime? endDate   = null,
        Guid? financialPeriodId = null,
        int? month = null,
        int? year  = null)
    {
        // حل الفترة
        DateTime? from = startDate?.Date;
        // Only the date part is kept, so both range ends compare at day granularity against
        // VoucherDate.Date in the queries below.
        DateTime? to   = endDate?.Date;

        if (financialPeriodId.HasValue)
        {
            var fp = await _context.FinancialPeriods
                .AsNoTracking()
                .FirstOrDefaultAsync(f => f.Id == financialPeriodId.Value);

            // The period replaces the range only when at least one explicit end is missing, and
            // then it replaces both. If startDate is given, endDate is null and the period exists,
            // startDate is discarded. An unknown period id leaves from and to as passed.
            if (fp != null && (!from.HasValue || !to.HasValue))
            {
                from = fp.StartDate.Date;
                to   = fp.EndDate.Date;
            }
        }
        else if (month.HasValue && year.HasValue && month >= 1 && month <= 12)
        {
            // This branch runs only without a financial period id, and a month outside 1..12 is
            // ignored.
            from = new DateTime(year.Value, month.Value, 1);
            // Adding one month and going back one day gives the month's last day, for example 29
            // for month 2 of a leap year.
            to   = from.Value.AddMonths(1).AddDays(-1).Date;
        }

        // معلومات المورد
        var suppliers = _context.Suppliers.Where(s => s.Id == supplierId).AsNoTracking();
        var supplier = await suppliers
            .Select(s => new
            {
                s.Id,
                s.Name,
                s.Amount,            // الرصيد الافتتاحي
                s.AmountType,        // اعتماد/مدين كنص
                s.FinancialPeriodId,
                FPStart = s.FinancialPeriod != null ? (DateTime?)s.FinancialPeriod.StartDate : null,
                FPEnd   = s.FinancialPeriod != null ? (DateTime?)s.FinancialPeriod.EndDate   : null
            })
            .FirstOrDefaultAsync();

        // An unknown supplier gets an empty result with zero balances, and any missing range end
        // becomes today's UTC date.
        if (supplier == null)
            return new SupplierLedgerResult
            {
                SupplierId = supplierId,
                Name = string.Empty,
                StartDate = from ?? DateTime.UtcNow.Date,
                EndDate   = to   ?? DateTime.UtcNow.Date,
                OpeningBalance = 0,
                TotalDebit = 0,
                TotalCredit = 0,
                ClosingBalance = 0,
                Lines = new()
            };

        // حدّ الفترة: لو ما تحددت، نستخدم تاريخ فتح حسابه
        if (!from.HasValue || !to.HasValue)
        {
            // Each end is filled on its own, first from the supplier's financial period and
            // otherwise from today's UTC date, so from and to are non-null from here on.
            from ??= supplier.FPStart?.Date ?? DateTime.UtcNow.Date;
            to   ??= supplier.FPEnd?.Date   ?? DateTime.UtcNow.Date;
        }

        // علم النوع لرصيد اعتماد: false اعتماد، true مدين
        bool? accumIs = ParseAmountTypeToBool(supplier.AmountType);

        // موردون افتتاحيون (SupplierCode == 2)
        var openingAccounts = _context.BalanceAccounts
            .Where(a => a.SupplierCode == 2)
            .Select(a => a.Code)
            .Distinct();

        // --------- الرصيد الافتتاحي قبل بداية الفترة ----------
        var jmOpenQuery =
            from jm in _context.JournalMains
            join jd in _context.JournalDetails on jm.VoucherCode equals jd.VoucherCode
            where (jm.SupplierId == supplierId
                   || (jm.SupplierId == null && jm.JournalType == 7 && openingAccounts.Contains(jm.SafeAccount)))
               && jm.VoucherDate.Date < @from.Value
            select new
            {
                // Rows strictly before the range start count toward the opening balance. A row
                // matches by supplier id, or it has no supplier, is journal type 7 and has a
                // SafeAccount in openingAccounts. The join yields one row per detail line of a
                // voucher.
                jm.VoucherDate,
                jm.VoucherCode,
                jm.JournalType,
                jm.CurrenciesType,
                jm.SafeAccount,
                AccType = jd.AccType ?? 0,
                jd.StoreCode,
                jd.Qty,
                jd.Tot
            };

        // AccType 1 becomes "اعتماد" and any other value, including a null read as 0, becomes
        // "مدين". The debit and credit sums below classify rows by these label strings.
        var jmOpen = await jmOpenQuery
            .OrderBy(x => x.VoucherDate)
            .ThenBy(x => x.VoucherCode)
            .Select(x => new LedgerLineDto
            {
                VoucherDate  = x.VoucherDate,
                VoucherCode  = x.VoucherCode,
                JournalType  = x.JournalType,
                CurrencyName = LookupService.GetNameByValue(x.CurrenciesType),
                Safe         = LookupService.GetNameByValue(x.SafeAccount),
                AccTypeName  = x.AccType == 1 ? "اعتماد" : "مدين",
                StoreName    = LookupService.GetNameByValue(x.StoreCode),
                Quantity     = x.Qty,
                Amount       = x.Tot,
            })
            .ToListAsync();

        // حساب الرصيد الافتتاحي
        decimal debit  = jmOpen.FindAll(j => j.AccTypeName == "مدين").Sum(j => j.Amount);
        // The opening balance is the supplier's Amount (null counts as 0) plus debits minus
        // credits. For example, 100 + 50 − 80 = 70.
        decimal credit = jmOpen.FindAll(j => j.AccTypeName == "اعتماد").Sum(j => j.Amount);

        // الرصيد الافتتاحي النهائي
        decimal openingBalance = (supplier.Amount ?? 0) + (debit - credit);

        // --------- الحركات داخل الفترة ----------
        var jmLinesQuery =
            from jm in _context.JournalMains
            join jd in _context.JournalDetails on jm.VoucherCode equals jd.VoucherCode
            where (jm.SupplierId == supplierId
                   || (jm.SupplierId == null && jm.JournalType == 7 && openingAccounts.Contains(jm.SafeAccount)))
               && jm.VoucherDate.Date >= @from.Value
               && jm.VoucherDate.Date <= to.Value
            select new
            {
                // The filter matches the opening query, but the range here includes both ends.
                jm.VoucherDate,
                jm.VoucherCode,
                jm.JournalType,
                jm.CurrenciesType,
                jm.SafeAccount,
                AccType = jd.AccType ?? 0,
                jd.StoreCode,
                jd.Qty,
                jd.Tot
            };

        var jmLines = await jmLinesQuery
            .OrderBy(x => x.VoucherDate)
            .ThenBy(x => x.VoucherCode)
            .Select(x => new LedgerLineDto
            {
                VoucherDate  = x.VoucherDate,
                VoucherCode  = x.VoucherCode,
                JournalType  = x.JournalType,
                CurrencyName = LookupService.GetNameByValue(x.CurrenciesType),
                Safe         = LookupService.GetNameByValue(x.SafeAccount),
                AccTypeName  = x.AccType == 1 ? "اعتماد" : "مدين",
                StoreName    = LookupService.GetNameByValue(x.StoreCode),
                Quantity     = x.Qty,
                Amount       = x.Tot,
            })
            .ToListAsync();

        // --------- فرز زمني + حساب Debit/Credit/Balance ----------
        var all = jmLines.OrderBy(l => l.VoucherDate)
            .ToList();

        // Credit lines become negative and all other lines stay positive, so one running sum gives
        // the balance.
        decimal MapAccDebitCredit(string? accTypeName, decimal amount)
        {
            // نحسب الرصيد كـ مدين = موجب، اعتماد = سالب (وظيفيًا)
            return accTypeName == "اعتماد" ? -amount : amount;
        }

        // تهيئة الرصيد بالرصيد الافتتاحي
        var running = openingBalance;
        decimal totalDebit = 0, totalCredit = 0;

        foreach (var m in all)
        {
            var signed = MapAccDebitCredit(m.AccTypeName, m.Amount);
            // A negative amount on a "مدين" line turns negative after signing and lands in Credit
            // instead of Debit.
            m.Debit  = signed >= 0 ? signed : 0;
            m.Credit = signed <  0 ? Math.Abs(signed) : 0;
            totalDebit  += m.Debit;
            totalCredit += m.Credit;

            // Starting from an opening balance of 70, a debit of 30 gives 100, and a following
            // credit of 20 gives 80.
            running += signed;
            m.Balance = running;
        }
        // ClosingBalance is the last running value, or the opening balance when the range has no
        // lines.
        return new SupplierLedgerResult
        {
            SupplierId     = supplierId,
            Name           = supplier.Name ?? string.Empty,
            StartDate      = from!.Value,
            EndDate        = to!.Value,
            OpeningBalance = openingBalance,
            TotalDebit     = totalDebit,
            TotalCredit    = totalCredit,
            ClosingBalance = running,
            Lines          = all
        };
    }
}
