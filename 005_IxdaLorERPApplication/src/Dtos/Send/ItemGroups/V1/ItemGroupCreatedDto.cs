/*
 * Reports a newly created item group as a version-1 audit event carrying its id, name, size level
 * and quantity; the audit text names the group.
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
    public class ItemGroupCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ItemGroup);

        public string EventType => "Created";

        public int Version => 1;

        public Guid ItemGroupId { get; set; }

        /// <summary>
        /// Defaults to empty, and ToCreatedDto also replaces a null entity name with an empty
        /// string.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public SizeLevel Sizelevel { get; set; }

        public decimal Quantity { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Fills the InsertMessageName template with a fixed Arabic label and Name.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "مجموعة أصناف", Name);
    }
}
