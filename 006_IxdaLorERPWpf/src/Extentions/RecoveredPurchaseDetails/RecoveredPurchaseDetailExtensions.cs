/*
 * Converts recovered-purchase detail data between core models and WPF grid rows. Edit models
 * become PurchaseDetailGridrow with the item's selectable measure units. Those rows go back to
 * InputModel through an expression compiled on each call. Output models become display rows whose
 * total is recomputed from quantity and price.
 */
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using InputModel = IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails.OutputModel;

namespace IxdaLor.ERP.Wpf.Extentions.RecoveredPurchaseDetails;

public static class RecoveredPurchaseDetailExtensions
{
    /// <summary>
    /// The row's MeasureUnit wraps a key/value pair, so the id comes from
    /// MeasureUnit.MeasureUnit.Key, and ItemName comes from Item.Value. Item and both MeasureUnit
    /// levels must be non-null.
    /// </summary>
    public static Expression<Func<PurchaseDetailGridrow, InputModel>> ModelInvoce => model => new()
    {
        Id = model.Id,
        Price = model.Price,
        Quantity = model.Quantity,
        ItemId = model.Item.Key,
        MeasureUnitId = model.MeasureUnit.MeasureUnit.Key,
        ItemName=model.Item.Value,
        PurchaseInvoiceDetailId= model.PurchaseInvoiceDetailId,
    };

    public static PurchaseDetailGridrow ToRecoveredGridRow(this OutputEditModel model)
    {
        // PiceQuantity becomes the unit's Quantity, meaning how many pieces one of that unit
        // holds.
        var measureunites = model.MeasureUnites.Select(u => new ItemMeasureUnitModel()
        {
            MeasureUnit = new Core.Shared.KeyValuePair
            {
                Key = u.Id,
                Value = u.Name
            },
            Quantity = u.PiceQuantity,
            Price = u.Price,
            Barcode = u.Barcode
        }).ToList();
        // The selected unit is looked up by key among the item's units. If it is not there, a
        // fallback with Quantity 1 and default price and barcode is used. The fallback is not
        // added to MeasureUnits.
        var res = new PurchaseDetailGridrow()
        {
            Id = model.Id,
            Item = model.Item,
            MeasureUnit = measureunites.FirstOrDefault(u => u.MeasureUnit.Key == model.MeasureUnit.Key) ?? new() { MeasureUnit = model.MeasureUnit, Quantity = 1 },
            MeasureUnits = measureunites,
            Price = model.Price,
            Quantity = model.Quantity,
            TotelPrice = model.TotalPrice,
            PurchaseInvoiceDetailId=model.PurchaseInvoiceDetailId,
        };
        return res;
    }

    public static IEnumerable<PurchaseDetailGridrow> ToRecoveredGridRows(this IEnumerable<OutputEditModel> models)
    {
        return models.Select(m => m.ToRecoveredGridRow());
    }

    /// <summary>
    /// Compiles the expression on every call, once per row when used from ToModelInvoces.
    /// </summary>
    public static InputModel ToModelInvoce(this PurchaseDetailGridrow purchaseDetailGridrow)
        => ModelInvoce.Compile().Invoke(purchaseDetailGridrow);

    public static List<InputModel> ToModelInvoces(this ObservableCollection<PurchaseDetailGridrow> purchaseDetailGridrows)
        => purchaseDetailGridrows.Select(b => ToModelInvoce(b)).ToList();

    /// <summary>
    /// TotalPrice is recomputed as Quantity times Price rather than read from the model; for
    /// example, 3 at 2.5 gives 7.5.
    /// </summary>
    public static RecoveredPurchaseDetailGridRow OutputModel(this OutputModel model)
    {
        return new RecoveredPurchaseDetailGridRow()
        {
            ItemName = model.ItemName,
            Price = model.Price,
            Quantity = model.Quantity,
            MeasureUnitName = model.MeasureUnitName,
            TotalPrice = model.Quantity * model.Price,
        };
    }
    public static IEnumerable<RecoveredPurchaseDetailGridRow> ToOutputModel(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.OutputModel());
    }

}
