/*
 * Defines the edit event for a measure unit, whose audit text names the unit before and after the
 * change.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;

public class MeasureUnitUpdatedDto : IAuditableEvent
{
    public string AggregateType => "MeasureUnit";
    public string EventType => "Updated";
    public int Version => 1;
    public Guid MeasureUnitId { get; set; }
    public string Name { get; set; }
    public string EnglishName { get; set; }
    /// <summary>
    /// Unlike the marketer and market events, OldName is not JSON-ignored here, so the previous
    /// name travels in the payload along with Name and EnglishName.
    /// </summary>
    public string OldName { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Edit;
    public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "وحدة قياس صنف", OldName, Name);
}
