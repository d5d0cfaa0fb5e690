/*
 * Links one item to a fast menu. Neither public constructor sets FastMenuId or ItemId; only the
 * navigation Item is passed in.
 */
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.FastMenusItems;

public class FastMenuItem
{
    
    public FastMenuItem()
    {
        
    } 
    public FastMenuItem( Item item)
    {
     
        Item = item;
    }

 
    public Guid Id { get; private set; }
    public Guid FastMenuId { get; private set; }
    public FastMenu FastMenu { get; private set; }
    public Guid ItemId { get; private set; }
    public Item Item { get; private set; }
}
