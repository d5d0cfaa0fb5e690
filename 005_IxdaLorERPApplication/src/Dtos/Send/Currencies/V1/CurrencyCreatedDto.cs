/*
 * Version 1 Currency "Created" payload, keyed by CurrencyId, with the code, exchange rate and
 * editability flag; its add audit sentence uses the fixed label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Application.Dtos.Send.Currencies.V1
{
    public class CurrencyCreatedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Currency";
        public string EventType => "Created";
        public int Version => 1;

        public Guid CurrencyId { get; set; }
        /// <summary>
        /// Name and Code start as empty strings, so a payload built without the mapper formats an
        /// empty name rather than a null one.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public decimal ExchangeRate { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "عُملة", Name);
    }
}
