/*
 * Carries a treasury deletion as a version-1 audit event of kind Delete.
 */
using System;
using System.Text.Json.Serialization;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;

public class TreasuryDeletedDto : IAuditableEvent
{
    public string AggregateType => "Treasury";
    public string EventType => "Deleted";
    public int Version => 1;

    /// <summary>
    /// TreasuryId, AccountId and Name are excluded from System.Text.Json output, so DepartmentId is
    /// the only settable property left in the payload. Name still feeds BuildAuditDescription in
    /// memory.
    /// </summary>
    [JsonIgnore]
    public Guid TreasuryId { get; set; }
    [JsonIgnore]
    public Guid AccountId { get; set; }
    [JsonIgnore]
    public string Name { get; set; } = null!;
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Delete;

    public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "خزينة", Name);
}
