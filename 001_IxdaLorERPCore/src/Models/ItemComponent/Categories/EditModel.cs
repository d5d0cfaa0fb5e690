/*
 * Category edit payload: id, optional ParentId and GrindParentId, name and CategoryLevel.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    public class EditModel
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? GrindParentId { get; set; }
        public string Name { get; set; }
        public CategoryLevel CategoryLevel { get; set; }
    }
}
