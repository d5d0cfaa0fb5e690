/*
 * Version 1 Customer "Updated" payload mirroring the created payload's fields, plus update stamps.
 * The account name from before the edit is held only in memory, for the edit audit sentence.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Customers.V1
{
    public class CustomerUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Customer";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid CustomerId { get; set; }
        public Guid AccountId { get; set; }
        public string Name { get; set; } 
        public int Type { get; set; }
        public decimal AllowedValue { get; set; }
        public int MaximumPaymentPeriod { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; } 
        public string SecondPhoneNumber { get; set; }
        public bool IsVIP { get; set; }
        public bool IsCompletedData { get; set; }
        public string Email { get; set; } 
        public string Note { get; set; }
        public DateTime StartDate { get; set; }
        public PaymentType? DefaultSaleType { get; set; }
        /// <summary>
        /// Starts at 1, but ToUpdatedDto overwrites it from the entity.
        /// </summary>
        public byte PriceLevel { get; set; } = 1;
        /// <summary>
        /// Invoice language enum as an int?; null when the customer has none.
        /// </summary>
        public int? InvoiceLanguage { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// Copied from the customer and may be null.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// JsonIgnore keeps the old name out of the serialized event. BuildAuditDescription reads
        /// it together with the current Name; for example, OldName "Shop A" and Name "Shop B" fill
        /// the update message in that order.
        /// </summary>
        [JsonIgnore]
        public string OldName { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "زبون", OldName, Name);
    }
}
