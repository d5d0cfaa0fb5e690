/*
 * Aggregate that names a group of items, with a size level and a quantity, and holds its
 * ItemGroupItem links. One Modify overload replaces the whole link collection, and the other
 * rewrites only the name, size level and quantity.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Entities.ItemGroups;

/// <summary>
/// Represents an item group aggregate.
/// </summary>
public class ItemGroup : AggregateRoot
{
    public ICollection<ItemGroupItem> ItemGroupItems { get; private set; } = new HashSet<ItemGroupItem>();

    private ItemGroup() { } // Required for EF

    public ItemGroup(
        string name,
        SizeLevel sizelevel,
        decimal quantity)
    {
        Name = name;
        Sizelevel = sizelevel;
        Quantity = quantity;
    }

    /// <summary>
    /// The new collection replaces the old one outright; existing links are not merged or compared.
    /// </summary>
    public void Modify(ICollection<ItemGroupItem> itemGroupItems)
    {
        ItemGroupItems = itemGroupItems;
    }


    public Guid Id { get; private set; }
    public string Name { get; private set; } = default!;
    public SizeLevel Sizelevel { get; private set; }
    public decimal Quantity { get; private set; }

    /// <summary>
    /// Values are stored without validation, so an empty name or a zero quantity is accepted.
    /// </summary>
    public void Modify(
       string name,
       SizeLevel sizelevel,
       decimal quantity)
    {
        Name = name;
        Sizelevel = sizelevel;
        Quantity = quantity;
    }
}
