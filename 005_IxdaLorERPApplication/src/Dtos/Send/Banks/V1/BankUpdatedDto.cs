/*
 * Event payload for an edited bank, carrying its current fields and creation and update stamps,
 * plus the pre-edit name for the log text only; it is logged as an edit.
 */
using System.Text.Json.Serialization;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Banks.V1
{
    // OriginalName is the 'before' state for the activity log.
    // [JsonIgnore]: audit-only — excluded from the serialized payload.
    public class BankUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "Bank";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        [JsonIgnore]
        public string? OriginalName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Fills Messages.UpdateMessage with a fixed Arabic label, then OriginalName as the before
        /// value and Name as the after value.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "مصرف", OriginalName!, Name);
    }
}
