/*
 * Implements ICategoryModel with an optional parent id, a name and a CategoryLevel.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    public class InputModel : ICategoryModel
    {
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public CategoryLevel CategoryLevel { get; set; }
    }
}
