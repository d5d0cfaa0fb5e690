/*
 * Maps sales-invoice detail grid rows to input models for new details and to edit models for
 * existing ones. Both mappings are written as expression trees. The per-row methods compile and
 * invoke those trees, and the list methods apply the per-row methods eagerly. Item and MeasureUnit
 * are read through Key for their ids, and Item's Value supplies the item name.
 */
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.SalesInvoices;

public static class SalesDetailExtention
{
    /// <summary>
    /// The property getter builds a new expression tree each time it is read, and it is not cached.
    /// </summary>
    public static Expression<Func<InputDetailGridRow, InputModel>> Model =>
        gridRow => new InputModel
        {
            ItemId = gridRow.Item.Key,
            ItemName = gridRow.Item.Value,
            MeasureUnitId = gridRow.MeasureUnit.Key,
            Quantity = gridRow.Quantity,
            Price = gridRow.Price,
            TotalPrice = gridRow.TotalPrice,
            Reduction = gridRow.Reduction,
            InvoicePercentageReduction = gridRow.InvoicePercentageReduction,
            NetValue = gridRow.NetValue,
            BatchPicks = gridRow.BatchPicks
        };

    public static InputModel ToModel(this InputDetailGridRow gridRow)
    {
        // The tree is compiled on every call, so converting n rows compiles n delegates.
        return Model.Compile().Invoke(gridRow);
    }

    public static ICollection<InputModel> ToModels(
        this ICollection<InputDetailGridRow> gridRows)
    {
        return gridRows.Select(g => ToModel(g)).ToList();
    }

    /// <summary>
    /// Identical to Model except that it also copies Id, which ties the edit to an existing detail.
    /// </summary>
    public static Expression<Func<InputDetailGridRow, EditModel>> EditModel =>
    gridRow => new EditModel
    {
        Id = gridRow.Id,
        ItemId = gridRow.Item.Key,
        ItemName = gridRow.Item.Value,
        MeasureUnitId = gridRow.MeasureUnit.Key,
        Quantity = gridRow.Quantity,
        Price = gridRow.Price,
        TotalPrice = gridRow.TotalPrice,
        Reduction = gridRow.Reduction,
        InvoicePercentageReduction = gridRow.InvoicePercentageReduction,
        NetValue = gridRow.NetValue,
        BatchPicks = gridRow.BatchPicks
    };

    public static EditModel ToEditModel(this InputDetailGridRow gridRow)
    {
        return EditModel.Compile().Invoke(gridRow);
    }

    public static ICollection<EditModel> ToEditModels(
    this ICollection<InputDetailGridRow> gridRows)
    {
        return gridRows.Select(g => ToEditModel(g)).ToList();
    }

}
