/*
 * Reads and queries purchase invoices from the EF Core database context on behalf of the
 * application layer, adding invoice-specific queries to the generic repository it extends. Lookups
 * load an invoice either with eager-loaded related entities or as a flat projection for display.
 * Numbering helpers derive the next invoice number from the current maximum, either across all
 * invoices or within one department. Pricing helpers read certified invoice lines and convert each
 * price to a per-base-unit price using the measure unit's quantity. Every method opens its own
 * query on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using System.Linq;
using System.Linq.Expressions;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.PurchaseInvoices;

public class PurchaseInvoiceRepository : Repository<PurchaseInvoice>, IPurchaseInvoiceRepository
{
    /// <summary>
    /// Kept alongside the base class so the methods can reach the typed invoice and detail sets
    /// directly.
    /// </summary>
    private readonly ERPDbContext _context;
    public PurchaseInvoiceRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// With includeRelated false, the base lookup is used; otherwise the invoice is loaded with its
    /// full graph, and the result is null when no invoice has the id.
    /// </summary>
    public async override Task<PurchaseInvoice> FindAsync(Guid id, bool includeRelated = false)
    {
        if (!includeRelated)
        {
            return await base.FindAsync(id, includeRelated);
        }

        // The details collection is included three times because each ThenInclude chain must
        // restart from the collection to reach a different branch: inventory details, the item,
        // and the item's movements.
        return await _context.PurchaseInvoices
            .Include(i => i.Currency)
            .Include(i => i.Inventory)
            .Include(i => i.PaymentAccount)
            .Include(i => i.TargetAccount)
            .Include(i => i.User)
            .Include(i => i.PurchaseExpenses)
            .Include(i => i.PurchaseInvoicedetails)
                .ThenInclude(i => i.InventoryDetails)
                    .ThenInclude(i => i.Item)
            .Include(i => i.PurchaseInvoicedetails)
                .ThenInclude(i => i.ItemMeasureUnit)
                    .ThenInclude(i => i.Item)
            .Include(i => i.PurchaseInvoicedetails)
                .ThenInclude(i => i.ItemMeasureUnit)
                    .ThenInclude(i => i.ItemMovements)
            .FirstOrDefaultAsync(i => i.Id == id);
    }

    /// <summary>
    /// Issues two queries, a count and then a max, so an empty table yields 0 instead of running
    /// Max over no rows.
    /// </summary>
    public async Task<int> GetLastInvoiceNumberAsync()
    {
        if (await _context.PurchaseInvoices.CountAsync() > 0)
        {
            return await _context.PurchaseInvoices.MaxAsync(i => i.Number);
        }
        else
        {
            return await Task.FromResult(0);
        }
    }

    public async Task<int> GetNextInvoiceNumberAsync()
    {
        // Casting Number to int? makes Max return null on an empty table instead of throwing. For
        // example, a maximum of 41 gives 42, and no invoices gives 1.
        var maxNumber = await _context.PurchaseInvoices
            .MaxAsync(i => (int?)i.Number);
        return (maxNumber ?? 0) + 1;
    }

    public async Task<int> GetNextInvoiceNumberForDepartmentAsync(Guid departmentId)
    {
        // IgnoreQueryFilters bypasses any global query filters configured on the context, so
        // invoices those filters would hide still count toward the department's maximum.
        var maxNumber = await _context.PurchaseInvoices
            .IgnoreQueryFilters()
            .Where(i => i.DepartmentId == departmentId)
            .MaxAsync(i => (int?)i.Number);
        return (maxNumber ?? 0) + 1;
    }

    /// <summary>
    /// Builds one filtered query and projects it through the caller's expression, so only the
    /// selected shape is read; rows come back ordered by invoice number.
    /// </summary>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<PurchaseInvoice, TResult>> target)
    {
        var query = _context.PurchaseInvoices
              .Include(p => p.TargetAccount)
              .Include(p => p.Currency)
              .Include(p => p.PaymentAccount)
              .Where(p => !p.IsDeleted)
              .OrderBy(p => p.Number)
              .AsQueryable();

        // A null or empty department list leaves the query unrestricted by department; invoices
        // with no department are excluded whenever a list is given.
        if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
        {
            List<Guid> ids = model.DepartmentIds.ToList();
            query = query.Where(p => p.DepartmentId != null && ids.Contains((Guid)p.DepartmentId));
        }

        if (model.Number == 0 && model.SupplierInvoiceNumber == null && model.TargetAccountName == null)
            query = query.Where(p => p.Date.Date >= model.DateFrom.Date);

        if (model.Number == 0 && model.SupplierInvoiceNumber == null && model.TargetAccountName == null)
            query = query.Where(p => p.Date.Date <= model.DateTo.Date);

        // Both the account name and the search text are lowercased, so the match is a
        // case-insensitive substring test.
        if (!string.IsNullOrEmpty(model.TargetAccountName))
            query = query.Where(p => p.TargetAccount.Name.ToLower().Contains(model.TargetAccountName.ToLower()));

        if (!string.IsNullOrEmpty(model.SupplierInvoiceNumber))
            query = query.Where(p => p.SupplierInvoiceNumber!.ToLower().Contains(model.SupplierInvoiceNumber.ToLower()));

        if (model.Number > 0)
            query = query.Where(p => p.Number == model.Number);

        // The enum's default value means "any classification" and adds no condition.
        if (model.Classification != default(InvoiceClassification))
            query = query.Where(p => p.Classification == model.Classification);

        // This flag always narrows the result one way or the other: it either excludes or only
        // includes invoices whose target account number is FirstPeriodProductos.
        if (!model.IsFirstProductos)
            query = query.Where(p => p.TargetAccount.Number != AccountsNumbers.FirstPeriodProductos);
        else
            query = query.Where(p => p.TargetAccount.Number == AccountsNumbers.FirstPeriodProductos);

        return await query.Select(target).ToListAsync();
    }

    /// <summary>
    /// Loads the invoice with each line's measure unit and item, and returns null when the id
    /// matches nothing.
    /// </summary>
    public async Task<PurchaseInvoice> GetPurchaseWithDetailsById(Guid id)
    {
        return await _context.PurchaseInvoices
            .Include(p => p.Currency)
            .Include(p => p.Inventory)
            .Include(p => p.User)
            .Include(p => p.PaymentAccount)
            .Include(p => p.TargetAccount)
            .Include(p => p.PurchaseInvoicedetails)
                .ThenInclude(p => p.ItemMeasureUnit)
                    .ThenInclude(p => p.MeasureUnit)
            .Include(p => p.PurchaseInvoicedetails)
                .ThenInclude(p => p.ItemMeasureUnit)
                    .ThenInclude(p => p.Item)
            .FirstOrDefaultAsync(p => p.Id == id);
    }

    /// <summary>
    /// Same graph as the id lookup, but keyed by invoice number, and takes the first match.
    /// </summary>
    public async Task<PurchaseInvoice> GetPurchaseWithDetailsByNumber(int number)
    {
        return await _context.PurchaseInvoices
            .Include(p => p.Currency)
            .Include(p => p.Inventory)
            .Include(p => p.User)
            .Include(p => p.PaymentAccount)
            .Include(p => p.TargetAccount)
            .Include(p => p.PurchaseInvoicedetails)
                .ThenInclude(p => p.ItemMeasureUnit)
                    .ThenInclude(p => p.MeasureUnit)
            .Include(p => p.PurchaseInvoicedetails)
                .ThenInclude(p => p.ItemMeasureUnit)
                    .ThenInclude(p => p.Item)
            .FirstOrDefaultAsync(p => p.Number == number);
    }

    /// <summary>
    /// Builds the whole output model in one SQL projection instead of loading entities, and returns
    /// null when no invoice has the id.
    /// </summary>
    public async Task<CustemExtendOutputModel> GetExtendPurchaseWithDetailsById(Guid id)
    {

        // Number is read through the first detail line, so an invoice with no lines gets 0 here.
        // TotelPrice adds the reduction back onto Totel. Barcode is the unit's default barcode, or
        // null if it has none. TotallItemPriceLiby is LibyPrice times Quantity; for example, 2.5 ×
        // 4 gives 10.
        return await _context.PurchaseInvoices
            .Where(p => p.Id == id)
            .Select(u => new CustemExtendOutputModel()
            {
                Id = u.Id,
                SupplierInvoiceNumber = u.SupplierInvoiceNumber,
                TargetAccount = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                {
                    Key = u.TargetAccount.Id,
                    Value = u.TargetAccount.Name,
                },
                Currency = new Core.Models.Currencies.OutputModel()
                {
                    Id = u.Currency.Id,
                    Name = u.Currency.Name,
                    Code = u.Currency.Code,
                    ExchangeRate = u.Currency.ExchangeRate,
                    IsEditable = u.Currency.IsEditable,
                },
                Number = u.PurchaseInvoicedetails.Where(pd => pd.PurchaseInvoiceId == id).Select(i => i.PurchaseInvoice.Number).FirstOrDefault(),
                PaymentAccount = new Core.Models.AccountingModels.AccountModels.CustomModel()
                {
                    Id = u.PaymentAccount.Id,
                    Name = u.PaymentAccount.Name,
                    Type = u.PaymentAccount.Type,
                },
                TotelPrice = u.Totel + u.TotelReduction,
                Date = u.Date,
                Type = u.Type,
                ExpectedArravalDate = u.ExpectedArravalDate,
                ExpectedExitDate = u.ExpectedExitDate,
                Inventory = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                {
                    Key = u.Inventory.Id,
                    Value = u.Inventory.Name,
                },
                Classification = u.Classification,
                Note = u.Note,
                PaidValue = u.PaidValue,
                ImagePath = u.ImagePath,
                SupplierInvoiceDate = u.SupplierInvoiceDate,
                TotelReduction = u.TotelReduction,
                TotelExpenses = u.TotelExpenses,
                PurchaseInvoicedetails = u.PurchaseInvoicedetails.Where(pd => pd.PurchaseInvoiceId == id).Select(i => new Core.Models.PurchaseInvoicedetails.CustemExtendOutputModel
                {
                    Id = i.Id,
                    Item = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                    {
                        Key = i.ItemMeasureUnit.Item.Id,
                        Value = i.ItemMeasureUnit.Item.Name,
                    },
                    MeasureUnit = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                    {
                        Key = i.ItemMeasureUnit.MeasureUnit.Id,
                        Value = i.ItemMeasureUnit.MeasureUnit.Name,
                    },
                    Barcode = i.ItemMeasureUnit.BarcodesV2.Where(C => C.IsDefault == true).Select(c => c.Value).FirstOrDefault(),
                    ExpiryDate = i.ExpiryDate,
                    Price = i.Price,
                    Quantity = i.Quantity,
                    TotelReduction = i.TotelReduction,
                    Reduction = i.Reduction,
                    Expenses = i.TotalExpenses,
                    LibyPrice = i.LibyPrice,
                    TotallItemPriceLiby = i.LibyPrice * i.Quantity,
                    SalePrice = i.ItemMeasureUnit.Price
                }
                ).ToList(),
                NewExchangeRate = u.NewExchangeRate,
                PurchaseExpenses = u.PurchaseExpenses.Where(pd => pd.PurchaseInvoiceId == id).Select(i => new Core.Models.PurchaseExpenses.OutputModel()
                {
                    Expense = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                    {
                        Key = i.Expense.Id,
                        Value = i.Expense.Account.Name,
                    },
                    Value = i.Value,

                }).ToList(),
                TotalPurchaseLiby = u.TotelLiby,
                Total = u.Totel,
                TotelExchangeExpenses = u.TotelExpenses,
                IsCertified=u.IsCertified,
            })
            .FirstOrDefaultAsync();

    }

    /// <summary>
    /// Sums the Liby total plus expenses over invoices still in port procedure.
    /// </summary>
    public async Task<decimal> GetTotalOfPortProcedurePurchaseInvoice()
    {
        // SumAsync over decimal values returns 0 when no invoice has the PortProcedure status.
        return await _context.PurchaseInvoices
            .Where(i => i.Status == InvoiceStatus.PortProcedure)
            .SumAsync(i => i.TotelLiby + i.TotelExpenses);
    }

    /// <summary>
    /// Returns false both when the detail has no inventory details and when no detail has that id,
    /// because FirstOrDefault yields the default bool.
    /// </summary>
    public Task<bool> HasInventoryDetails(Guid purchaseInvoiceDetailsId)
    {
        return _context.PurchaseInvoicedetails
            .Where(p => p.Id == purchaseInvoiceDetailsId)
            .Select(v => v.InventoryDetails.Any())
            .FirstOrDefaultAsync();
    }

    public Task<bool> IsExistAsync(int number)
    {
        return _context.PurchaseInvoices.AnyAsync(p => p.Number == number);
    }

    /// <summary>
    /// Excludes the invoice itself, so an invoice keeping its own number reports no clash; only
    /// another invoice with that number returns true.
    /// </summary>
    public Task<bool> IsExistAsync(Guid id, int number)
    {
        return _context.PurchaseInvoices.AnyAsync(p => p.Id != id && p.Number == number);
    }

    /// <summary>
    /// Counts as an open draft any uncertified invoice that targets the given suspense account and
    /// has at least one line for the item, whatever the line's measure unit.
    /// </summary>
    public Task<bool> HasOpenAutoDraftAsync(Guid itemId, Guid suspenseAccountId, CancellationToken cancellationToken = default)
    {
        return _context.PurchaseInvoices.AnyAsync(
            p => !p.IsCertified
                 && p.TargetAccountId == suspenseAccountId
                 && p.PurchaseInvoicedetails.Any(d => d.ItemMeasureUnit.ItemId == itemId),
            cancellationToken);
    }

    /// <summary>
    /// Returns the same uncertified suspense-account invoices, newest first, with the lines' items
    /// loaded.
    /// </summary>
    public async Task<IEnumerable<PurchaseInvoice>> GetAutoDraftsAsync(Guid suspenseAccountId, CancellationToken cancellationToken = default)
    {
        return await _context.PurchaseInvoices
            .Include(p => p.TargetAccount)
            .Include(p => p.Currency)
            .Include(p => p.Inventory)
            .Include(p => p.PurchaseInvoicedetails)
                .ThenInclude(d => d.ItemMeasureUnit)
                    .ThenInclude(m => m.Item)
            .Where(p => !p.IsCertified && p.TargetAccountId == suspenseAccountId)
            .OrderByDescending(p => p.Date)
            .ToListAsync(cancellationToken);
    }

    public async Task<decimal> GetLastPurchasePriceForItemAsync(Guid itemId, CancellationToken cancellationToken = default)
    {
        // Flattens certified invoice lines for the item and takes the one with the latest invoice
        // date. Units with zero quantity are filtered out so the division below cannot fail.
        var result = await _context.PurchaseInvoices
            .Where(p => p.IsCertified)
            .SelectMany(p => p.PurchaseInvoicedetails.Select(d => new
            {
                p.Date,
                d.ItemMeasureUnit.ItemId,
                UnitQty = d.ItemMeasureUnit.Quantity,
                d.Price
            }))
            .Where(x => x.ItemId == itemId && x.UnitQty > 0)
            .OrderByDescending(x => x.Date)
            .Select(x => new { x.Price, x.UnitQty })
            .FirstOrDefaultAsync(cancellationToken);

        // Converts the line price to a base-unit price; for example, 120 for a 12-piece unit gives
        // 10. Returns 0 when the item has no certified purchase.
        if (result is null) return 0;
        return result.UnitQty == 0 ? 0 : result.Price / result.UnitQty;
    }

    public async Task<decimal> GetAveragePurchasePriceForItemAsync(Guid itemId, CancellationToken cancellationToken = default)
    {
        // Loads every certified line for the item with positive unit and line quantities, then
        // computes a quantity-weighted average in memory.
        var records = await _context.PurchaseInvoices
            .Where(p => p.IsCertified)
            .SelectMany(p => p.PurchaseInvoicedetails.Select(d => new
            {
                d.ItemMeasureUnit.ItemId,
                UnitQty = d.ItemMeasureUnit.Quantity,
                d.Price,
                DetailQty = d.Quantity
            }))
            .Where(x => x.ItemId == itemId && x.UnitQty > 0 && x.DetailQty > 0)
            .Select(x => new { x.Price, x.UnitQty, x.DetailQty })
            .ToListAsync(cancellationToken);

        if (records.Count == 0) return 0;

        decimal totalBasePrice = 0;
        decimal totalBaseQty = 0;
        // Each line is weighted by its base quantity. For example, Price 120, UnitQty 12,
        // DetailQty 2 gives 24 units at 10, and Price 55, UnitQty 5, DetailQty 3 gives 15 units at
        // 11. The average is (240 + 165) / 39 ≈ 10.38.
        foreach (var r in records)
        {
            decimal baseQty = r.DetailQty * r.UnitQty;
            decimal baseUnitPrice = r.Price / r.UnitQty;
            totalBasePrice += baseUnitPrice * baseQty;
            totalBaseQty += baseQty;
        }
        return totalBaseQty == 0 ? 0 : totalBasePrice / totalBaseQty;
    }
    
    /// <summary>
    /// Returns true once the table holds 20 or more invoices, counted across all rows.
    /// </summary>
    public async Task<bool> IsMoreOneHandredAsync()
    {
        if (await _context.PurchaseInvoices.CountAsync() >= 20)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the earliest invoice date, found by ordering on Date and taking the first.
    /// </summary>
    public async Task<DateTime?> GetFirstInvoiceDateAsync()
    {
        return await _context.PurchaseInvoices
            .OrderBy(x => x.Date)
            .Select(x => x.Date)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Loads every invoice with its lines and expenses in one query, unfiltered and untracked-state
    /// unchanged, so the cost grows with the whole table.
    /// </summary>
    public async Task<List<PurchaseInvoice>> GetAllWithDetailsAsync()
    {
        return await _context.PurchaseInvoices
            .Include(p => p.PurchaseInvoicedetails)
            .Include(p => p.PurchaseExpenses)
            .ToListAsync();
    }
}
