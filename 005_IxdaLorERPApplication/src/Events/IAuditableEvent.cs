/*
 * Extends event payloads with an audit log process type and a builder for the audit description.
 */
using IxdaLor.ERP.Core.Models.Enums.UserLogs;

namespace IxdaLor.ERP.Application.Events
{
    public interface IAuditableEvent : IEventPayload
    {
        LogProcessType AuditProcessType { get; }
        string BuildAuditDescription();
    }
}
