/*
 * Snapshots a Port entity into created, updated and deleted event DTOs. The update mapping takes
 * the pre-change name as an optional argument; when it is omitted, OriginalName stays null and
 * renders empty in the audit text.
 */
using IxdaLor.ERP.Core.Domains.Ports;

namespace IxdaLor.ERP.Application.Dtos.Send.Ports.V1
{
    public static class PortDtoExtensions
    {
        public static PortCreatedDto ToCreatedDto(this Port p)
        => new()
        {
            Id = p.Id,
            Name = p.Name,
            EnglishName = p.EnglishName,
            IsDeleted = p.IsDeleted,
            CreatedBy = p.CreatedBy,
            CreatedAt = p.CreatedAt
        };

        //  originalName ← الاسم قبل الـ Mutate
        public static PortUpdatedDto ToUpdatedDto(this Port p, string? originalName = null)
            => new()
            {
                Id = p.Id,
                Name = p.Name,
                EnglishName = p.EnglishName,
                IsDeleted = p.IsDeleted,
                CreatedBy = p.CreatedBy,
                CreatedAt = p.CreatedAt,
                UpdatedBy = p.UpdatedBy,
                UpdatedAt = p.UpdatedAt,
                OriginalName = originalName
            };

        /// <summary>
        /// Sets only the JSON-ignored DeletedName, so the name reaches the audit text but not the
        /// serialized message.
        /// </summary>
        public static PortDeletedDto ToDeletedDto(this Port p)
            => new() { DeletedName = p.Name };
    }
}
