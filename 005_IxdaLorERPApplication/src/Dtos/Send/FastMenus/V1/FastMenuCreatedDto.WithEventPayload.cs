/*
 * Version 1 FastMenu "Created" payload with only the menu's id and name. Name starts empty and the
 * mapper never leaves it null, so a mapped payload always formats a string.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1
{
    public class FastMenuCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "FastMenu";
        public string EventType => "Created";
        public int Version => 1;

        public string Name { get; set; } = string.Empty;

        public Guid FastMenuId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "قائمة سريعة", Name);
    }
}
