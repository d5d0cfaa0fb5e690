/*
 * Carries the V2 update event of a supplier: a full snapshot of its new fields, both ids and the
 * nullable update stamp, built by SupplierDtoExtensions.ToUpdatedDto. The audit line pairs the
 * pre-edit name with the new Name, and the event is logged as an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2
{
    public class SupplierUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Supplier);
        public string EventType => "Updated";
        public int Version => 2;
        public Guid SupplierId { get; set; }
        // تعديل جوهري: AccountId
        public Guid AccountId { get; set; }
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public string OwnerName { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public string SecondPhoneNumber { get; set; }
        public string Email { get; set; }
        public string Classification { get; set; }
        public DateTime? StartDate { get; set; }
        public string Note { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public Guid? DepartmentId { get; set; }
        /// <summary>
        /// System.Text.Json skips this property, so the previous name never reaches the payload and
        /// serves only the audit line.
        /// </summary>
        [JsonIgnore]
        public string OldName { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// Example: renaming a supplier from A to B with oldName A formats the label, A, B. If the
        /// caller passes a name read after the change, both name slots show B.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "مورد", OldName, Name);
    }
}
