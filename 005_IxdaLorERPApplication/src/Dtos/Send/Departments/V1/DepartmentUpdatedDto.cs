/*
 * Version 1 Department "Updated" payload with the current name, number, level and main flag, plus
 * the previous name, which is serialized and also feeds the edit audit sentence.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.Departments.V1
{
    public class DepartmentUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Department";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid DepartmentId { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Null when the mapper received no old name; string.Format then renders it as empty.
        /// </summary>
        public string OldName { get; set; }
        public string Number { get; set; }
        public int Level { get; set; }
        public bool IsMain { get; set; }


        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "فرع", OldName, Name);
    }
}
