/*
 * Returns an item group's id, name, size level and quantity, with a flag for whether it may be
 * edited.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemGroups;
public class OutputModel : IItemGroup
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public decimal Quantity { get; set; }
    public bool IsEditable { get; set; }

}
