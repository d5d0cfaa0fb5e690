/*
 * Builds a supplier account statement for a date range. It sums all earlier entries into an
 * opening balance and loads the entries inside the range. Rows sharing an operation number and
 * family are folded into one ledger entry, and entries netting to zero are dropped unless they
 * belong to the starting-balance family. A running balance is then added in date order.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class SupplierRepository : Repository<Supplier>, ISupplierRepository
    {
        public async Task<SupplierLedgerResult> GetSupplierLedgerAsync(FilterModel model)
        {
            var startDate = model.StartDate.Date;
            // Adding one day to the end date makes the bound exclusive, so entries at any time on
            // the end day are still included.
            var endExclusive = model.EndDate.Date.AddDays(1);

            // Grouping by a constant lets both sums run in one query; with no earlier rows there
            // is no group, so the result is the default zero.
            var openingBalance = await _context.AccountDetails.AsNoTracking()
                .Where(ad => ad.AccountId == model.SupplierId && ad.Date < startDate)
                .GroupBy(_ => 1)
                .Select(g => g.Sum(x => x.Creditor) - g.Sum(x => x.Debtor))
                .FirstOrDefaultAsync();

            var rows = await _context.AccountDetails.AsNoTracking()
                .Where(ad => ad.AccountId == model.SupplierId
                          && ad.Date >= startDate
                          && ad.Date < endExclusive)
                .Select(ad => new
                {
                    ad.Id,
                    ad.Number,
                    ad.OperationNumber,
                    ad.OperationType,
                    ad.Date,
                    ad.Creditor,
                    ad.Debtor,
                    ad.Note
                })
                .ToListAsync();

            // A null operation number is treated as 0, so such rows merge with each other within a
            // family.
            var entries = rows
                .GroupBy(r => new { Number = r.OperationNumber ?? 0, Family = r.OperationType.ToFamily() })
                .Select(g =>
                {
                    var hasModify = g.Any(x => x.OperationType.IsModifyMarker());
                    var hasCancel = g.Any(x => x.OperationType.IsCancellationMarker());

                    var creditor = g.Sum(x => x.Creditor);
                    var debtor = g.Sum(x => x.Debtor);
                    // Besides an explicit cancellation marker, several rows that cancel out
                    // (credit 100, debit 100) also count as cancelled; a single zero row does not.
                    var isCancelled = hasCancel || (creditor - debtor == 0 && g.Count() > 1);

                    // The earliest row, ties broken by Number, supplies the entry's id and sort
                    // key, while the note comes from the latest row.
                    var head = g.OrderBy(x => x.Date).ThenBy(x => x.Number).First();
                    var note = g.OrderByDescending(x => x.Date).First().Note;

                    return new SupplierLedgerEntry
                    {
                        OperationNumber = g.Key.Number,
                        Family = g.Key.Family,
                        Date = g.Min(x => x.Date),
                        OperationId = head.Id,
                        SortNumber = head.Number,
                        Creditor = creditor,
                        Debtor = debtor,
                        WasModified = hasModify,
                        IsCancelled = isCancelled,
                        Note = note
                    };
                })
                .Where(e => (e.Creditor - e.Debtor) != 0 || e.Family == OperationFamily.StartedBalance)
                .OrderBy(e => e.Date).ThenBy(e => e.SortNumber)
                .ToList();

            var running = openingBalance;
            // Example: opening 500, then an entry with credit 200 and debit 50, gives a balance of
            // 650.
            foreach (var e in entries)
            {
                running += e.Creditor - e.Debtor;
                e.Balance = running;
            }

            return new SupplierLedgerResult
            {
                OpeningBalance = openingBalance,
                Entries = entries
            };
        }
    }
}
