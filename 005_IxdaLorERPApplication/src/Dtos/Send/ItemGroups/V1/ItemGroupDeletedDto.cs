/*
 * Reports a deleted item group as a version-1 audit event; only the id and name travel, which is
 * all the delete audit text uses.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1
{
    public class ItemGroupDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ItemGroup);

        public string EventType => "Deleted";

        public int Version => 1;

        public Guid ItemGroupId { get; set; }

        public string Name { get; set; } = string.Empty;

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// Uses the DeleteMessageName template with the same fixed label as this group's create and
        /// update events.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "مجموعة أصناف", Name);
    }
}
