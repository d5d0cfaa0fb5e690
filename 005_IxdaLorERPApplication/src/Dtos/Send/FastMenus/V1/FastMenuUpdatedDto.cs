/*
 * Version 1 FastMenu "Updated" payload with the id, the current name and the previous name. Both
 * names are serialized and fill the edit audit sentence, old name first.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1
{

    public class FastMenuUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "FastMenu";
        public string EventType => "Updated";
        public int Version => 1;

        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Empty by default, but ToUpdatedDto overwrites it with whatever oldName it receives.
        /// </summary>
        public string OldName { get; set; } = string.Empty;

        public Guid FastMenuId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "قائمة سريعة", OldName, Name);
    }

}
