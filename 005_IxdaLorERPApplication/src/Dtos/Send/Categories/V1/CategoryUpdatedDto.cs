/*
 * Version 1 Category "Updated" payload holding the category's current state and its previous name;
 * the previous and new names feed an edit audit sentence.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.Categories.V1
{
    public class CategoryUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Category";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        /// <summary>
        /// OldName has no JsonIgnore, so the previous name is serialized with the event. A null
        /// value renders as an empty string in the audit sentence.
        /// </summary>
        public string? OldName { get; set; } 
        public Guid? ParentId { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "تصنيف صنف", OldName, Name);
    }
}
