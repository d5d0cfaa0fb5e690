using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Categories.V1
{
    // A rename emits the old and new labels so the activity log can render a
    // true before/after instead of just "Updated Y".
    public class CategoryUpdatedDto : IAuditableEvent
    {
        /// <summary>
        /// Category has no created or deleted event shown here. Only renames are logged, and the
        /// old label is carried so the log can show both names.
        /// </summary>
        public string AggregateType => "Category";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        // The renamed-from label, used for the before/after text.
        public string OldName { get; set; } = string.Empty;
        public Guid? ParentId { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        // Preferred 'before' label; falls back to OldName when not set.
        public string? AuditOldLabel { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// The order of arguments matters. The old label comes before the new one, matching the
        /// other update events. AuditOldLabel replaces OldName even when it is an empty string,
        /// because only null falls through.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "تصنيف صنف", AuditOldLabel ?? OldName, Name);
    }
}
