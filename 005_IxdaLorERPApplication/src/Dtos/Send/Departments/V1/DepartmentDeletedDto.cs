/*
 * Version 1 Department "Deleted" payload carrying both the id and the name. Nothing is
 * JsonIgnore'd, so the name used in the delete audit sentence is serialized too.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Departments.V1
{
    public class DepartmentDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Department";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid DepartmentId { get; set; }

        public string Name { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "فرع", Name);
    }
}
