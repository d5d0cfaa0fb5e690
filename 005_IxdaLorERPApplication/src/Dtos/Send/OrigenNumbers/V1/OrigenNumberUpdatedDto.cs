/*
 * Carries an updated OrigenNumber with its previous and current names plus creation and update
 * stamps. The audit line passes OldName, then Name, to the UpdateMessage resource.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1
{
    public class OrigenNumberUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "OrigenNumber";
        public string EventType => "Updated";
        public int Version => 1;
        public Guid OrigenNumberId { get; set; }
        public string Name { get; set; } = string.Empty;

        // string بدل ProductOrigenNumber
        public string OldName { get; set; }  = string.Empty;
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// Argument order matters: after the label, OldName comes before Name, so with OldName "A1"
        /// and Name "A2" the values go in as "A1" then "A2".
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, "الرقم الاصلي", OldName, Name);     //  "تم تعديل الرقم الاصلي - من : <Old> الى : <New>"
    }
}
