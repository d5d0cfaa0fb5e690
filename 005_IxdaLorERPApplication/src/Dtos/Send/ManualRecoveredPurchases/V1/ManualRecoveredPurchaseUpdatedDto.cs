/*
 * Reports an edited manual recovered purchase as a version-1 audit event with its header values
 * and full detail list, including each line's locations.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1
{
    public class ManualRecoveredPurchaseUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ManualRecoveredPurchase);

        public string EventType => "Updated";

        public int Version => 1;

        public Guid Id { get; set; }

        public Guid? DepartmentId { get; set; }

        public int Number { get; set; }

        public decimal Total { get; set; }

        public DateTime Date { get; set; }

        public decimal PaidValue { get; set; }

        public Guid? PaymentAccountId { get; set; }

        /// <summary>
        /// Starts empty, so Details is not null unless a producer assigns null.
        /// </summary>
        public List<ManualRecoveredPurchaseDetailDto> Details { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Formats UpdateMessageNumber with a fixed Arabic label and Number only. Unlike the item
        /// and locker updates, no old value appears in the text.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessageNumber, "مسترد مشتريات يدوي", Number);
    }
}
