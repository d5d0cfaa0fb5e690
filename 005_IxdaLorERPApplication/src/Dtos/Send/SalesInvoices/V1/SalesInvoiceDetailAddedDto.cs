/*
 * Describes one line item added to an existing sales invoice. It carries the invoice and detail
 * ids together with that line's unit, quantity, price and reduction figures. It is logged as an
 * Edit of the invoice, not as an Add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceDetailAddedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "DetailAdded";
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
        /// As in the other detail events, the audit text names the parent invoice by its Guid, not
        /// by its invoice number.
        /// </summary>
        public string BuildAuditDescription() => $"إضافة صنف إلى فاتورة مبيعات برقم {InvoiceId}";
    }
}
