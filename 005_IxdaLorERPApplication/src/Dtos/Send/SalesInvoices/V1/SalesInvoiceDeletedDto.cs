/*
 * Carries the minimal V1 deletion event of a sales invoice: its id, department, target account and
 * number. ToDeletedDto fills it, and it is logged as a Delete.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "Deleted";
        public int Version => 1;
        public Guid Id { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid TargetAccountId { get; set; }
        public int Number { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Delete;
        /// <summary>
        /// Messages.DeleteMessageNumber is formatted with the entity label, followed by Number in
        /// both remaining argument positions.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageNumber, "فاتورة مبيعات", Number, Number);
    }
}
