/*
 * Item group contract adding a decimal Quantity to the inherited Name.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.ItemGroups
{
    public interface IItemGroup :IFastMenu
    {
        public decimal Quantity { get; set; }
    }
}
