/*
 * Projects item group output models into grid rows, copying the id, name, size level and quantity.
 * The collection method maps each model lazily when it is enumerated.
 */
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Wpf.ViewModel.ItemGroups;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Wpf.Extentions.ItemGroups;

public static class ItemGroupExtentions
{
    public static ItemGroupGridRow Grid(this OutputModel model)
    {
        return new()
        {
            Id = model.Id,
            Name = model.Name,
            Sizelevel = model.Sizelevel,
            Quantity = model.Quantity
        };
    }

    public static IEnumerable<ItemGroupGridRow> ToGrid(this IEnumerable<OutputModel> items)
    {
        return items.Select(i => i.Grid());
    }
}
