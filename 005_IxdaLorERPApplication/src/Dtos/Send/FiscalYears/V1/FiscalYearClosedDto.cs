/*
 * Version 1 audit event for closing a fiscal year, logged as an Edit and filled from the entity by
 * ToClosedDto with the code and the close stamp.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FiscalYears.V1
{
    public class FiscalYearClosedDto: IAuditableEvent
    {
        public string AggregateType => "FiscalYear";
        public string EventType => "Closed";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public DateTime ClosedAt { get; set; }
        public Guid ClosedBy { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// The fiscal year code and the literal "Closed" fill the placeholders that follow the
        /// label in the update template.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "حساب", Code, "Closed");
    }
}
