/*
 * Turns an Inventory entity into its created, updated or deleted audit payload, mapping the
 * entity's Id to InventoryId in every case.
 */
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Inventories.V1
{
    public static class InventoryDtoExtensions
    {
        public static InventoryCreatedDto ToCreatedDto(this Inventory i) => new()
        {
            InventoryId = i.Id,
            Name = i.Name,
            PlaseId = i.PlaseId,
            Area = i.Area,
            RentValue = i.RentValue,
            StartDate = i.StartDate,
            IsDefault = i.IsDefault,
            IsDeleted = i.IsDeleted,
            CreatedBy = i.CreatedBy,
            CreatedAt = i.CreatedAt,
            DepartmentId = i.DepartmentId
        };

        /// <summary>
        /// oldName lands in the JSON-ignored OldName and supplies the first name in the update
        /// description, while i.Name supplies the second; pass the name read before the entity
        /// changed.
        /// </summary>
        public static InventoryUpdatedDto ToUpdatedDto(this Inventory i, string oldName) => new()
        {
            InventoryId = i.Id,
            Name = i.Name,
            PlaseId = i.PlaseId,
            Area = i.Area,
            RentValue = i.RentValue,
            StartDate = i.StartDate,
            IsDefault = i.IsDefault,
            IsDeleted = i.IsDeleted,
            CreatedBy = i.CreatedBy,
            CreatedAt = i.CreatedAt,
            UpdatedBy = i.UpdatedBy,
            UpdatedAt = i.UpdatedAt,
            DepartmentId = i.DepartmentId,
            OldName = oldName
        };

        /// <summary>
        /// DepartmentId is kept in the delete payload next to the id, and Name is copied only for
        /// the description.
        /// </summary>
        public static InventoryDeletedDto ToDeletedDto(this Inventory i) => new()
        {
            InventoryId = i.Id,
            Name = i.Name,
            DepartmentId = i.DepartmentId
        };
    }
}
