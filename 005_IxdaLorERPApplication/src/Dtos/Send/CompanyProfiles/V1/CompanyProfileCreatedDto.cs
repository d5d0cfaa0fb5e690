/*
 * Version 1 CompanyProfile "Created" payload with the profile's names, notes, logo path, bank
 * account and creation stamp. BuildAuditDescription turns it into an add audit sentence from the
 * fixed label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.CompanyProfiles.V1
{
    public class CompanyProfileCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "CompanyProfile";
        public string EventType => "Created";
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

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Only Name reaches the sentence; EnglishName, the notes and the bank account appear only
        /// in the payload.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "هوية تجارية", Name);
    }
}
