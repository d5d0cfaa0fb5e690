/*
 * Turns recovered-purchase output models into grid rows for display by copying each field one for
 * one. The sequence overload applies that single-row mapping to every element.
 */
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;

namespace IxdaLor.ERP.Wpf.Extentions.RecoveredPurchases;

public static class RecoveredPurchaseExtensions
{
    public static RecoveredPurchaseGridRow Grid(this OutputModel model)
    {
        return new RecoveredPurchaseGridRow()
        {
            Number = model.Number,
            TotelPrice = model.TotelPrice,
            Date = model.Date,
            PurchaseInvoiceNumber = model.PurchaseInvoiceNumber,
            UserName = model.UserName,
            Id = model.Id,
            SupplierName = model.SupplierName
        };
    }
    public static IEnumerable<RecoveredPurchaseGridRow> ToGrid(this IEnumerable<OutputModel> purchaseInvoice)
    {
        // Select is lazy, so rows are built only when the result is enumerated, and built again on
        // each enumeration.
        return purchaseInvoice.Select(i => i.Grid());
    }
}
