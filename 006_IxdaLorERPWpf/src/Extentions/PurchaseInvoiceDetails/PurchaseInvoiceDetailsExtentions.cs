/*
 * Maps purchase-invoice-detail core models onto the WPF row types used by detail grids, purchase
 * invoice rows and first-product rows. Each single-item method builds one row. The plural
 * companions project a sequence: ToCustomGrids and ToOutputModel do so lazily, while the two
 * ToOutputExtend methods collect into a List. The invoice-row builders compute amounts instead of
 * copying them: the item total is Price times Quantity, and Net subtracts both reductions and adds
 * expenses.
 */
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails
{
    public static class PurchaseInvoiceDetailsExtentions
    {
        public static PurchaseDetailGridrow ToCustomGrid(this CustomOutputModel model)
        {
            return new()
            {
                Item = model.Item,
                MeasureUnit = model.MeasureUnit,
                Price= model.Price,
                Quantity = model.Quantity.TrimDecimal(),
                MeasureUnits = model.MeasureUnits,
                TotelPrice= model.TotelPrice,
                PurchaseInvoiceDetailId = model.Id,
                PurchaseInvoiceId = model.PurchaseInvoiceId,
                TotelPriceLiby = model.TotelPriceLiby
            };
        }
        public static IEnumerable<PurchaseDetailGridrow> ToCustomGrids(this IEnumerable<CustomOutputModel> models) =>
        models.Select(m => m.ToCustomGrid());


        /// <summary>
        /// Only names are available for Item and MeasureUnit, so these pairs set Value and leave
        /// Key unset; PurchaseInvoiceDetailsId is not assigned here.
        /// </summary>
        public static PurchaseInvoiceDetailsRow OutputModel(this OutputModel model)
        {
            return new PurchaseInvoiceDetailsRow
            {
                Item = new KeyValuePair { Value = model.ItemName },
                Price = model.Price,
                Quantity = model.Quantity,
                ExpiryDate = model.ExpiryDate,
                MeasureUnit = new KeyValuePair { Value = model.MeasureUnitName },
                Expenses = model.TotalExpenses,
                TotelSingelReduction = model.TotelReduction,
                TotallItemPrice = model.Price * model.Quantity,
                Reduction = model.Reduction,
                Net = model.Price *  model.Quantity - (model.TotelReduction + model.Reduction) + model.TotalExpenses,
                TotallItemPriceLiby = model.TotallItemPriceLiby,
                PriceLiby = model.PriceLiby,
                Barcode = model.Barcode,
                MeasureUnitSalsePrice = model.MeasureUnitSalsePrice,
                IsSizing = model.IsSizing
            };
        }

        public static IEnumerable<PurchaseInvoiceDetailsRow> ToOutputModel(this IEnumerable<OutputModel> models) =>
         models.Select(m => m.OutputModel());


        /// <summary>
        /// Unlike OutputModel, this copies the full Item and MeasureUnit pairs and the detail id.
        /// It displays the trimmed Quantity but uses the untrimmed model.Quantity for
        /// TotallItemPrice and Net, so the totals keep full precision.
        /// </summary>
        public static PurchaseInvoiceDetailsRow OutputExtendModel(this CustemExtendOutputModel model)
        {
            return new PurchaseInvoiceDetailsRow
            {
                Item = model.Item,
                Price = model.Price,
                Quantity = model.Quantity.TrimDecimal(),
                ExpiryDate = model.ExpiryDate,
                MeasureUnit = model.MeasureUnit,
                Expenses = model.Expenses,
                TotelSingelReduction =  model.TotelReduction,
                TotallItemPrice = model.Price * model.Quantity,
                Reduction = model.Reduction,
                Net = model.Price * model.Quantity - (model.TotelReduction + model.Reduction) + model.Expenses,
                TotallItemPriceLiby = model.TotallItemPriceLiby,
                PriceLiby = model.LibyPrice,
                PurchaseInvoiceDetailsId = model.Id,
                Barcode = model.Barcode,
                IsSizing = model.IsSizing,
            };
        }

        public static ICollection<PurchaseInvoiceDetailsRow> ToOutputExtendModel(this IEnumerable<CustemExtendOutputModel> models) =>
         models.Select(m => m.OutputExtendModel()).ToList();

        /// <summary>
        /// Copies only the fields a first-product row needs; LibyPrice becomes PriceLiby, which
        /// FirstProductosExtentions later maps back into both Price and LibyPrice.
        /// </summary>
        public static PurchaseFirstProductosRow OutputExtendPurchaseFirstModel(this CustemExtendOutputModel model)
        {
            return new PurchaseFirstProductosRow()
            {
                Item = model.Item,
                Quantity = model.Quantity.TrimDecimal(),
                ExpiryDate = model.ExpiryDate,
                MeasureUnit = model.MeasureUnit,
                Id = model.Id,
                TotallItemPriceLiby = model.TotallItemPriceLiby,
                PriceLiby = model.LibyPrice
            };
        }

        /// <summary>
        /// Materialized with ToList, so each row is built once and the collection can be edited or
        /// counted without re-running the mapping.
        /// </summary>
        public static ICollection<PurchaseFirstProductosRow> ToOutputExtendPurchaseFirstModel(this IEnumerable<CustemExtendOutputModel> models) =>
         models.Select(m => m.OutputExtendPurchaseFirstModel()).ToList();
    }
}
