/*
 * Category contract: the inherited Name plus a nullable ParentId Guid.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    public interface ICategoryModel : IFastMenu
    {
        public Guid? ParentId { get; set; }
    }
}
