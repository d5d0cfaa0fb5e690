using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Banks.V1
{
    // Lives in Application, NOT the Domain entity (keeps Domain free of Application DTO references).
    public static class BankDtoExtensions
    {
        /// <summary>
        /// This is a plain field copy of the entity. Call it after the entity has its Id and
        /// creation stamps, or the event carries default values.
        /// </summary>
        public static BankCreatedDto ToCreatedDto(this Bank b) => new()
        {
            Id        = b.Id,
            Name      = b.Name,
            IsDeleted = b.IsDeleted,
            CreatedBy = b.CreatedBy,
            CreatedAt = b.CreatedAt,
        };

        // originalName is captured by the command handler BEFORE mutating the entity,
        // because b.Name already holds the NEW value by the time this is called on the
        // same tracked entity.
        public static BankUpdatedDto ToUpdatedDto(this Bank b, string? originalName = null) => new()
        {
            Id           = b.Id,
            Name         = b.Name,
            IsDeleted    = b.IsDeleted,
            CreatedBy    = b.CreatedBy,
            CreatedAt    = b.CreatedAt,
            UpdatedBy    = b.UpdatedBy,
            UpdatedAt    = b.UpdatedAt,
            OriginalName = originalName,
        };

        /// <summary>
        /// Read the name before the entity is removed or changed. Only the name is kept for the
        /// log.
        /// </summary>
        public static BankDeletedDto ToDeletedDto(this Bank b) => new() { DeletedName = b.Name };
    }
}
