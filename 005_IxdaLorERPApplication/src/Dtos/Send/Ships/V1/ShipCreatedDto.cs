/*
 * Carries the V1 creation event of a ship: its identity, descriptive strings and creation stamp.
 * ShipDtoExtensions.ToCreatedDto fills it, and it is logged as an Add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.Ships.V1
{
    public class ShipCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Ship);
        public string EventType => "Created";
        public int Version => 1;
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Number is a string here, unlike the int numbers on invoices and suppliers, and the
        /// mapper copies it without parsing.
        /// </summary>
        public string Number { get; set; }
        public string OwnerName { get; set; }
        public string ReferenceNumber { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// The audit line is formatted with the ship label and the Name held at mapping time.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageName, "سفينة", Name);
    }
}
