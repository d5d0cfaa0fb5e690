/*
 * Converts inventory detail and near-expiry item data in two stages: core output models become
 * grid rows, and grid rows become report dataset rows. The grid stage derives barcodes, a box
 * price and a box-and-piece breakdown of stock from the measure units. The report stage rounds
 * prices or turns dates into text. Each list method maps its items lazily through the matching
 * single-item method.
 */
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System.Collections.Generic;
using System.Linq;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace IxdaLor.ERP.Wpf.Extentions.InventoryDetails
{
    public static class InventoryDetailsExtensions
    {
        public static InventoryDetailsGridRow Grid(this OutputModel model)
        {
            // The piece barcode comes from the first unit whose Quantity is exactly 1, and the box
            // barcode from the first unit whose Quantity is above 1; each is null if no such unit
            // exists. The box price is the piece price times the box quantity, or 0 without a box,
            // so 1.5 × 12 gives 18. With a box unit, stock splits into whole boxes and leftover
            // pieces: quantity 27 with a box of 12 gives SizingBox 2 and SizingPiece 3. Without a
            // box unit, SizingPiece is the whole quantity and SizingBox is 0.
            return new InventoryDetailsGridRow
            {
                Id = model.Id,
                Item = model.Item,
                InventoryName = model.InventoryName,
                ItemExpiryDate = model.ItemExpiryDate is null ? null : model.ItemExpiryDate,
                MeasureUnits = model.MeasureUnits,
                PurchasePrice = model.PurchasePrice,
                PurchaseInvoiceDetailId = model.PurchaseInvoiceDetailId,
                PurchaseInvoiceNumber = model.PurchaseInvoiceNumber,
                PieceBarcode = model.MeasureUnits.Where(i => i.Quantity == 1).Select(i => i.Barcode).FirstOrDefault(),
                BoxBarcode = model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Barcode).FirstOrDefault(),
                PurchasePriceBoxSize = model.PurchasePrice * (model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() == null ? 0 : model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault().Quantity),
                SizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() > 1 ?
                    model.Quantity % model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() : model.Quantity,
                SizingBox = (int)(model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() > 1 ?
                    model.Quantity / (model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() > 0 ?
                        model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() : 1) : 0)
            };
        }
        public static IEnumerable<InventoryDetailsGridRow> ToGrid(this IEnumerable<OutputModel> purchaseInvoice)
         => purchaseInvoice.Select(i => i.Grid());

        public static InventoryDetailsOutputModel Reports(this InventoryDetailsGridRow model)
        {
            // Unwraps Item to its Value and rounds both prices to three decimals with
            // decimal.Round's default round-half-to-even rule, so 1.2345 becomes 1.234.
            return new InventoryDetailsOutputModel
            {
                Id = model.Id,
                Item = model.Item.Value,
                InventoryName = model.InventoryName,
                ItemExpiryDate = model.ItemExpiryDate is null ? null : model.ItemExpiryDate,
                MeasureUnits = model.MeasureUnits,
                PurchasePrice = decimal.Round(model.PurchasePrice, 3),
                BoxPurchasePrice = decimal.Round(model.PurchasePriceBoxSize, 3),
                SizingBox = model.SizingBox,
                SizingPiece = model.SizingPiece
            };
        }
        public static IEnumerable<InventoryDetailsOutputModel> ToReports(this IEnumerable<InventoryDetailsGridRow> items)
         => items.Select(i => i.Reports());

        public static ItemNearFinishGridRow ItemNearFinishGrid(this ItemNearFinishModel model)
        {
            return new ItemNearFinishGridRow
            {
                Name = model.Name,
                Quantity = model.Quantity,
                ExpiryDate = model.ExpiryDate is null ? null : model.ExpiryDate,
                TargetAccountName = model.TargetAccountName,
                MeasureUnit = model.MeasureUnit,
                Item = model.Item,
                PicePrice = model.PicePrice
            };
        }
        public static IEnumerable<ItemNearFinishGridRow> ToItemNearFinishGrid(this IEnumerable<ItemNearFinishModel> itemMovement)
        => itemMovement.Select(i => i.ItemNearFinishGrid());

        public static ItemNearFinishReport ItemNearFinishReport(this ItemNearFinishGridRow model)
        {
            // Report dates are text: the localized ReportValueNone string when there is no expiry,
            // otherwise the short date in the current culture.
            return new ItemNearFinishReport
            {
                Name = model.Name,
                Quantity = model.Quantity,
                ExpiryDate = model.ExpiryDate is null ? TranslationSource.Instance["ReportValueNone"] : model.ExpiryDate.Value.ToShortDateString(),
            };
        }
        public static IEnumerable<ItemNearFinishReport> ToItemNearFinishReport(this IEnumerable<ItemNearFinishGridRow> itemMovement)
        => itemMovement.Select(i => i.ItemNearFinishReport());

    }
}
