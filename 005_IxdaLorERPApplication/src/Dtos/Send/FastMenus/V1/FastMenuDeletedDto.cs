/*
 * Version 1 FastMenu "Deleted" payload carrying the id and name, both serialized. The delete audit
 * sentence uses the fixed label and Name, which is empty rather than null when the menu had no
 * name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1
{
    public class FastMenuDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "FastMenu";
        public string EventType => "Deleted";
        public int Version => 1;

        public string Name { get; set; } = string.Empty;
        public Guid FastMenuId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "قائمة سريعة", Name);
    }

}
