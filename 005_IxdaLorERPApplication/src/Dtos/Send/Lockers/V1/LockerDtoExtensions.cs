/*
 * Builds the locker created, updated and deleted events from a Locker entity by copying its
 * fields. No name is coalesced, so a null entity name stays null in the event.
 */
using IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1;
using IxdaLor.ERP.Core.Entities.Lockers;

namespace IxdaLor.ERP.Application.Dtos.Send.Lockers.V1
{
    public static class LockerDtoExtensions
    {
        public static LockerCreatedDto ToCreatedDto(this Locker l)
            => new()
            {
                LockerId = l.Id,
                Name = l.Name,
                CreatedBy = l.CreatedBy,
                CreatedAt = l.CreatedAt,
            };

        /// <summary>
        /// The entity supplies the current name and the update stamps. oldName must be read before
        /// the change is applied, since it feeds the audit text beside the new name.
        /// </summary>
        public static LockerUpdatedDto ToUpdatedDto(this Locker l, string oldName)
            => new()
            {
                LockerId = l.Id,
                Name = l.Name,
                OldName = oldName,
                CreatedBy = l.CreatedBy,
                CreatedAt = l.CreatedAt,
                UpdatedBy = l.UpdatedBy,
                UpdatedAt = l.UpdatedAt,
            };

        public static LockerDeletedDto ToDeletedDto(this Locker l)
            => new()
            {
                LockerId = l.Id,
                Name = l.Name,
            };
    }
}
