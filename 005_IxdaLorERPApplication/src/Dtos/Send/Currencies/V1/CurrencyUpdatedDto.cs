/*
 * Version 1 Currency "Updated" payload carrying the currency's full current state and update
 * stamps. A previous name is kept only on the object, for the edit audit sentence.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Currencies.V1
{
    public class CurrencyUpdatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Currency";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid CurrencyId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public decimal ExchangeRate { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// JsonIgnore keeps OldName out of the serialized event. It is non-nullable but has no
        /// initializer, so it stays null unless the mapper or a caller sets it.
        /// </summary>
        [JsonIgnore]
        public string OldName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "عُملة", OldName, Name);
    }
}
