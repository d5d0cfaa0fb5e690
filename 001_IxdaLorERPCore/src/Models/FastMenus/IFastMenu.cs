/*
 * Base contract holding only a Name, extended by the group, category, unit, item group, locker and
 * origin-number interfaces.
 */
namespace IxdaLor.ERP.Core.Models.FastMenus
{
    public interface IFastMenu
    {
        public string Name { get; set; }
    }
}
