/*
 * Snapshots a MeasureUnit entity into created, updated and deleted event DTOs by copying its
 * fields at call time. The update mapping takes the previous name as a parameter and reads the
 * current name from the entity.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1
{
    //  Extensions
    public static class MeasureUnitDtoExtensions
    {
        /// <summary>
        /// Copies fields one to one; Name and EnglishName pass through without null checks.
        /// </summary>
        public static MeasureUnitCreatedDto ToCreatedDto(this MeasureUnit m)
            => new MeasureUnitCreatedDto
            {
                MeasureUnitId = m.Id,
                Name = m.Name,
                CreatedBy = m.CreatedBy,
                EnglishName = m.EnglishName,
                CreatedAt = m.CreatedAt
            };

        // OldName = string من Query
        public static MeasureUnitUpdatedDto ToUpdatedDto(this MeasureUnit m, string oldName)
            => new MeasureUnitUpdatedDto
            {
                MeasureUnitId = m.Id,
                Name = m.Name,
                OldName = oldName,          //  string - من Query مباشرة
                CreatedBy = m.CreatedBy,
                EnglishName = m.EnglishName,
                CreatedAt = m.CreatedAt,
                UpdatedBy = m.UpdatedBy,
                UpdatedAt = m.UpdatedAt
            };

        /// <summary>
        /// Carries just Id and Name, which is all the deleted event's audit text uses.
        /// </summary>
        public static MeasureUnitDeletedDto ToDeletedDto(this MeasureUnit m)
            => new MeasureUnitDeletedDto
            {
                MeasureUnitId = m.Id,
                Name = m.Name,
            };
    }
}
