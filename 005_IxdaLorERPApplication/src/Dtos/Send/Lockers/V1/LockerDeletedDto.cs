/*
 * Reports a deleted locker as a version-1 audit event carrying only its id and name.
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
    public class LockerDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Locker);

        public string EventType => "Deleted";

        public int Version => 1;

        public Guid LockerId { get; set; }

        public string Name { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// Uses the DeleteMessageName template with Name; creation and update stamps are not sent
        /// for deletes.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "درج", Name);
    }
}
