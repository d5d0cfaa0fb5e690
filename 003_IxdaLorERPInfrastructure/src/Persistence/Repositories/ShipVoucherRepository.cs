/*
 * Lists ship sales vouchers that are not cancelled and whose date falls within an inclusive day
 * range, optionally limited to one currency. Results come newest first and are projected into flat
 * rows that carry the target account and currency names.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public class ShipVoucherRepository(ERPDbContext context) : Repository<Voucher>(context), IShipVoucherRepository
{
    private readonly ERPDbContext _context = context;

    public async Task<IEnumerable<ShipVoucherRow>> SearchAsync(ShipVoucherFilterModel model, CancellationToken cancellationToken = default)
    {
        var start = model.StartDate.Date;
        // The end is pushed to the last tick of the end day, so a voucher dated at any time that
        // day is included; an end of 14:30 becomes 23:59:59.9999999 on the same day.
        var end = model.EndDate.Date.AddDays(1).AddTicks(-1);

        var query = _context.Vouchers
            .Where(v => v.Type == VoucherType.ShipSales
                     && !v.IsCancel
                     && v.Date >= start
                     && v.Date <= end);

        if (model.CurrencyId.HasValue)
        {
            // The value is copied into a local, so the query filters on a plain value instead of
            // the nullable property.
            var currencyId = model.CurrencyId.Value;
            query = query.Where(v => v.CurrencyId == currencyId);
        }

        return await query
            .OrderByDescending(v => v.Date)
            .ThenByDescending(v => v.Number)
            .Select(v => new ShipVoucherRow
            {
                Id = v.Id,
                Number = v.Number,
                Date = v.Date,
                Value = v.Value,
                TargetAccountName = v.TargetAccount.Name,
                CurrencyId = v.CurrencyId,
                CurrencyName = v.Currency != null ? v.Currency.Name : null,
                ExchangeRate = v.ExchangeRate,
                ForeignValue = v.ForeignValue
            })
            .ToListAsync(cancellationToken);
    }
}
