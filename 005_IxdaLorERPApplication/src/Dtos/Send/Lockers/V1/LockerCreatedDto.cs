/*
 * Reports a newly created locker as a version-1 audit event with its id, name, and creating user
 * and time; the audit text names the locker.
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
    public class LockerCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Locker);

        public string EventType => "Created";

        public int Version => 1;

        public Guid LockerId { get; set; }

        public string Name { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Formats InsertMessageName with a fixed Arabic label and Name; the locker update and
        /// delete events use the same label.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "درج", Name);
    }
}
