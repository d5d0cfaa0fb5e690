/*
 * Carries a created place, with its type name and optional parent, as a version-1 event; the audit
 * label is chosen from PlaceType through PlaceTypeUserLogModel.Resolve.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Places.V1
{
    //  Places Commands
    public class PlaceCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Place";
        public string EventType => "Created";
        public int Version => 1;
        public Guid PlaceId { get; set; }
        public string Name { get; set; } = default!;
        public string PlaceType { get; set; } = default!;
        /// <summary>
        /// Null for a place without a parent; it does not affect the audit text.
        /// </summary>
        public Guid? ParentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, PlaceTypeUserLogModel.Resolve(PlaceType), Name);    //  "تم إضافة بلد"
    }
}
