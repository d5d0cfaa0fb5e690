/*
 * Holds the full V1 snapshot of a newly created sales invoice: header amounts, account and
 * logistics references, and nested detail and payment lists.
 * SalesInvoiceDtoExtensions.ToCreatedDto fills it from the entity. The constant members mark it as
 * version 1 of the Created event on SalesInvoice, and it is logged as an Add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(SalesInvoice);
        public string EventType => "Created";
        public int Version => 1;
        public Guid Id { get; set; }
        public Guid? DepartmentId { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Type and Status hold the entity's enum values cast to int by ToCreatedDto, so the
        /// payload carries numeric codes, not names.
        /// </summary>
        public int Type { get; set; }
        public decimal TotalValue { get; set; } 
        public decimal TotalReduction { get; set; }
        public decimal NetValue { get; set; }
        public decimal PaidValue { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// The true default matters only for instances built without the mapper, because
        /// ToCreatedDto always overwrites it with the entity's flag.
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
        /// <summary>
        /// Both lists start empty, so a hand-built event serializes them as empty arrays instead of
        /// null.
        /// </summary>
        public List<SalesInvoiceDetailDto> Details { get; set; } = new();
        public List<SalesInvoicePaymentDto> Payments { get; set; } = new();
        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageNumber, "فاتورة مبيعات", Number);
    }
}
