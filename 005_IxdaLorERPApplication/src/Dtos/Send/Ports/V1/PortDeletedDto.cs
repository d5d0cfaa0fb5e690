/*
 * Carries a port deletion as a version-1 event whose name serves only the DeleteMessageName audit
 * text.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Ports.V1
{
    public class PortDeletedDto : IAuditableEvent
    {
        public string AggregateType => "Port";
        public string EventType => "Deleted";
        public int Version => 1;
        //  Audit فقط 
        [JsonIgnore]    //  لا يُرسل مع الرسالة
        public string DeletedName { get; set; } = default!;

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        /// <summary>
        /// DeletedName is skipped by System.Text.Json, so after a JSON round trip it stays null and
        /// the name renders empty.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "ميناء", DeletedName); // "تم حذف ميناء: <Name>"
    }
}
