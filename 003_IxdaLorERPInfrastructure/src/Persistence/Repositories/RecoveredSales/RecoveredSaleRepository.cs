using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.RecoveredSales;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Extensions.SalesInvoiceDetails;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredSales
{
    /// <summary>
    /// Sales returns, written after RecoveredPurchaseRepository: numbering, search and the views
    /// the return screens load.
    /// </summary>
    public class RecoveredSaleRepository : Repository<RecoveredSale>, IRecoveredSaleRepository
    {
        private readonly ERPDbContext _context;

        public RecoveredSaleRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// The number the next return takes: one more than the highest, or 1 on an empty table.
        /// </summary>
        public async Task<int> GetMaxNumber()
        {
            var lastNumber = await _context.RecoveredSales.MaxAsync(r => (int?)r.Number);
            return lastNumber.GetValueOrDefault() + 1;
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<RecoveredSale, TResult>> target)
        {
            var records = _context.RecoveredSales.Include(r => r.SalesInvoice).Include(r => r.User).AsQueryable();

            // A department list narrows to those departments; a single department only to itself.
            if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
            {
                var ids = model.DepartmentIds.ToList();
                records = records.Where(r => r.DepartmentId.HasValue && ids.Contains(r.DepartmentId.Value));
            }
            else if (model.DepartmentId.HasValue)
            {
                records = records.Where(r => r.DepartmentId == model.DepartmentId);
            }

            // As for purchase returns, a number search ignores the dates; both ends are whole days.
            if (model.RecoveredSalesInvoiceNumber == 0 && model.SalesInvoiceNumber == 0)
            {
                records = records.Where(r => r.Date.Date >= model.StartDate.Date && r.Date.Date <= model.EndDate.Date);
            }

            if (model.RecoveredSalesInvoiceNumber > 0)
            {
                records = records.Where(r => r.Number == model.RecoveredSalesInvoiceNumber);
            }

            if (model.SalesInvoiceNumber > 0)
            {
                records = records.Where(r => r.SalesInvoice.Number == model.SalesInvoiceNumber);
            }

            return await records.OrderByDescending(r => r.Date).ThenByDescending(r => r.Number).Select(target).ToListAsync();
        }

        /// <summary>
        /// Null when no return has this number.
        /// </summary>
        public async Task<ExtendOutputModel> GetRecoveredSalesWithDetailsByNumber(int number)
        {
            return await _context.RecoveredSales
                .Where(r => r.Number == number)
                .Select(r => new ExtendOutputModel
                {
                    Id = r.Id,
                    Number = r.Number,
                    SalesInvoiceNumber = r.SalesInvoice.Number,
                    Total = r.Total,
                    Date = r.Date,
                    UserName = r.User.Name,
                    TargetAccount = r.SalesInvoice.TargetAccount.Name,
                    PaymentAccountId = r.PaymentAccountId ?? Guid.Empty,
                    PaidValue = r.PaidValue,
                    RecoveredSalesDetails = r.RecoveredSaleDetails.Select(d => new Core.Models.RecoveredSalesDetails.OutputModel
                    {
                        Id = d.Id,
                        Item = d.ItemMeasureUnit.Item.Name,
                        MeasureUnit = d.ItemMeasureUnit.MeasureUnit.Name,
                        Price = d.Price,
                        Quantity = d.Quantity,
                        TotalPrice = d.TotalPrice
                    }).ToList()
                }).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The edit view: the return, its lines, and the lines of its sales invoice that can be
        /// returned; null when the id is unknown.
        /// </summary>
        public async Task<OutputEditModel> GetRecoveredSalesWithDetailsAsync(Guid id)
        {
            var model = await _context.RecoveredSales
                .Where(r => r.Id == id)
                .Select(r => new OutputEditModel
                {
                    Id = r.Id,
                    SalesInvoiceId = r.SalesInvoiceId,
                    Number = r.Number,
                    SalesInvoiceNumber = r.SalesInvoice.Number,
                    Total = r.Total,
                    Date = r.Date,
                    UserName = r.User.Name,
                    TargetAccount = r.SalesInvoice.TargetAccount.Name,
                    PaymentAccount = r.PaymentAccountId != null
                        ? new Core.Shared.KeyValuePair { Key = r.PaymentAccountId.Value, Value = r.PaymentAccount!.Name }
                        : null,
                    PaidValue = r.PaidValue,
                    RecoveredSalesDetails = r.RecoveredSaleDetails.Select(d => new Core.Models.RecoveredSalesDetails.OutputEditModel
                    {
                        Id = d.Id,
                        SalesInvoiceId = r.SalesInvoiceId,
                        // A return line names its unit, not its invoice line: it returns the invoice line
                        // of the same item, the one in the same unit first when the item has several.
                        SalesDetailId = r.SalesInvoice.SalesInvoiceDetails
                            .Where(sd => sd.ItemMeasureUnit.ItemId == d.ItemMeasureUnit.ItemId)
                            .OrderBy(sd => sd.ItemMeasureUnitId == d.ItemMeasureUnitId ? 0 : 1)
                            .Select(sd => sd.Id)
                            .FirstOrDefault(),
                        Item = new Core.Shared.KeyValuePair { Key = d.ItemMeasureUnit.ItemId, Value = d.ItemMeasureUnit.Item.Name },
                        MeasureUnit = new Core.Shared.KeyValuePair { Key = d.ItemMeasureUnit.MeasureUnit.Id, Value = d.ItemMeasureUnit.MeasureUnit.Name },
                        Quantity = d.Quantity,
                        Price = d.Price,
                        TotalPrice = d.TotalPrice,
                        MeasureUnites = d.ItemMeasureUnit.Item.ItemMeasureUnits.Select(mu => new Core.Models.ItemComponent.Item.ItemUnitsModel
                        {
                            Id = mu.MeasureUnit.Id,
                            Name = mu.MeasureUnit.Name,
                            Barcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                            PiceQuantity = mu.Quantity,
                            Price = mu.Price
                        }).ToList()
                    }).ToList()
                }).FirstOrDefaultAsync();

            if (model != null)
            {
                model.SalesDetails = await _context.SalesInvoiceDetails
                    .Where(sd => sd.SalesInvoiceId == model.SalesInvoiceId)
                    .Select(AsSalesInvoiceDetail.RecoveredModel)
                    .ToListAsync();
            }

            return model;
        }

        /// <summary>
        /// Matches on return number only, across all departments.
        /// </summary>
        public Task<bool> IsExistAsync(int number)
        {
            return _context.RecoveredSales.AnyAsync(r => r.Number == number);
        }

        /// <summary>
        /// Loads the tracked return with its sales invoice, lines and each line's unit for
        /// updating; null when the id is unknown.
        /// </summary>
        public async Task<RecoveredSale?> GetCompleteRecoveredSalesInvoiceAsync(Guid id)
        {
            return await _context.RecoveredSales
                .Where(r => r.Id == id)
                .Include(r => r.SalesInvoice)
                .Include(r => r.RecoveredSaleDetails)
                .ThenInclude(d => d.ItemMeasureUnit)
                .FirstOrDefaultAsync();
        }
    }
}
