/*
 * Carries an updated port's current fields and stamps as a version-1 event. It also holds a
 * pre-change name that is excluded from JSON and used only for the UpdateMessage audit text.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Ports.V1
{
    public class PortUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "Port";
        public string EventType => "Updated";
        public int Version => 1;
        public Guid Id { get; set; }
        public string Name { get; set; } = default!;
        public string EnglishName { get; set; } = default!;
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        //  لا يُرسل مع الرسالة
        [JsonIgnore]
        public string? OriginalName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// OriginalName comes before Name among the format arguments; if it is null, for example
        /// when ToUpdatedDto was called without a name, string.Format renders that argument as
        /// empty.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, "ميناء", OriginalName, Name);  //  "تم تعديل ميناء: <Old> ← <New>"
    }
}
