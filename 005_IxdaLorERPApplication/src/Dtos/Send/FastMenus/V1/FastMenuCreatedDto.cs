/*
 * Records the creation of a fast menu as a version 1 audit event, logged as an Add, whose
 * description comes from the Messages insert template.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1
{
    public class FastMenuCreatedDto : IAuditableEvent
    {
        public string AggregateType => "FastMenu";
        public string EventType => "Created";
        public string Name { get; set; } = string.Empty;
        public int Version => 1;
        public Guid FastMenuId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// Name defaults to empty, so an unset name still formats without a null argument after the
        /// fixed Arabic label.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "قائمة سريعة", Name);
    }
}
