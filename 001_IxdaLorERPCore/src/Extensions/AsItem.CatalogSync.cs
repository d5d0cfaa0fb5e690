/*
 * Turns an item entity into a catalog sync row through one expression tree that a LINQ provider
 * can translate as a whole. The caller supplies the inventory-detail query, and its rows are the
 * only source for stock quantity and expiry data. The unit with quantity 1 and the lowest Id is
 * the base unit, and it supplies the barcode, the purchase price and the three prices. Units with
 * quantity above 1 count as packaging and are ranked by ascending quantity. Category fields follow
 * the item's category upward through at most two parent links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {
        // Inline projection for CatalogSyncItemModel (projects on SQL)
        public static System.Linq.Expressions.Expression<Func<Entities.ItemComponent.Item, CatalogSyncItemModel>> CatalogSyncModel(IQueryable<Entities.InventoryDetails.InventoryDetail> sellable)
        {          
            // For measure units with quantities 1, 6 and 24, the base unit is the quantity-1 unit.
            // The 6 unit is the first packaging, so UnitsPerPack is 6 and UnitSellPrice is its
            // price. The 24 unit is the second packaging, reached through Skip(1), and also gives
            // SecondPackagingBarcode. Casting to decimal? lets the stock Sum be null on an empty
            // set, so it falls back to 0. ExpiryDate is the earliest non-null expiry date. It is
            // null when none exists, and then HasExpiry is false. An ItemNumber of 0 yields a null
            // Sku.
            return i => new CatalogSyncItemModel
            {
                Item = new Shared.KeyValuePair { 
                    Key = i.Id,
                    Value = i.Name,
                },
                IsDeleted = i.IsDeleted,
                Sku = i.ItemNumber == 0? null: i.ItemNumber.ToString(),
                Barcode = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).SelectMany(mu => mu.BarcodesV2).Where(b => b.IsDefault).Select( b => b.Value).FirstOrDefault(),
                StockQuantity = sellable.Where(d => d.ItemId == i.Id).Sum(d => (decimal?)d.AvailableQuantity) ?? 0,
                MinStockThreshold = i.MinimumQuantity,
                PurchasePrice = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => mu.LastPurchasePrice).FirstOrDefault(),
                Price = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => mu.Price).FirstOrDefault(),
                Price2 = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => mu.SecondPrice).FirstOrDefault(),
                Price3 = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => mu.ThirdPrice).FirstOrDefault(),

                HasPackaging = i.ItemMeasureUnits.Any(mu => mu.Quantity > 1),
                // Units per pack
                //here pack is not about kg that have more than one unit (quantity), it's about packaging
                UnitsPerPack = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => (int?)mu.Quantity).FirstOrDefault(),
                PiecePrice = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => (decimal?)mu.Price).FirstOrDefault(),
                UnitSellPrice = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => (decimal?)mu.Price).FirstOrDefault(),
                BaseUnit = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).OrderBy(mu => mu.Id).Select(mu => new Shared.KeyValuePair{
                    Key = mu.MeasureUnit.Id,
                    Value = mu.MeasureUnit.Name,
                }).FirstOrDefault(),
                FirstPackagingUnit = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => new Shared.KeyValuePair{
                    Key = mu.MeasureUnit.Id,
                    Value = mu.MeasureUnit.Name,
                }).FirstOrDefault(),
                FirstPackagingQuantity = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => (int?)mu.Quantity).FirstOrDefault(),
                SecondPackagingUnit = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Skip(1).Select(mu => new Shared.KeyValuePair{
                    Key = mu.MeasureUnit.Id,
                    Value = mu.MeasureUnit.Name,
                }).FirstOrDefault(),
                SecondPackagingQuantity = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Skip(1).Select(mu => (int?)mu.Quantity).FirstOrDefault(),
                SecondPackagingBarcode = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Skip(1).SelectMany(mu => mu.BarcodesV2).Where(b => b.IsDefault).Select( b => b.Value).FirstOrDefault(),
                HasExpiry = sellable.Any(d => d.ItemId == i.Id && d.ItemExpiryDate != null),
                ExpiryDate = sellable.Where(d => d.ItemId == i.Id && d.ItemExpiryDate != null).Min(d => d.ItemExpiryDate),              
                ExpiryAlertDays = i.NumberAlarmDays,

                AlertOnPurchase = i.AlertInPurchase,
                AlertOnSale = i.AlertInSales,

                // hierarchy paths
                Category1 = new Shared.KeyValuePair { Key = i.Category.Id, Value = i.Category.Name },
                // root or within a segment, the closest one to the Category1 I call it cat2
                Category2 = (i.Category.Parent == null) ? null : new Shared.KeyValuePair { Key = i.Category.Parent.Id, Value = i.Category.Parent.Name },
                // the top one I call it cat3
                Category3 = (i.Category.Parent == null || i.Category.Parent.Parent == null) ? null : new Shared.KeyValuePair { Key = i.Category.Parent.Parent.Id, Value = i.Category.Parent.Parent.Name },
                // Image flag           
                HasImage = i.Image != null,
            };
        }

    }
}
