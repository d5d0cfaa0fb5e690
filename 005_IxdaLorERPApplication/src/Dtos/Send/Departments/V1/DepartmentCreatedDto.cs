/*
 * Version 1 Department "Created" payload with the department's id, name, number, level and main
 * flag, and no creator stamps. Its add audit sentence uses the fixed label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.Departments.V1
{
    public class DepartmentCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Department";
        public string EventType => "Created";
        public int Version => 1;

        public Guid DepartmentId { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Number is a string, copied as is from the department.
        /// </summary>
        public string Number { get; set; }
        public int Level { get; set; }
        public bool IsMain { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "فرع", Name);
    }
}
