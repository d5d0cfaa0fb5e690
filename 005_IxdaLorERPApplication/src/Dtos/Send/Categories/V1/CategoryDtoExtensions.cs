/*
 * Copies a Category entity into the created, updated or deleted event payload. Each method reads
 * only the entity and, for updates, a previous name supplied by the caller, so the caller picks
 * the method that matches the change just made.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Dtos.Send.Categories.V1
{
    public static class CategoryDtoExtensions
    {
        public static CategoryCreatedDto ToCreatedDto(this Category c)
            => new CategoryCreatedDto
            {
                Id = c.Id,
                Name = c.Name,
                ParentId = c.ParentId,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt,
            };

        /// <summary>
        /// oldName defaults to null; in that case OldName stays null and string.Format renders the
        /// old-name slot of the update sentence as empty.
        /// </summary>
        public static CategoryUpdatedDto ToUpdatedDto(this Category c, string? oldName = null)
            => new CategoryUpdatedDto
            {
                Id = c.Id,
                Name = c.Name,
                OldName =oldName,
                ParentId = c.ParentId,
                IsDeleted = c.IsDeleted,
                CreatedBy = c.CreatedBy,
                CreatedAt = c.CreatedAt,
                UpdatedBy = c.UpdatedBy,
                UpdatedAt = c.UpdatedAt
            };

        public static CategoryDeletedDto ToDeletedDto(this Category c)
            => new CategoryDeletedDto
            {
                Id = c.Id,
                Name = c.Name
            };
    }
}
