/*
 * Reports a deleted item as a version-1 audit event carrying only its id, name and item number.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public class ItemDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Item);

        public string EventType => "Deleted";

        public int Version => 1;

        public Guid ItemId { get; set; }

        public string Name { get; set; }

        public int ItemNumber { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// The audit text uses Name; ItemNumber travels with the event but is not part of the text.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "صنف", Name);
    }
}
