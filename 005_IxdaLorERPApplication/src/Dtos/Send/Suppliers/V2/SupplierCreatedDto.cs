/*
 * Carries the V2 creation event of a supplier, identifying it by both the supplier row id and the
 * account id. It also holds contact details, the classification as text and a creation stamp.
 * SupplierDtoExtensions.ToCreatedDto fills it, and it is logged as an Add whose audit line uses
 * Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2
{
    /// <summary>
    /// إصدار العقد V2 بعد التوحيد: AccountId بدلاً من Id في الحقل الجذري
    /// </summary>
    public class SupplierCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Supplier);
        public string EventType => "Created";
        public int Version => 2;

        // معرف السجل في جدول الموردين
        public Guid SupplierId { get; set; }

        // معرف الحساب (الهوية الجديدة للمورد)
        public Guid AccountId { get; set; }

        /// <summary>
        /// ToCreatedDto reads this from the supplier's Account, not from a field on the supplier
        /// row.
        /// </summary>
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public string OwnerName { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public string SecondPhoneNumber { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Always a string, whatever the entity's type, because the mapper stores the result of
        /// calling ToString on the supplier's Classification.
        /// </summary>
        public string Classification { get; set; }
        public DateTime? StartDate { get; set; }
        public string Note { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Null when the supplier has no department. Unlike the invoice mapper, nothing here forces
        /// a value.
        /// </summary>
        public Guid? DepartmentId { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Add;

        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageName, "مورد", Name);
    }
}
