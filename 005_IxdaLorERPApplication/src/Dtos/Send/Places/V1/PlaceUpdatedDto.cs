/*
 * Carries an updated place with its previous and current names as a version-1 event; the audit
 * text passes the resolved type label, OldName and Name to UpdateMessage in that order.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Places.V1
{
    public class PlaceUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "Place";
        public string EventType => "Updated";
        public int Version => 1;
        public Guid PlaceId { get; set; }
        public string Name { get; set; } = default!;
        public string PlaceType { get; set; } = default!;
        public Guid? ParentId { get; set; }

        // string بدل Place 
        public string OldName { get; set; } = default!;

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, PlaceTypeUserLogModel.Resolve(PlaceType), OldName, Name);  //  "تم تعديل بلد - من : <Old> الى : <New>"
    }
}
