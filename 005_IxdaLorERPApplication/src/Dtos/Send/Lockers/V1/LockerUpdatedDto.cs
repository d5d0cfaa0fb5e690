/*
 * Reports an edited locker as a version-1 audit event with its new name, its previous name, and
 * both the creation and update stamps.
 */
using System;
using IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Lockers.V1
{
    public class LockerUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Locker);

        public string EventType => "Updated";

        public int Version => 1;

        public Guid LockerId { get; set; }

        public string Name { get; set; }

        public string OldName { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Nullable, and copied as is from the entity's UpdatedBy and UpdatedAt, so an entity
        /// without update stamps sends nulls.
        /// </summary>
        public Guid? UpdatedBy { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Passes OldName, then Name, to the UpdateMessage template.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, "درج", OldName, Name);
    }
}
