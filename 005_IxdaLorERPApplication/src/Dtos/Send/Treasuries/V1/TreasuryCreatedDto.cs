/*
 * Carries a newly created treasury as a version-1 audit event, keyed by TreasuryId and its
 * AccountId. It logs an Add whose description fills the insert-by-name template with a fixed
 * Arabic label and Name, which TreasuryDtoExtensions copies from the treasury's account.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;
using System.Text.Json.Serialization;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;

public class TreasuryCreatedDto : IAuditableEvent
{
    public string AggregateType => "Treasury";
    public string EventType => "Created";
    public int Version => 1;

    public Guid TreasuryId { get; set; }
    public Guid AccountId { get; set; }
    public string Name { get; set; } = null!;
    public bool IsAvailable { get; set; }
    public bool IsDelete { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Add;

    public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "خزينة", Name);
}
