/*
 * Version 1 Customer "Created" payload describing the customer and its linked account: allowed
 * value, payment period, contacts, VIP and completeness flags, default sale type, price level,
 * invoice language and department. The add audit sentence uses the fixed label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Customers.V1
{
    public class CustomerCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Customer";
        public string EventType => "Created";
        public int Version => 1;

        public Guid CustomerId { get; set; }
        public Guid AccountId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Holds the customer's type enum as a plain int, cast by the mapper.
        /// </summary>
        public int Type { get; set; }
        public decimal AllowedValue { get; set; }
        public int MaximumPaymentPeriod { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public string? SecondPhoneNumber { get; set; }
        public bool IsVIP { get; set; }
        public bool IsCompletedData { get; set; }
        public string Email { get; set; }
        public string Note { get; set; }
        public DateTime StartDate { get; set; }
        public PaymentType? DefaultSaleType { get; set; }
        /// <summary>
        /// Defaults to 1 when the payload is built directly; the mapper overwrites it with the
        /// customer's own level.
        /// </summary>
        public byte PriceLevel { get; set; } = 1;
        public int? InvoiceLanguage { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "زبون", Name);
    }
}
