/*
 * Version 1 audit event for a newly added help video, logged as an Add; ToCreatedDto copies every
 * listed field from the entity, including screen key, file name, category, activity domain, sort
 * order and keywords.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1
{
    public class HelpVideoCreatedDto: IAuditableEvent
    {
        public string AggregateType => "HelpVideo";

        public string EventType => "Created";

        public int Version => 1;

        public Guid Id { get; set; }
        public string? ScreenKey { get; set; }
        public string Title { get; set; } = null!;
        public string? FileName { get; set; }
        public HelpVideoCategory Category { get; set; }
        public ActivityDomain Domain { get; set; }
        public int SortOrder { get; set; }
        public string Keywords { get; set; } = null!;

        /// <summary>
        /// IsDeleted is copied as the entity holds it rather than fixed to false.
        /// </summary>
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Title alone fills the insert template after the video label.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "فيديو شرح", Title);
    }
}
