/*
 * Carries a newly created item damage record as a version-1 audit event. Fixed properties give the
 * aggregate, event type, version and audit action. Settable properties hold the record's header
 * values and its detail lines, and BuildAuditDescription turns the state and number into a log
 * text.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    public class ItemDamageCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ItemDamage);

        public string EventType => "Created";

        public int Version => 1;

        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public int Number { get; set; }

        public string Note { get; set; }

        public decimal TotalPrice { get; set; }

        public DamageState DamageState { get; set; }

        public DateTime Date { get; set; }

        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// Starts as an empty list, so reading Details yields no null unless a producer assigns
        /// null.
        /// </summary>
        public List<ItemDamageDetailDto> Details { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Picks the first Arabic label only when DamageState is Adjustment, and any other state
        /// gets the second label. The chosen label and Number then fill the InsertMessageNumber
        /// template as its two arguments.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageNumber, DamageState == DamageState.Adjustment ? "عملية تسوية المخزن" : "عملية تلف اصناف", Number);
    }
}
