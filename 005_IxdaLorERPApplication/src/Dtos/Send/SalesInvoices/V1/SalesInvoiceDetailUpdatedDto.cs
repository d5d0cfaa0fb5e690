/*
 * Reports a changed line item on a sales invoice using the same fields as
 * SalesInvoiceDetailAddedDto. The payload therefore holds only the line's values after the edit
 * and no previous values. It is logged as an Edit of the invoice.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceDetailUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "DetailUpdated";
        public int Version => 1;
        public Guid InvoiceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid DetailId { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal Reduction { get; set; }
        public decimal InvoicePercentageReduction { get; set; }
        public decimal NetValue { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// The audit line refers to the invoice Guid, as the add and remove detail events do.
        /// </summary>
        public string BuildAuditDescription() => $"تعديل صنف في فاتورة مبيعات برقم {InvoiceId}";
    }
}
