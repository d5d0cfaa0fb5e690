/*
 * Converts Item entities to OutputModel through the shared _modelCompiled delegate; the collection
 * helpers map every item in order.
 */
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Core.Extensions;

public static partial class AsItem
{
    public static OutputModel ToModel(this Item item)
    {
        return _modelCompiled(item);
    }

    public static ICollection<OutputModel> ToModels(this IEnumerable<Item> items)
    {
        // ToList maps all items immediately, so the result doesn't change if the source changes
        // later.
        return items.Select(i => i.ToModel()).ToList();
    }
    public static List<OutputModel> ToModelss(this IEnumerable<Item> items)
    {
        return items.Select(i => i.ToModel()).ToList();
    }
}
