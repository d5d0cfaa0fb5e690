/*
 * Maps sales-invoice output models to grid rows, including the display names for account, user,
 * inventory, ship, port and currency next to their ids. The sequence overload maps each model with
 * ToGrid.
 */
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.Extentions.SalesInvoices;

public static class SalesInvoiceExtention
{
    /// <summary>
    /// Every value is copied as is: totals, net and paid values are taken from the model and not
    /// recalculated here.
    /// </summary>
    public static InvoiceGridRow ToGrid(this OutputModel model)
     {
         return new InvoiceGridRow()
         {
             Id = model.Id,
             Number = model.Number,
             Type = model.Type,
             Status = model.Status,
             IsCertified= model.IsCertified,
             HasRecovered= model.HasRecovered,
             TotalValue = model.TotalValue,
             TotalReduction = model.TotalReduction,
             NetValue = model.NetValue,
             PaidValue = model.PaidValue,
             Date = model.Date,
             Note=model.Note,
             TargetAccountName = model.TargetAccountName,
             PaymentAccountName = model.PaymentAccountName,
             UserName = model.UserName,
             InventoryId=model.InventoryId,
             InventoryName =model.InventoryName,
             ShipId = model.ShipId,
             ShipName = model.ShipName,
             PortId = model.PortId,
             PortName = model.PortName,
             CurrencyId = model.CurrencyId,
             CurrencyName = model.CurrencyName
         };
     }
     /// <summary>
     /// Deferred: no row is built until the result is enumerated, and enumerating it again builds
     /// new rows.
     /// </summary>
     public static IEnumerable<InvoiceGridRow> ToGrids(this IEnumerable<OutputModel> models)
     {
         return models.Select(m => m.ToGrid()) ;
     }
}
