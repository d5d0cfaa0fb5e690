/*
 * Builds expression-tree projections that turn Item entities, and in one case an ItemMeasureUnit,
 * into the output models used for item lists, barcode printing, purchase, sales and import
 * screens. Each projection is a static property whose getter builds a new expression on every
 * read, so callers can pass it to a queryable Select or compile it. The To... extension methods do
 * the compiling and then run the result on items already in memory. Several projections call
 * ToKeyValuePair inside their bodies for the item's id and name. Most of them pick a measure
 * unit's barcode the same way: the Value of the first BarcodesV2 entry flagged IsDefault, or null
 * when no entry is flagged.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemGroups;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {
        /// <summary>
        /// Flat copy of the item's own fields, plus the unit list from AsItemMeasureUnit.ToModel.
        /// CategoryName reads u.Category.Name, so the Category navigation must be loaded when this
        /// is compiled and run in memory, or the access throws.
        /// </summary>
        public static Expression<Func<Item, OutputModel>> Modellist
        {
            get
            {
                return u =>
                 new OutputModel
                 {
                     Id = u.Id,
                     Name = u.Name,
                     BoxesBalaita = u.BoxesBalaita,
                     Boxescontainer20 = u.Boxescontainer20,
                     Boxescontainer40 = u.Boxescontainer40,
                     Country = u.Country,
                     Image = u.Image,
                     MinimumQuantity = u.MinimumQuantity,
                     Sizelevel = u.Sizelevel,
                     Tariff = u.Tariff,
                     Weightbox = u.Weightbox,
                     ItemNumber = u.ItemNumber,
                     ItemMeagerUnit = AsItemMeasureUnit.ToModel(u.ItemMeasureUnits),
                     CategoryId = u.CategoryId,
                     CategoryName = u.Category.Name,
                     NumberAlarmDays = u.NumberAlarmDays,
                     AlertInPurchase = u.AlertInPurchase,
                     AlertInSales = u.AlertInSales,
                     IsSizing = u.IsSizing,
                 };
            }

        }
        /// <summary>
        /// Reading Modellist builds a fresh expression tree, and Compile then turns it into a
        /// delegate, on every call.
        /// </summary>
        public static OutputModel ToModellist(this Item item) => Modellist.Compile()(item);
        /// <summary>
        /// Calls ToModellist once per item, so a list of 100 items compiles the expression 100
        /// times. Input order is kept, and an empty collection gives an empty list.
        /// </summary>
        public static List<OutputModel> ToModelslist(this ICollection<Item> items) => items.Select(i => i.ToModellist()).ToList();

        /// <summary>
        /// Yields one barcode per entry that AsItemMeasureUnit.ToModel returns, in the order that
        /// method produces.
        /// </summary>
        public static Expression<Func<Item, BarcodOutputModel>> BarcodeModel
        {
            get
            {
                return u =>
                 new BarcodOutputModel
                 {
                     Barcodes = AsItemMeasureUnit.ToModel(u.ItemMeasureUnits).Select(i => i.Barcode).ToList(),
                     ItemName = u.Name,
                     IsSizing = u.IsSizing,
                 };
            }

        }
        /// <summary>
        /// Compiles BarcodeModel on each call, the same way ToModellist does.
        /// </summary>
        public static BarcodOutputModel ToBarcodeModel(this Item item) => BarcodeModel.Compile()(item);

        /// <summary>
        /// Works like BarcodeModel, but pairs each barcode with its unit's Price, turned into text
        /// with ToString.
        /// </summary>
        public static Expression<Func<Item, BarcodOutputWPriceModel>> BarcodeModelWithPrice
        {
            get
            {
                return u =>
                 new BarcodOutputWPriceModel
                 {
                     ItemName = u.Name,
                     IsSizing = u.IsSizing,
                     Barcodes = AsItemMeasureUnit.ToModel(u.ItemMeasureUnits).Select(i => new CostomBarcodModel { Barcode = i.Barcode, Price = i.Price.ToString() }).ToList(),
                 };
            }

        }
        public static BarcodOutputWPriceModel ToBarcodeModelWithPrice(this Item item) => BarcodeModelWithPrice.Compile()(item);

        /// <summary>
        /// The id-and-name pair that the other projections reuse through ToKeyValuePair.
        /// </summary>
        public static Expression<Func<Item, Shared.KeyValuePair>> KeyValuePair
        {
            get
            {
                return g =>
                 new Shared.KeyValuePair
                 {
                     Key = g.Id,
                     Value = g.Name,
                 };
            }
        }
        /// <summary>
        /// Inside the other expressions this remains a method call node. Each time it runs, it
        /// compiles KeyValuePair again.
        /// </summary>
        public static Shared.KeyValuePair ToKeyValuePair(this Item item) => KeyValuePair.Compile()(item);
        /// <summary>
        /// Takes any IEnumerable, not just a collection, and materialises the result into a list in
        /// input order.
        /// </summary>
        public static ICollection<Shared.KeyValuePair> ToKeyValuePairs(this IEnumerable<Item> item) => item.Select(b => b.ToKeyValuePair()).ToList();

        /// <summary>
        /// Barcodes follows the stored order of ItemMeasureUnits, while ItemMeasureUnit is sorted
        /// by unit name. The two lists can therefore differ in order. For example, with units
        /// stored as Piece then Box, Barcodes is [Piece's, Box's] and ItemMeasureUnit is [Box,
        /// Piece]. The keys here are the ItemMeasureUnit ids (i.Id).
        /// </summary>
        public static Expression<Func<Item, PurchaseItemModel>> PurchaseBarcodeModel
        {
            get
            {
                return u =>
                 new PurchaseItemModel
                 {
                     Item = u.ToKeyValuePair(),
                     IsSizing = u.IsSizing,
                     Barcodes = u.ItemMeasureUnits.Select(i => i.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()).ToList(),
                     ItemMeasureUnit = u.ItemMeasureUnits.OrderBy(i=> i.MeasureUnit.Name).Select(i => new Shared.KeyValuePair
                     {
                         Key = i.Id,
                         Value = i.MeasureUnit.Name
                     }).ToList()
                 };
            }
        }
        /// <summary>
        /// Same default-barcode rule as PurchaseBarcodeModel, without the measure-unit list. A unit
        /// with no default barcode adds a null entry.
        /// </summary>
        public static Expression<Func<Item, ItemGroupItemModel>> ItemGroupItemModel
        {
            get
            {
                return u =>
                 new ItemGroupItemModel
                 {
                     Item = u.ToKeyValuePair(),
                     Barcodes = u.ItemMeasureUnits.Select(i => i.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()).ToList(),
                     IsSizing = u.IsSizing
                 };
            }
        }
        /// <summary>
        /// BoxSizeQuantity is the Quantity of the first unit whose Quantity exceeds 1, or the
        /// type's default when none does. For example, quantities 1, 12, 24 give 12, and quantities
        /// that are all 1 give zero for a numeric type. Each unit entry carries the MeasureUnit id,
        /// not the ItemMeasureUnit id.
        /// </summary>
        public static Expression<Func<Item, SalesModel>> SalesModel
        {
            get
            {
                return item =>
                 new SalesModel
                 {
                     Item = item.ToKeyValuePair(),
                     IsAlertInSale = item.AlertInSales,
                     BoxSizeQuantity = item.ItemMeasureUnits.Where(mu => mu.Quantity > 1).Select(mu => mu.Quantity).FirstOrDefault(),
                     MeasureUnites = item.ItemMeasureUnits
                        .Select(itemUnit => new ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                            Price = itemUnit.Price,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                            PiceQuantity = itemUnit.Quantity,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Differs from SalesModel only in BoxSizeQuantity. It takes the first Quantity above 1
        /// only when more than one unit has a Quantity above 1; otherwise it is 1. For example, 1,
        /// 12, 24 give 12, while 1, 12 give 1 and all-1 units give 1. The result depends on the
        /// stored unit order.
        /// </summary>
        public static Expression<Func<Item, SalesModel>> NewSalesModel
        {
            get
            {
                return item =>
                 new SalesModel
                 {
                     Item = item.ToKeyValuePair(),
                     IsAlertInSale = item.AlertInSales,
                     BoxSizeQuantity = item.ItemMeasureUnits.Where(mu => mu.Quantity > 1).Count() > 1 ?
                     item.ItemMeasureUnits.Where(mu => mu.Quantity > 1).Select(mu => mu.Quantity).FirstOrDefault() : 1,
                     MeasureUnites = item.ItemMeasureUnits
                        .Select(itemUnit => new ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Id carries the same value as Item.Key, and Number comes from ItemNumber. Each unit is
        /// keyed by MeasureUnit.Id and keeps its Quantity under that name, unlike the
        /// ItemUnitsModel projections, which use PiceQuantity.
        /// </summary>
        public static Expression<Func<Item, ImportModel>> AlsahlImportModel
        {
            get
            {
                return item =>
                 new ImportModel
                 {
                     Item = item.ToKeyValuePair(),
                     Id= item.Id,
                     Number= item.ItemNumber,
                     MeasureUnites = item.ItemMeasureUnits
                        .Select(itemUnit => new ItemUnitsImportModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                            Price = itemUnit.Price,
                            Quantity = itemUnit.Quantity,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Uses the same per-unit shape as the ItemUnitsModel property and the inner selector of
        /// SalesModel, adding the item's ItemNumber.
        /// </summary>
        public static Expression<Func<Item, MeasureUnitWQuntityImportModel>> ImportModel
        {
            get
            {
                return item =>
                 new MeasureUnitWQuntityImportModel
                 {
                     Item = item.ToKeyValuePair(),
                     ItemNumber = item.ItemNumber,
                     ItemMeasureUnit = item.ItemMeasureUnits
                        .Select(itemUnit => new ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Unlike PurchaseBarcodeModel, the keys here are MeasureUnit ids and the units keep their
        /// stored order. No barcodes or IsSizing are set.
        /// </summary>
        public static Expression<Func<Item, PurchaseItemModel>> PurchaseItemModel
        {
            get
            {
                return item =>
                 new PurchaseItemModel
                 {
                     Item = item.ToKeyValuePair(),
                     ItemMeasureUnit = item.ItemMeasureUnits
                        .Select(itemUnit => new Shared.KeyValuePair
                        {
                            Key = itemUnit.MeasureUnit.Id,
                            Value = itemUnit.MeasureUnit.Name,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Carries each unit's Quantity and its three prices, but no barcode. The unit is given as
        /// a MeasureUnit id-and-name pair.
        /// </summary>
        public static Expression<Func<Item, MeasureUnitWQuntityModel>> MeasureUnitWQuntityModel
        {
            get
            {
                return item =>
                 new MeasureUnitWQuntityModel
                 {
                     AlertInPurchase = item.AlertInPurchase,
                     Item = item.ToKeyValuePair(),
                     ItemMeasureUnit = item.ItemMeasureUnits
                        .Select(itemUnit => new Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                        {
                            MeasureUnit = new Shared.KeyValuePair
                            {
                                Key = itemUnit.MeasureUnit.Id,
                                Value = itemUnit.MeasureUnit.Name,
                            },
                            Quantity = itemUnit.Quantity,
                            Price = itemUnit.Price,
                            SecondPrice=itemUnit.SecondPrice,
                            ThirdPrice=itemUnit.ThirdPrice,
                        }).ToList()
                 };
            }
        }
        /// <summary>
        /// Reads item.OrigenNumber.Name, so that navigation must be loaded for in-memory use. Each
        /// unit's Quantity fills both QuantityOfBox and Quantity, and Price fills both SalsePrice
        /// and Price. The item's Locker value is repeated on every unit entry.
        /// </summary>
        public static Expression<Func<Item, MeasureUnitWQuntityModelCostom>> MeasureUnitWQuntityModelCostom
        {
            get
            {
                return item =>
                 new MeasureUnitWQuntityModelCostom
                 {
                     Item = item.ToKeyValuePair(),
                     AlertInPurchase = item.AlertInPurchase,
                     IsSizing = item.IsSizing,
                     OrigenNumber = item.OrigenNumber.Name,
                     ItemMeasureUnit = item.ItemMeasureUnits
                        .Select(itemUnit => new Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitCostom
                        {
                            MeasureUnit = new Models.ItemComponent.MeasureUnit.MeasureUnitModel
                            {
                                MeasureUnit = new Shared.KeyValuePair
                                {
                                    Key = itemUnit.MeasureUnit.Id,
                                    Value = itemUnit.MeasureUnit.Name,
                                },
                                Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = itemUnit.Quantity,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                            },
                            Quantity = itemUnit.Quantity,
                            Price = itemUnit.Price,
                            LastPurchasePrice = itemUnit.LastPurchasePrice,
                            Locker = item.Locker
                        }).ToList(),
                     ItemSize = item.ItemSize,
                     ItemColor = item.ItemColor,
                 };
            }
        }
        /// <summary>
        /// Projects only the item's name, for queries that need a list of names.
        /// </summary>
        public static Expression<Func<Item, string>> StringNameModel
        {
            get
            {
                return item =>
                 item.Name;
            }
        }
        /// <summary>
        /// Single-unit version of the per-unit selector used inside SalesModel, NewSalesModel and
        /// ImportModel. It follows the same field mapping and default-barcode rule.
        /// </summary>
        public static Expression<Func<ItemMeasureUnit, ItemUnitsModel>> ItemUnitsModel
        {
            get
            {
                return itemUnit =>
                         new ItemUnitsModel
                         {
                             Id = itemUnit.MeasureUnit.Id,
                             Name = itemUnit.MeasureUnit.Name,
                             Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()!,
                             Price = itemUnit.Price,
                             PiceQuantity = itemUnit.Quantity,
                             SecondPrice = itemUnit.SecondPrice,
                             ThirdPrice = itemUnit.ThirdPrice,
                         };
            }
        }
        /// <summary>
        /// Returns a deferred sequence. The expression is built and compiled once per element, and
        /// this happens again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<ItemUnitsModel> ToItemUnitsModel(this ICollection<ItemMeasureUnit> measureUnits) => measureUnits.Select(m => ItemUnitsModel.Compile()(m));


    }
}
