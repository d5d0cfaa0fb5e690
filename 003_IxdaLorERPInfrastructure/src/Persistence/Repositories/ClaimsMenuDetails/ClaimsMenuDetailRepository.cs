/*
 * Reads and numbers claims-menu detail rows through the ERPDbContext. It can list one claims
 * menu's details with supplier balance and last exchange-voucher date, give the next detail
 * number, and load one detail with its menu and supplier account. It can also filter details by
 * supplier or purchase-invoice number with a projection chosen by the caller.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using IxdaLor.ERP.Core.Models.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using OutputModel = IxdaLor.ERP.Core.Models.ClaimsMenuDetails.OutputModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ClaimsMenuDetails;
public class ClaimsMenuDetailRepository : Repository<ClaimsMenuDetail>, IClaimsMenuDetailRepository
{
    private readonly ERPDbContext _context;

    public ClaimsMenuDetailRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// SupplierBalance sums Debtor minus Creditor over every entry of the supplier account, so
    /// entries (100, 0) and (0, 30) give 70. LastExchangeVoucherDate sorts exchange-voucher entries
    /// by date and takes the last, which is the latest date, or the fixed placeholder text when
    /// there are none.
    /// </summary>
    public async Task<List<OutputModel>> GetDetailsByClaimsMenusId(Guid claimsMenuId)
    {
        return await _context.ClaimsMenuDetails.Include(x => x.ClaimsMenu).Include(u => u.SupplierAccount).Where(i => i.ClaimsMenuId == claimsMenuId).Select(i => new OutputModel
        {
            Id = i.Id,
            Number = i.Number,
            ClaimsMenu = new()
            {
                Key = i.ClaimsMenuId,
                Value = i.ClaimsMenu.Number.ToString()
            },
            SupplierAccount = new()
            {
                Key = i.SupplierAccountId,
                Value = i.SupplierAccount.Name
            },
            SupplierBalance = i.SupplierAccount.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor),
            LastExchangeVoucherDate = i.SupplierAccount.AccountDetails.Where(ad => ad.OperationType == OperationType.ExchangeVoucher).OrderBy(ad => ad.Date).Select(ad => ad.Date.ToShortDateString()).DefaultIfEmpty("لا يوجد").LastOrDefault(),
            Value = i.Value,
            Status = i.Status
        }).OrderBy(i => i.Number).ToListAsync();
    }

    /// <summary>
    /// The next number is the highest existing Number plus one, so existing numbers 3 and 7 give 8
    /// and gaps are not refilled. An empty table gives 1.
    /// </summary>
    public async Task<int> GetLastClaimsMenuDetailNumberAsync()
    {
        if (await _context.ClaimsMenuDetails.CountAsync() > 0)
            return await _context.ClaimsMenuDetails.MaxAsync(i => i.Number) + 1;
        return await Task.FromResult(1);
    }

    /// <summary>
    /// With includeRelated set, the detail comes back with its ClaimsMenu and SupplierAccount
    /// loaded, or null when no row has that id. Otherwise the base lookup handles it.
    /// </summary>
    public override Task<ClaimsMenuDetail> FindAsync(Guid id, bool includeRelated = false)
    {
        if (includeRelated)
        {
            return _context.ClaimsMenuDetails.Include(x => x.ClaimsMenu).Include(a => a.SupplierAccount).Where(a => a.Id == id).FirstOrDefaultAsync();
        }
        return base.FindAsync(id, includeRelated);
    }

    /// <summary>
    /// The filters combine with AND and each is skipped when unset. The supplier filter compares
    /// trimmed text with the account name or the supplier number, so " 12 " matches supplier 12.
    /// The invoice filter applies only above zero and matches any target account purchase with that
    /// number.
    /// </summary>
    public async Task<List<TResult>> SearchAcync<TResult>(FilterModel model, Expression<Func<ClaimsMenuDetail, TResult>> target)
    {
        var query = _context.ClaimsMenuDetails.Include(x => x.ClaimsMenu).Include(C => C.SupplierAccount).Include(C => C.SupplierAccount.TargetAccountPurchases).Include(C => C.SupplierAccount.Supplier).AsNoTracking().Distinct();

        if (!string.IsNullOrWhiteSpace(model.SupplierNumberOrName))
            query = query.Where(a => a.SupplierAccount.Name.Trim() == model.SupplierNumberOrName.Trim() || a.SupplierAccount.Supplier.Number.ToString().Trim() == model.SupplierNumberOrName.ToString().Trim()).Distinct();

        if (model.SupplierInvoiceNumber > 0)
        {
            query = query.Where(a => a.SupplierAccount.TargetAccountPurchases.Any(s => s.Number == model.SupplierInvoiceNumber)).Distinct();
        }

        return await query.Select(target).ToListAsync();
    }
}
