/*
 * Maps a Ship entity to its V1 Created, Updated and Deleted events by copying fields into new
 * objects at call time. The Updated mapping also takes the pre-edit name, which the caller must
 * capture before changing the entity, because the mapper reads only current values.
 */
using IxdaLor.ERP.Core.Domains.Ships;

namespace IxdaLor.ERP.Application.Dtos.Send.Ships.V1
{
    public static class ShipDtoExtensions
    {
        public static ShipCreatedDto ToCreatedDto(this Ship s) =>
            new()
            {
                Id = s.Id,
                Name = s.Name,
                Number = s.Number,
                OwnerName = s.OwnerName,
                ReferenceNumber = s.ReferenceNumber,
                IsDeleted = s.IsDeleted,
                CreatedBy = s.CreatedBy,
                CreatedAt = s.CreatedAt
            };

        /// <summary>
        /// originalName defaults to null. When it is omitted, the old-name argument of the audit
        /// format is null, and string.Format renders that as an empty string.
        /// </summary>
        public static ShipUpdatedDto ToUpdatedDto(this Ship s, string originalName = null) =>
            new()
            {
                Id = s.Id,
                Name = s.Name,
                Number = s.Number,
                OwnerName = s.OwnerName,
                ReferenceNumber = s.ReferenceNumber,
                IsDeleted = s.IsDeleted,
                CreatedBy = s.CreatedBy,
                CreatedAt = s.CreatedAt,
                UpdatedBy = s.UpdatedBy,
                UpdatedAt = s.UpdatedAt,
                OriginalName = originalName
            };

        /// <summary>
        /// Copies only Name; the ship's Id and other fields are not carried.
        /// </summary>
        public static ShipDeletedDto ToDeletedDto(this Ship s) =>
            new()
            {
                DeletedName = s.Name
            };
    }
}
