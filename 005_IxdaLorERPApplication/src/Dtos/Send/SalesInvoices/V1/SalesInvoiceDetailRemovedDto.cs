/*
 * Reports the removal of one line item from a sales invoice, identified only by invoice id,
 * department and detail id, with no quantities or prices. It is logged as an Edit of the invoice.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceDetailRemovedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "DetailRemoved";public int Version => 1;
        public Guid InvoiceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid DetailId { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// The audit text uses the parent invoice Guid, matching the added and updated detail
        /// events.
        /// </summary>
        public string BuildAuditDescription() => $"حذف صنف من فاتورة مبيعات برقم {InvoiceId}";
    }
}
