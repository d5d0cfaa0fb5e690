/*
 * Builds a sales-invoice input line from an inventory row, choosing the starting measure unit by
 * invoice size. Each line starts with quantity 1, total and net equal to the unit price, and zero
 * reductions. Every unit of the item is offered as a selectable choice. IsSelectSmallInvoice reads
 * the app setting that decides which converter applies.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;

namespace IxdaLor.ERP.Wpf.Extentions.Converter
{
    static class InventoryDetailConverter
    {
        /// <summary>
        /// Prefers the first unit holding more than one piece and falls back to the single-piece
        /// unit. With piece (qty 1, price 2) and box (qty 12, price 20), the line starts as one box
        /// at 20.
        /// </summary>
        public static InputDetailGridRow ConvertToBigSaleInvoice(this InventoryDetailsGridRow inventoryRow)
        {
            var measureUnit = inventoryRow.MeasureUnits.ToList().Where(u => u.Quantity == 1).FirstOrDefault();

            var lastMeasureUnit = inventoryRow.MeasureUnits.ToList().Where(u => u.Quantity > 1).FirstOrDefault();

            // Requires at least one unit with quantity 1 or above 1, since the members of the
            // chosen unit are read below.
            lastMeasureUnit = lastMeasureUnit ?? measureUnit;

            return new InputDetailGridRow
            {
                Item = inventoryRow.Item,
                MeasureUnit = lastMeasureUnit.MeasureUnit,
                Quantity = 1,
                Price = lastMeasureUnit.Price,
                TotalPrice = lastMeasureUnit.Price,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = lastMeasureUnit.Price,
                MeasureUnites = inventoryRow.MeasureUnits.Select(ConvertToItemUnitsModel)
            };
        }

        /// <summary>
        /// Always starts on the unit with Quantity == 1, which must exist; with the same units this
        /// gives one piece at 2.
        /// </summary>
        public static InputDetailGridRow ConvertToSmallSaleInvoice(this InventoryDetailsGridRow inventoryRow)
        {
            var measureUnit = inventoryRow.MeasureUnits.ToList().Where(u => u.Quantity == 1).FirstOrDefault();

            return new InputDetailGridRow
            {
                Item = inventoryRow.Item,
                MeasureUnit = measureUnit.MeasureUnit,
                Quantity = 1,
                Price = measureUnit.Price,
                TotalPrice = measureUnit.Price,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = measureUnit.Price,
                MeasureUnites = inventoryRow.MeasureUnits.Select(ConvertToItemUnitsModel)
            };
        }

        /// <summary>
        /// Each read of this property returns a new delegate that maps a unit's key and name to Id
        /// and Name, keeping its quantity and price.
        /// </summary>
        public static Func<ItemMeasureUnitModel, ItemUnitsModel> ConvertToItemUnitsModel
                => model => new ItemUnitsModel
                {
                    Id = model.MeasureUnit.Key,
                    Name = model.MeasureUnit.Value,
                    PiceQuantity = model.Quantity,
                    Price = model.Price
                };


        /// <summary>
        /// True for the small-size layouts, standard and touch (the setting holds a SalesInvoiceViewType), so they take the per-piece path.
        /// </summary>
        public static bool IsSelectSmallInvoice()
            => IxdaLorApp.ERPSettingProperty.SalesInvoiceType == (int)Core.Models.Enums.SalesInvoiceViewType.SmallSizeInvoice ||
               IxdaLorApp.ERPSettingProperty.SalesInvoiceType == (int)Core.Models.Enums.SalesInvoiceViewType.SmallSizeTouchInvoice;
    }
}
