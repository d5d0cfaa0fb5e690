/*
 * Reads recovered-purchase records through the Entity Framework Core context, for numbering,
 * searching, display, editing and existence checks. Numbering comes from the largest stored
 * Number. SearchAsync builds a query from the filter and projects each row with a caller-supplied
 * expression. Three methods load one record by Number or Id: a read-only summary, a tracked entity
 * graph with its lines, and an edit model that also carries each item's measure-unit choices.
 * Every method queries _context directly, and none keeps state between calls.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredPurchases
{
    public class RecoveredPurchaseRepository : Repository<RecoveredPurchase>, IRecoveredPurchaseRepository
    {

        /// <summary>
        /// The same context is also handed to the base repository, and every query in this class
        /// runs on its RecoveredPurchases set.
        /// </summary>
        private readonly ERPDbContext _context;

        public RecoveredPurchaseRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Counting first is needed because Max over an empty set of non-nullable ints throws, so
        /// an empty table yields 0. This costs two database round trips.
        /// </summary>
        public async Task<int> GetLastInvoiceumberAsync()
        {
            if ((await _context.RecoveredPurchases.CountAsync()) > 0)
                return await _context.RecoveredPurchases.MaxAsync(i => i.Number);
            else return await Task.FromResult(0);
        }

        public async Task<int> GetNextInvoiceNumberAsync()
        {
            // Casting to int? makes Max return null on an empty table instead of throwing, so the
            // first number is 1. If the highest stored number is 41, the result is 42.
            var lastNumber = await _context.RecoveredPurchases.MaxAsync(i => (int?)i.Number);
            return lastNumber.GetValueOrDefault() + 1;
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<RecoveredPurchase, TResult>> target)
        {
            var records = _context.RecoveredPurchases.Include(p => p.PurchaseInvoice).Include(p => p.User).AsQueryable();           

            // The department filter applies only to a non-empty list, and records whose
            // DepartmentId is null are excluded by it.
            if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
            {
                // Copying the ids to a list lets the Contains call translate to an SQL IN clause.
                var ids = model.DepartmentIds.ToList();
                records = records.Where(p => p.DepartmentId.HasValue && ids.Contains(p.DepartmentId.Value));
            }

            // The date range is used only when neither number is given, so a search by number
            // ignores the dates.
            if (model.Number == 0 && model.PurchaseInvoiceNumber == 0)
            {
                // Comparing the Date parts makes both ends whole days: a DateTo of the 3rd at
                // 09:00 still includes records from late on the 3rd.
                records = records.Where(p => p.Date.Date >= model.DateFrom.Date && p.Date.Date <= model.DateTo.Date);
            }

            if (model.Number > 0)
            {
                records = records.Where(p => p.Number == model.Number);
            }

            // When both numbers are positive, both filters apply together, so a record must match
            // both.
            if(model.PurchaseInvoiceNumber > 0)
            {
                records = records.Where(p => p.PurchaseInvoice.Number == model.PurchaseInvoiceNumber);
            }

            // The target runs inside the database query, so it must be translatable by the
            // provider.
            return await records.Select(target).ToListAsync();

        }

        /// <summary>
        /// Returns null when no record has the number, and each line's TotalPrice is Quantity times
        /// Price, for example 3 × 2.5 = 7.5.
        /// </summary>
        public async Task<ExtendOutputModel> GetRecoveredPurchaseWithDetailsByNumber(int number)
        {
            return  await _context.RecoveredPurchases
                .Where(p => p.Number == number)
                .Select(p => new ExtendOutputModel()
                {
                    Id = p.Id,
                    Number = p.Number,
                    Date = p.Date,
                    PurchaseInvoiceNumber = p.PurchaseInvoice.Number,
                    SupplierName = p.PurchaseInvoice.TargetAccount.Name,                    
                    TotelPrice = p.Totel,
                    UserName = p.User.Name,
                    RecoveredPurchaseDetails = p.RecoveredPurchaseDetails.Select(d => new Core.Models.RecoveredPurchaseDetails.OutputModel() {                  
                        ItemName = d.ItemMeasureUnit.Item.Name,
                        MeasureUnitName = d.ItemMeasureUnit.MeasureUnit.Name,                        
                        Price = d.Price,
                        Quantity = d.Quantity,
                        TotalPrice = d.Quantity * d.Price,
                }).ToList()
                }).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns the tracked entity with its invoice, its detail lines and each line's
        /// ItemMeasureUnit loaded, or null when the Id is not found.
        /// </summary>
        public async Task<RecoveredPurchase> GetCompleteRecoveredPurchaseAsync(Guid id)
        {
            return await _context.RecoveredPurchases
                .Where(p => p.Id == id)
                .Include(p => p.PurchaseInvoice)
                .Include(p => p.RecoveredPurchaseDetails)
                .ThenInclude(d => d.ItemMeasureUnit)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// A missing payment account becomes Guid.Empty with an empty name, and a missing invoice
        /// detail link becomes Guid.Empty. MeasureUnites lists every unit of the line's item, each
        /// with its first default barcode, or null if none.
        /// </summary>
        public  async Task<OutputEditModel> GetRecoveredPurchaseForEditAsync(Guid id)
        {
            return await _context.RecoveredPurchases
                .Where(p => p.Id == id)
                .Select(p => new OutputEditModel()
                {
                    Id = p.Id,
                    PurchaseInvoiceId = p.PurchaseInvoiceId,
                    Number = p.Number,
                    PurchaseInvoiceNumber = p.PurchaseInvoice.Number,
                    Date = p.Date,
                    TotelPrice = p.Totel,
                    PaidValue = p.PaidValue,
                    UserName = p.User.Name,                    
                    SupplierName = p.PurchaseInvoice.TargetAccount.Name,
                    PaymentAccount = new Core.Shared.KeyValuePair() { Key = p.PaymentAccountId ?? Guid.Empty, Value = p.PaymentAccountId != null ? p.PaymentAccount.Name : string.Empty },
                    RecoveredPurchaseDetails = p.RecoveredPurchaseDetails.Select(d => new Core.Models.RecoveredPurchaseDetails.OutputEditModel()
                    {
                        Id = d.Id,
                        PurchaseInvoiceDetailId = d.PurchaseInvoiceDetailId ?? Guid.Empty,
                        Item = new Core.Shared.KeyValuePair() { Key = d.ItemMeasureUnit.ItemId, Value = d.ItemMeasureUnit.Item.Name },
                        MeasureUnit = new Core.Shared.KeyValuePair() { Key = d.ItemMeasureUnit.MeasureUnit.Id, Value = d.ItemMeasureUnit.MeasureUnit.Name },
                        Price = d.Price,                        
                        Quantity = d.Quantity,
                        TotalPrice = d.Quantity * d.Price,
                        MeasureUnites = d.ItemMeasureUnit.Item.ItemMeasureUnits.Select(c => new Core.Models.ItemComponent.Item.ItemUnitsModel()
                    {
                        Id = c.MeasureUnit.Id,
                        Barcode = c.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                        Name = c.MeasureUnit.Name,
                        PiceQuantity = c.Quantity,
                        Price = c.Price,
                    })                        
                    }).ToList()
                }).FirstOrDefaultAsync();
        }

        /// <summary>
        /// True when any recovered purchase already uses the number.
        /// </summary>
        public Task<bool> IsExistAsync(int number)
        {
            return _context.RecoveredPurchases.AnyAsync(p => p.Number == number);
        }
    }
}
