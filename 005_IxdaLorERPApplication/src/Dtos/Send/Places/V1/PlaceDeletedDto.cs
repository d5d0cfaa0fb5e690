/*
 * Carries a deleted place's id, name and type name as a version-1 event; PlaceType picks the
 * Arabic label in the DeleteMessageName audit text.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Places.V1
{
    public class PlaceDeletedDto : IAuditableEvent
    {
        public string AggregateType => "Place";
        public string EventType => "Deleted";
        public int Version => 1;
        public Guid PlaceId { get; set; }
        public string Name { get; set; } = default!;
        /// <summary>
        /// Must hold an enum name such as "City"; unknown values resolve to the same label as
        /// "Country".
        /// </summary>
        public string PlaceType { get; set; } = default!;

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, PlaceTypeUserLogModel.Resolve(PlaceType), Name);   //  "تم حذف بلد: مصر"
    }
}
