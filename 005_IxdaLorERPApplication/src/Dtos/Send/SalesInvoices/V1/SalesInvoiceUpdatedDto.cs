/*
 * Holds the full V1 snapshot of a sales invoice after an edit, built by ToUpdatedDto. It has the
 * same fields as SalesInvoiceCreatedDto plus OldNumber. The payload carries the whole new state
 * rather than a list of changed fields, and it is logged as an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "Updated";
        public int Version => 1;
        public Guid Id { get; set; }
        public Guid? DepartmentId { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Filled from ToUpdatedDto's oldNumber argument, not from the entity. When the caller
        /// passes the current number, OldNumber and Number are equal.
        /// </summary>
        public int OldNumber { get; set; }
        public int Type { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TotalReduction { get; set; }
        public decimal NetValue { get; set; }
        public decimal PaidValue { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// The true default matters only for instances not built by ToUpdatedDto, which always sets
        /// it from the entity.
        /// </summary>
        public bool IsCertified { get; set; } = true;
        public Guid TargetAccountId { get; set; }
        public Guid PaymentAccountId { get; set; }
        public Guid? MarketerAccountId { get; set; }
        public Guid UserId { get; set; }
        public Guid? InventoryId { get; set; }
        public Guid? CurrencyId { get; set; }
        public decimal? ExchangeRate { get; set; }
        public Guid? ShipId { get; set; }
        public Guid? PortId { get; set; }
        public string BankReference { get; set; }
        public bool IsInternalBranchInvoice { get; set; }
        public Guid? LinkedInvoiceId { get; set; }
        public List<SalesInvoiceDetailDto> Details { get; set; } = new();
        public List<SalesInvoicePaymentDto> Payments { get; set; } = new();
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// Only the new Number is passed to the format string; OldNumber is not, so a renumbering
        /// does not show in the audit line.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessageNumber, "فاتورة مبيعات", Number);
    }
}
