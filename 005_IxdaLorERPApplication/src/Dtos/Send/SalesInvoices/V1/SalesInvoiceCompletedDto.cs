/*
 * Carries the V1 completion event of a sales invoice: the invoice Guid, its department, the final
 * total and the status as an int, logged as an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceCompletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "Completed";
        public int Version => 1;
        public Guid InvoiceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public decimal FinalTotal { get; set; }
        public int Status { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// The audit text interpolates the invoice Guid rather than an invoice number, so the log
        /// line shows the Guid's default string form.
        /// </summary>
        public string BuildAuditDescription() => $"اكتمال فاتورة مبيعات برقم {InvoiceId}";
    }
}
