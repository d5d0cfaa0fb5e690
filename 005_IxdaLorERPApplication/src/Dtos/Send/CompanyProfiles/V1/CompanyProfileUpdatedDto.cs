/*
 * Version 1 CompanyProfile "Updated" payload holding the profile's full current state plus update
 * stamps. The name from before the change is kept on the object only to build the edit audit
 * sentence.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.CompanyProfiles.V1
{
    public class CompanyProfileUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "CompanyProfile";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        public string? EnglishName { get; set; }
        public string? Note { get; set; }
        public string? EnglishNote { get; set; }
        public string? LogoPath { get; set; }
        public string? BankAccount { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// JsonIgnore drops OriginalName from the serialized payload, so receivers see only the new
        /// Name, while BuildAuditDescription still reads it from memory.
        /// </summary>
        [JsonIgnore]
        public string? OriginalName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "هوية تجارية", OriginalName, Name);
    }
}
