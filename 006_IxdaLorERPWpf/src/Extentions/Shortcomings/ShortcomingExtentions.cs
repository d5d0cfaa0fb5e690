/*
 * Converts shortcoming output models to grid rows, and converts item-with-supplier entries both
 * ways between grid rows and models. Grid row and model carry the same two fields, supplier name
 * and item name.
 */
using IxdaLor.ERP.Core.Models.Shortcomings;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;
using System.Collections.Generic;

namespace IxdaLor.ERP.Wpf.Extentions.Shortcomings;

public static class ShortcomingExtentions
{
    /// <summary>
    /// Only Id and the calendar date are copied; DateTime.Date drops the time of day, so 14:30 on a
    /// given day becomes midnight of that day.
    /// </summary>
    public static ShortcomingGridRow Grid(this OutputModel model)
    {
        return new ShortcomingGridRow
        {
            Id = model.Id,
            Date = model.Date.Date,

        };
    }

    /// <summary>
    /// Deferred: rows are rebuilt on every enumeration of the result.
    /// </summary>
    public static IEnumerable<ShortcomingGridRow> ToGrid(this IEnumerable<OutputModel> items)
    {
        return items.Select(i => i.Grid());
    }

    public static ItemWithSupplierModel ToModel(this ItemWithSupplierGridRow model)
    {
        return new ItemWithSupplierModel
        {
            SupplierName = model.SupplierName,
            ItemName = model.ItemName,
        };
    }

    /// <summary>
    /// ToList enumerates at once, so the returned list is a separate list of new model objects.
    /// </summary>
    public static List<ItemWithSupplierModel> ToModels(this ICollection<ItemWithSupplierGridRow> items)
    {
        return items.Select(i => i.ToModel()).ToList();
    }

    /// <summary>
    /// Model to grid row, the reverse of ToModel.
    /// </summary>
    public static ItemWithSupplierGridRow ToGridRow(this ItemWithSupplierModel model)
    {
        return new ItemWithSupplierGridRow
        {
            SupplierName = model.SupplierName,
            ItemName = model.ItemName,
        };
    }

    /// <summary>
    /// The return type is ICollection, but the value is a fully built List of new row objects.
    /// </summary>
    public static ICollection<ItemWithSupplierGridRow> ToGridRows(this ICollection<ItemWithSupplierModel> items)
    {
        return items.Select(i => i.ToGridRow()).ToList();
    }

}
