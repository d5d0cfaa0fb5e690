/*
 * Reports an edited item group as a version-1 audit event carrying the new values plus the
 * previous name, so the audit text can show the rename.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1
{
    public class ItemGroupUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ItemGroup);

        public string EventType => "Updated";

        public int Version => 1;

        public Guid ItemGroupId { get; set; }

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Filled by ToUpdatedDto from its oldName argument; it is the only before-change value
        /// this event keeps.
        /// </summary>
        public string OldName { get; set; } = string.Empty;

        public SizeLevel Sizelevel { get; set; }

        public decimal Quantity { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Passes OldName before Name, so the UpdateMessage template receives the old name, then
        /// the new one.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, "مجموعة أصناف", OldName, Name);
    }
}
