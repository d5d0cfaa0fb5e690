/*
 * Carries a deleted category's id and name as a version 1 Category "Deleted" payload, and builds
 * the delete audit sentence from the fixed label and that name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.Categories.V1
{
    public class CategoryDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Category";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "تصنيف صنف", Name);
    }
}
