/*
 * Describes a newly created category as an outgoing event payload that also builds its own
 * audit-log sentence. The three fixed members mark it as version 1 of the Category "Created"
 * event.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Categories.V1
{
    public class CategoryCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Category";
        public string EventType => "Created";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        public Guid? ParentId { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public string? AuditLabel { get; set; }


        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// AuditLabel is null after ToCreatedDto, so the category Name fills the sentence instead
        /// unless a caller sets a label first.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "تصنيف صنف", AuditLabel ?? Name);
    }
}
