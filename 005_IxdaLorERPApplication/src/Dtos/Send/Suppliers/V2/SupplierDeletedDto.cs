/*
 * V2 supplier deletion event whose only serialized data field is DepartmentId. The supplier id,
 * account id and name are held in memory but are skipped by System.Text.Json. It is logged as a
 * Delete.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2
{
    public class SupplierDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Supplier);
        public string EventType => "Deleted";
        public int Version => 2;
        public Guid? DepartmentId { get; set; }
        [JsonIgnore]
        public Guid SupplierId { get; set; }
        [JsonIgnore]
        public Guid AccountId { get; set; }
        [JsonIgnore]
        public string Name { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Delete;
        /// <summary>
        /// The audit text uses Name, which ToDeletedDto reads from the supplier's Account, so that
        /// account must be loaded when the event is built.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.DeleteMessageName, "مورد", Name);
    }
}
