/*
 * Carries an item group's name, size level and quantity.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemGroups;
public class InputModel : IItemGroup
{
    public string Name { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public decimal Quantity { get; set; }
}
