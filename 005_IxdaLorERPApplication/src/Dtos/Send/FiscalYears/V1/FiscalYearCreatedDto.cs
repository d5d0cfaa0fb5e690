/*
 * Version 1 audit event for a new fiscal year, logged as an Add and filled by ToCreatedDto with
 * the entity's code, date range and creator stamp.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.FiscalYears.V1
{
    public class FiscalYearCreatedDto: IAuditableEvent
    {
        public string AggregateType => "FiscalYear";
        public string EventType => "Created";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// Only the code reaches the description; the dates and the creator travel as payload
        /// fields alone.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "حساب", Code);
    }
}
