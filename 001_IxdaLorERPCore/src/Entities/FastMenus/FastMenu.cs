/*
 * A named menu that holds a set of items; the name and the item collection are changed by separate
 * Modify overloads.
 */
using IxdaLor.ERP.Core.Entities.FastMenusItems;

namespace IxdaLor.ERP.Core.Entities.FastMenus;

public class FastMenu : AggregateRoot
{

    private FastMenu() { }
    public FastMenu(string name)
    {
        
        Name = name;
    }

    public Guid Id { get; private set; }
    public string Name { get; private set; }
    public ICollection<FastMenuItem> FastMenuItems { get; private set; } = new HashSet<FastMenuItem>();
   

   

    /// <summary>
    /// Swaps in the whole collection reference instead of merging into the current one.
    /// </summary>
    public void Modify(ICollection<FastMenuItem> fastMenuItems)
    {   
        
        FastMenuItems = fastMenuItems;
    }
  
    public void Modify(string name)
    {
        Name = name;
    }

}
