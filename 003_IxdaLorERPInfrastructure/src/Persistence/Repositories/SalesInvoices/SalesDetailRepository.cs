/*
 * Reads and shapes sales invoice detail lines through EF Core, extending the generic
 * Repository<SalesInvoiceDetail> with queries over the ERPDbContext. Single-line loads are
 * tracked. They bring the measure unit and the detail's locations with their inventory details,
 * and the locations are sorted by OrderNumber after loading. Projection queries run untracked and
 * let the caller supply the result shape. The daily sales report and the invoice export first load
 * the matching rows, then group them and compute their figures in memory. Removing locations only
 * marks them as deleted in the shared context; nothing here calls SaveChanges, so the caller must
 * save for the removal to reach the database.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.SalesInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.SalesInvoices
{
    public class SalesDetailRepository : Repository<SalesInvoiceDetail>, ISalesDetailRepository
    {
        /// <summary>
        /// Same context instance that is handed to the base class, kept here so the queries below
        /// can reach the DbSets directly.
        /// </summary>
        private readonly ERPDbContext _context;
        public SalesDetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// With includeRelated false the base lookup answers. Otherwise one query loads the line
        /// with its measure unit and its locations, plus each location's inventory detail, and
        /// returns null when no line has the id.
        /// </summary>
        public async override Task<SalesInvoiceDetail> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
            {
                return await base.FindAsync(id, includeRelated: includeRelated);
            }
            var model = await _context.SalesInvoiceDetails.Include(sd => sd.ItemMeasureUnit)
                                                          .Include(sd => sd.SalesDetailLocations)
                                                          .ThenInclude(dl => dl.InventoryDetail)
                                                          .Where(sd => sd.Id == id)
                                                          .FirstOrDefaultAsync();
            // Include gives the locations no order, so they are re-sorted in memory and the
            // collection is replaced by the sorted list; locations loaded with OrderNumber 3, 1, 2
            // come back as 1, 2, 3.
            if (model != null)
                model.SalesDetailLocations = model.SalesDetailLocations.OrderBy(dl => dl.OrderNumber).ToList();
            return model;
        }

        /// <summary>
        /// Finds the line of one invoice that sells one item measure unit. It is loaded and sorted
        /// the same way as FindAsync with related data, and returns null when the invoice has no
        /// such line.
        /// </summary>
        public async Task<SalesInvoiceDetail> GetByInvoiceIdAndItemMeasureUnitIdAsync(Guid salesInvoiceId, Guid itemMeasureUnitId)
        {
            var model = await _context.SalesInvoiceDetails.Include(sd => sd.ItemMeasureUnit)
                                                          .Include(sd => sd.SalesDetailLocations)
                                                          .ThenInclude(dl => dl.InventoryDetail)
                                                          .Where(sd => sd.SalesInvoiceId == salesInvoiceId && sd.ItemMeasureUnitId == itemMeasureUnitId)
                                                          .FirstOrDefaultAsync();
            if (model != null)
                model.SalesDetailLocations = model.SalesDetailLocations.OrderBy(dl => dl.OrderNumber).ToList();
            return model;
        }

        /// <summary>
        /// target is translated by EF Core into the SQL query, so it may use only expressions the
        /// provider can translate. Results are untracked, so changes made to returned entities are
        /// not saved.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetByInvoiceIdAsync<TResult>(Guid invoiceId, Expression<Func<SalesInvoiceDetail, TResult>> target)
        {
            return await _context.SalesInvoiceDetails
                .AsNoTracking()
                .Include(sd => sd.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
                .Include(sd => sd.ItemMeasureUnit)
                .ThenInclude(im => im.MeasureUnit)
                .Where(sd => sd.SalesInvoiceId == invoiceId)
                .Select(target)
                .ToListAsync();
        }

        /// <summary>
        /// Filters through the SalesInvoice navigation, so the join to the invoice happens in the
        /// database; an unknown number yields an empty list, not null.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetByInvoiceNumberAsync<TResult>(int invoiceNumber, Expression<Func<SalesInvoiceDetail, TResult>> target)
        {
            return await _context.SalesInvoiceDetails.AsNoTracking()
                                                 .Where(sd => sd.SalesInvoice.Number == invoiceNumber)
                                                 .Select(target)
                                                 .ToListAsync();
        }

        /// <summary>
        /// Builds one report row per item sold in the date range, optionally limited to a set of
        /// departments.
        /// </summary>
        public async Task<IEnumerable<DailySalesReportModel>> GetDailySalesReportAsync(FilterModel model)
        {
            // Comparing only date parts makes both ends whole, inclusive days: an EndDate at 09:00
            // still admits an invoice from 18:00 on that day.
            var salesInvoices = _context.SalesInvoiceDetails.Where(sd => sd.SalesInvoice.Date.Date >= model.StartDate.Date
                                                               && sd.SalesInvoice.Date.Date <= model.EndDate.Date);
            // A null or empty DepartmentIds means no department filter. With a filter, invoices
            // that have no department are left out.
            if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
            {
                // Copied into a local list so the query captures a plain list for Contains.
                var ids = model.DepartmentIds.ToList();
                salesInvoices = salesInvoices.Where(sd => sd.SalesInvoice.DepartmentId.HasValue && ids.Contains(sd.SalesInvoice.DepartmentId.Value));
            }
            // The query runs here and is sorted by item name in SQL; grouping happens in memory on
            // the loaded Item objects and keeps the name order. The query is tracked, so lines of
            // the same item resolve to one Item instance, which the grouping key relies on unless
            // Item defines its own equality.
            var salesInvoicesList = (await salesInvoices.Include(sd => sd.ItemMeasureUnit.Item.ItemMeasureUnits)
                                                               .Include(sd => sd.ItemMeasureUnit)
                                                               .Include(sd => sd.ItemMeasureUnit.BarcodesV2)
                                                               .Include(c => c.ItemMeasureUnit.Item.InventoryDetails)
                                                               .OrderBy(sd => sd.ItemMeasureUnit.Item.Name)
                                                               .ToListAsync())
                                                               .GroupBy(sd => sd.ItemMeasureUnit.Item);
            // ItemBarcode is the default barcode of the first line's unit, or empty.
            // BoxSizeQuantity is the piece count of the first unit holding more than one piece, or
            // 0 if there is none. AllSalesQuantity counts pieces: 2 boxes of 12 plus 5 single
            // pieces give 29. SalesValue sums NetValue. AvailableQuantity sums inventory with no
            // expiry date or an expiry after today, so stock expiring today is excluded. It is
            // read from the first line, since every line in the group shares the item.
            return salesInvoicesList.Select(sd => new DailySalesReportModel
            {
                ItemNumber = sd.Key.ItemNumber,
                ItemBarcode = sd.Select(a => a.ItemMeasureUnit.BarcodesV2.FirstOrDefault(b => b.IsDefault))
                                .Select(b => b != null ? b.Value : string.Empty)
                                .FirstOrDefault() ?? string.Empty,
                ItemName = sd.Key.Name,
                BoxSizeQuantity = sd.Key.ItemMeasureUnits.Where(mu => mu.Quantity > 1)
                                    .Select(mu => mu.Quantity)
                                    .FirstOrDefault(),
                AllSalesQuantity = sd.Sum(s => s.Quantity * s.ItemMeasureUnit.Quantity),
                SalesValue = sd.Sum(s => s.NetValue),
                AvailableQuantity = sd.Select(s => s.ItemMeasureUnit.Item.InventoryDetails
                                                    .Where(c => !c.ItemExpiryDate.HasValue ||
                                                                c.ItemExpiryDate.Value.Date > DateTime.Now.Date)
                                                    .Sum(id => id.AvailableQuantity))
                                      .FirstOrDefault(),
            }).ToList();
        }

        /// <summary>
        /// Only marks the given locations as Deleted in the context; they leave the database when
        /// the caller saves the context.
        /// </summary>
        public async Task RemoveSalesDetailLocations(List<SalesDetailLocation> salesDetailLocations)
        {
            _context.SalesDetailLocation.RemoveRange(salesDetailLocations);
            // Awaiting the completed task only lets the method fit its async signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds export rows for one invoice. Lines whose unit holds exactly one piece fill the
        /// piece fields (Pice, First, PurchasePrice, PieceDiscount, SellingPricePiece); units
        /// holding more fill the box fields (Box, Second, PurchaseBox). Each field takes the first
        /// matching line in the group and stays 0 or null when there is none. IsSizing is true when
        /// the group has more than one line. Discount is Reduction plus InvoicePercentageReduction,
        /// and the selling price is Price plus 30%. Price 10 with discounts 1 and 1 gives profit 13
        /// / 8 * 100 - 100 = 62.5; a discounted price of 0 or less gives 0.
        /// </summary>
        public async Task<IEnumerable<SaleDetailExportModel>> GetByInvoiceIdAsync(Guid invoiceId)
        {
            // Untracked but with identity resolution, so lines for the same item share one Item
            // instance, which the grouping below keys on. The item, category, all units, barcodes
            // and locations of the whole invoice are loaded before grouping.
            var detailData = await _context.SalesInvoiceDetails
                .AsNoTrackingWithIdentityResolution()
                .Include(sd => sd.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
                .ThenInclude(i => i.Category)
                .Include(sd => sd.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
                .ThenInclude(i => i.ItemMeasureUnits)
                .Include(sd => sd.ItemMeasureUnit.BarcodesV2)
                .Include(sd => sd.ItemMeasureUnit.MeasureUnit)
                .Include(sd => sd.SalesDetailLocations)
                .ThenInclude(dl => dl.InventoryDetail)
                .Where(sd => sd.SalesInvoiceId == invoiceId)
                .ToListAsync();

            // Groups by item and per-piece price. The price is divided by the unit's piece count,
            // with 0 treated as 1 to avoid dividing by zero, then rounded to 3 decimals. A box of
            // 12 at 24 and a piece at 2 both key as 2.000 and merge into one row with both piece
            // and box fields. A piece of the same item at 2.5 forms its own row. ExpiryDate is the
            // latest expiry across the group's locations, or null when none has one.
            return detailData
                .GroupBy(sd => new
                {
                    sd.ItemMeasureUnit.Item,
                    Price = decimal.Round(sd.Price / (sd.ItemMeasureUnit.Quantity == 0 ? 1 : sd.ItemMeasureUnit.Quantity), 3),
                })
                .Select(g => new SaleDetailExportModel
                {
                    ItemId = g.Key.Item.Id,
                    ItemNumber = g.Key.Item.ItemNumber,
                    ItemBarcode = g.Select(sd => sd.ItemMeasureUnit.BarcodesV2.FirstOrDefault(b => b.IsDefault))
                                   .Select(b => b != null ? b.Value : string.Empty)
                                   .FirstOrDefault(),
                    PiceQuantity = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                    .Select(sd => sd.Quantity)
                                    .FirstOrDefault(),
                    PicePrice = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                 .Select(sd => sd.Price)
                                 .FirstOrDefault(),
                    BoxQuantity = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                   .Select(sd => sd.Quantity)
                                   .FirstOrDefault(),
                    BoxPrice = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                .Select(sd => sd.Price)
                                .FirstOrDefault(),
                    ExpiryDate = g.SelectMany(sd => sd.SalesDetailLocations.Select(dl => dl.InventoryDetail.ItemExpiryDate)).Max(),
                    Name = g.Key.Item.Name,
                    Country = g.Key.Item.Country,
                    Weightbox = g.Key.Item.Weightbox,
                    Boxescontainer20 = g.Key.Item.Boxescontainer20,
                    Boxescontainer40 = g.Key.Item.Boxescontainer40,
                    Tariff = g.Key.Item.Tariff,
                    MinimumQuantity = g.Key.Item.MinimumQuantity,
                    BoxesBalaita = g.Key.Item.BoxesBalaita,
                    CategoryName = g.Select(sd => sd.ItemMeasureUnit.Item.Category.Name).FirstOrDefault(),
                    FirstMeasureUnit = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                        .Select(sd => sd.ItemMeasureUnit.MeasureUnit.Name)
                                        .FirstOrDefault(),
                    FirstPrice = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                  .Select(sd => sd.Price)
                                  .FirstOrDefault(),
                    FirstQuantity = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                     .Select(sd => sd.Quantity)
                                     .FirstOrDefault(),
                    FirstBarcode = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                   .Select(sd => sd.ItemMeasureUnit.BarcodesV2.FirstOrDefault(b => b.IsDefault))
                                   .Select(b => b?.Value)
                                   .FirstOrDefault(),
                    SecondMeasureUnit = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                         .Select(sd => sd.ItemMeasureUnit.MeasureUnit.Name)
                                         .FirstOrDefault(),
                    SecondPrice = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                   .Select(sd => sd.Price)
                                   .FirstOrDefault(),
                    SecondQuantity = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                      .Select(sd => sd.Quantity)
                                      .FirstOrDefault(),
                    SecondBarcode = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                     .Select(sd => sd.ItemMeasureUnit.BarcodesV2.FirstOrDefault(b => b.IsDefault))
                                     .Select(b => b?.Value)
                                     .FirstOrDefault(),
                    Index = g.Key.Item.ItemNumber,
                    IsSizing = g.Count() > 1,
                    PurchaseBox = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                   .Select(sd => sd.Price)
                                   .FirstOrDefault(),
                    PurchasePrice = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                     .Select(sd => sd.Price)
                                     .FirstOrDefault(),
                    PieceDiscount = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                     .Select(sd => sd.Reduction + sd.InvoicePercentageReduction)
                                     .FirstOrDefault(),
                    BoxDiscount = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                   .Select(sd => sd.Reduction + sd.InvoicePercentageReduction)
                                   .FirstOrDefault(),
                    PurchasePriceWithDiscount = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                                 .Select(sd => sd.Price - (sd.Reduction + sd.InvoicePercentageReduction))
                                                 .FirstOrDefault(),
                    PurchaseBoxWithDiscount = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                               .Select(sd => sd.Price - (sd.Reduction + sd.InvoicePercentageReduction))
                                               .FirstOrDefault(),
                    SellingPricePiece = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                         .Select(sd => (sd.Price * 0.30m) + sd.Price)
                                         .FirstOrDefault(),
                    SellingPriceBox = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                       .Select(sd => (sd.Price * 0.30m) + sd.Price)
                                       .FirstOrDefault(),
                    ProfitPercentagePiece = g.Where(sd => sd.ItemMeasureUnit.Quantity == 1)
                                    .Select(sd => (sd.Price - (sd.Reduction + sd.InvoicePercentageReduction)) <= 0
                                                  ? 0
                                                  : ((sd.Price * 0.30m + sd.Price) / (sd.Price - (sd.Reduction + sd.InvoicePercentageReduction)) * 100) - 100)
                                    .FirstOrDefault(),
                    ProfitPercentageBox = g.Where(sd => sd.ItemMeasureUnit.Quantity > 1)
                                     .Select(sd => (sd.Price - (sd.Reduction + sd.InvoicePercentageReduction)) <= 0
                                                   ? 0
                                                   : ((sd.Price * 0.30m + sd.Price) / (sd.Price - (sd.Reduction + sd.InvoicePercentageReduction)) * 100) - 100)
                                     .FirstOrDefault()
                })
                .ToList();
        }

    }
}
