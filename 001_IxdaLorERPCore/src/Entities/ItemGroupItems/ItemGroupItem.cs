/*
 * Join entity linking one Item to an ItemGroup; the item constructor sets only Item, leaving
 * ItemGroup and both Guid keys unset here.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemGroups;

namespace IxdaLor.ERP.Core.Entities.ItemGroupItems;

public class ItemGroupItem
{
    public ItemGroupItem()
    {
    }

    public ItemGroupItem(Item item)
    {
        Item = item;
    }

    public Guid Id { get; private set; }

    public Guid ItemGroupId { get; private set; }
    public ItemGroup ItemGroup { get; private set; } 

    public Guid ItemId { get; private set; }
    public Item Item { get; private set; } 
}
