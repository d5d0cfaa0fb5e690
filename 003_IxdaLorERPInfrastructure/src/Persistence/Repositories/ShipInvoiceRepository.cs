/*
 * Searches active sales invoices and returns them as flat rows with names pulled from related
 * records. SearchAsync builds a single EF Core query: a fixed status and date-range filter, then
 * optional port, ship and certification filters taken from the filter model, then an ordering and
 * a projection. The query runs only once, when ToListAsync is awaited.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.ShipChandling;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class ShipInvoiceRepository : Repository<SalesInvoice>, IShipInvoiceRepository
    {
        private readonly ERPDbContext _context;

        public ShipInvoiceRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<ShipInvoiceRow>> SearchAsync(ShipInvoiceFilterModel model, CancellationToken cancellationToken = default)
        {
            var start = model.StartDate.Date;
            // Moves the end to the last tick of its day, so an end value at 14:30 becomes
            // 23:59:59.9999999 of that same day.
            var end = model.EndDate.Date.AddDays(1).AddTicks(-1);

            // Only active invoices are searched; the range covers whole days, inclusive of both
            // ends.
            var q = _context.SalesInvoices.Where(i => i.Status == IxdaLor.ERP.Core.Models.Enums.SalesInvoice.SalesInvoiceStatus.Active && i.Date >= start && i.Date <= end);
            // Each optional filter applies only when its value is set, and all of them combine
            // with AND.
            if (model.PortId.HasValue)
            {
                var portId = model.PortId.Value;
                q = q.Where(i => i.PortId == portId);
            }
            if (model.ShipId.HasValue)
            {
                var shipId = model.ShipId.Value;
                q = q.Where(i => i.ShipId == shipId);
            }
            if (model.IsCertified.HasValue)
            {
                var certified = model.IsCertified.Value;
                q = q.Where(i => i.IsCertified == certified);
            }

            // Newest invoices come first, and invoices on the same date are ordered by descending
            // number. A missing ship, port or currency gives a null name. The invoice language
            // comes from the first customer whose account matches, or is the default when there is
            // none.
            return await q.OrderByDescending(i => i.Date).ThenByDescending(i => i.Number)
                .Select(i => new ShipInvoiceRow
                {
                    Id = i.Id,
                    Number = i.Number,
                    Date = i.Date,
                    IsCertified = i.IsCertified,
                    NetValue = i.NetValue,
                    CustomerName = i.TargetAccount.Name,
                    ShipId = i.ShipId,
                    ShipName = i.Ship != null ? i.Ship.Name : null,
                    PortId = i.PortId,
                    PortName = i.Port != null ? i.Port.Name : null,
                    CurrencyId = i.CurrencyId,
                    CurrencyName = i.Currency != null ? i.Currency.Name : null,
                    ExchangeRate = i.ExchangeRate,
                    BankReference = i.BankReference,
                    CustomerInvoiceLanguage = _context.Customers.Where(c => c.AccountId == i.TargetAccountId).Select(c => c.InvoiceLanguage).FirstOrDefault()
                })
                .ToListAsync(cancellationToken);
        }
    }
}
