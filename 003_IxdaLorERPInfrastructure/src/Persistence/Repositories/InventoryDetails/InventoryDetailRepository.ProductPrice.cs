/*
 * Builds a stock valuation per product from inventory batches that still hold stock, splitting
 * each product's quantity into whole boxes and loose pieces and pricing both. The batch list is
 * loaded once, and the grouping and arithmetic then run in memory. The calculation type only
 * chooses the unit price: an average over the batches for FromOldestDateToNewestDate, otherwise
 * the price of the batch with the newest purchase invoice date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Models.Employee;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.PagedResult;
using IxdaLor.ERP.Core.Models.Sales;
using IxdaLor.ERP.Core.Models.Stores;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        public async Task<IEnumerable<InventoriesPriceModel>> GetProductPriceAsync(CalculationType calculationType)
        {
            var result = new List<InventoriesPriceModel>();

            // Batches with zero or negative stock are dropped so they do not affect a product's
            // sum or price. The includes load the invoice date and the measure units that the
            // grouping below reads.
            var query = _context.InventoryDetails
                .AsNoTracking()
                .Where(i => i.AvailableQuantity > 0)
                .Include(i => i.PurchaseInvoicedetail.PurchaseInvoice)
                .Include(i => i.Item)
                .ThenInclude(i => i.ItemMeasureUnits);

            var inventoryDetails = await query.ToListAsync();

            // Any calculation type other than FromOldestDateToNewestDate falls through to the
            // newest-invoice pricing in the else branch.
            if (calculationType == CalculationType.FromOldestDateToNewestDate)
            {
                result = inventoryDetails.GroupBy(r => r.Item)
                    .Select(select =>
                    {
                        // A product counts as boxed when it has a measure unit with Quantity above
                        // 1. The first such unit supplies the box size in data, which is only
                        // dereferenced when isBox is true.
                        bool isBox = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1) != null;

                        decimal availableQuantity = select.Sum(s => s.AvailableQuantity).TrimDecimal();

                        var data = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1)?.Quantity;

                        // This is a plain average per batch, not weighted by quantity. Batches
                        // priced 10 (100 units) and 20 (1 unit) give 15.000.
                        decimal purchasePrice = Math.Round(select.Sum(s => s.PurchasePrice) / select.Count(), 3);

                        // Pieces are the remainder after whole boxes, so 25 units with a box of 12
                        // leave 1 piece. A product without a box unit keeps its whole quantity
                        // here.
                        decimal piecesQuantity = (isBox ? availableQuantity % data.Value : availableQuantity).TrimDecimal();

                        // Only whole boxes are counted, so 25 with a box of 12 gives 2 boxes, and
                        // 24 gives 2 as well.
                        decimal boxQuantity = (isBox ? Math.Floor(availableQuantity / data.Value) : 0).TrimDecimal();

                        // Totals reuse the rounded unit price. With 2 boxes of 12 at 1.5,
                        // TotalBoxPrice is 2 × 12 × 1.5 = 36.000, and the 1 loose piece adds a
                        // TotalPicesPrice of 1.500. Unboxed products get 0 for both box fields.
                        return new InventoriesPriceModel()
                        {
                            ProductId = select.Key.Id,
                            ProductName = select.Key.Name,
                            PicesQuantity = piecesQuantity,
                            BoxQuantity = boxQuantity,
                            PicesPrice = purchasePrice,
                            BoxPrice = Math.Round(isBox ? purchasePrice * data.Value : .000M, 3),
                            TotalPicesPrice = Math.Round(piecesQuantity * purchasePrice, 3),
                            TotalBoxPrice = isBox ? Math.Round((boxQuantity * data.Value) * purchasePrice, 3) : .000M,
                        };
                    }).ToList();
            }
            else
            {
                result = inventoryDetails.GroupBy(r => r.Item)
                                   .Select(select =>
                                   {
                                       bool isBox = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1) != null;

                                       decimal availableQuantity = select.Sum(s => s.AvailableQuantity).TrimDecimal();

                                       var data = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1)?.Quantity;

                                       // Batches without an invoice detail or invoice sort as
                                       // DateTime.MinValue, so their price is used only when no
                                       // batch in the group has a date. OrderByDescending is
                                       // stable, so on equal dates the batch listed first wins.
                                       decimal purchasePrice = Math.Round(select.OrderByDescending(s => s.PurchaseInvoicedetail == null || s.PurchaseInvoicedetail.PurchaseInvoice == null ? DateTime.MinValue : s.PurchaseInvoicedetail?.PurchaseInvoice.Date).FirstOrDefault()?.PurchasePrice ?? .0M, 3);

                                       decimal piecesQuantity = (isBox ? availableQuantity % data.Value : availableQuantity).TrimDecimal();

                                       decimal boxQuantity = (isBox ? Math.Floor(availableQuantity / data.Value) : .0M).TrimDecimal();

                                       return new InventoriesPriceModel()
                                       {
                                           ProductId = select.Key.Id,
                                           ProductName = select.Key.Name,
                                           PicesQuantity = piecesQuantity,
                                           BoxQuantity = boxQuantity,
                                           PicesPrice = purchasePrice,
                                           BoxPrice = Math.Round(isBox ? purchasePrice * data.Value : .000M, 3),
                                           TotalPicesPrice = Math.Round(piecesQuantity * purchasePrice, 3),
                                           TotalBoxPrice = isBox ? Math.Round((boxQuantity * data.Value) * purchasePrice, 3) : .000M,
                                       };
                                   }).ToList();
            }

            // With no stocked batches the list is empty.
            return result;
        }

        public async Task<decimal> GetProductPriceAsync(Guid productId)
        {
            // Per product, this sums the stocked quantity, takes the first box size above 1, and
            // takes the price of the newest-dated batch, as in the listing above, but filtered to
            // one product and translated to a database query.
            var query = await _context.InventoryDetails
                .Where(i => i.ItemId == productId && i.AvailableQuantity > 0)
                .GroupBy(r => r.Item)
                .Select(select => new
                {
                    ProductId = select.Key.Id,
                    AvailableQuantity = select.Sum(s => s.AvailableQuantity),
                    MeasurementQuantity = select.FirstOrDefault(u => u.Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1) != null).Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1).Quantity,
                    PurchasePrice = Math.Round(select.OrderByDescending(s => s.PurchaseInvoicedetail == null || s.PurchaseInvoicedetail.PurchaseInvoice == null ? DateTime.MinValue : s.PurchaseInvoicedetail.PurchaseInvoice.Date).FirstOrDefault().PurchasePrice, 3),
                }).ToListAsync();

            return .0M;
        }
    }
}
