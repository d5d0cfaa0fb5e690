/*
 * Version 1 audit event for an edited help video, logged as an Edit, carrying the full current
 * state plus the nullable update stamp.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1
{
    public class HelpVideoUpdatedDto: IAuditableEvent
    {
        public string AggregateType => "HelpVideo";

        public string EventType => "Updated";

        public int Version => 1;

        public Guid Id { get; set; }
        public string? ScreenKey { get; set; }
        public string Title { get; set; } = null!;
        public string? FileName { get; set; }
        public HelpVideoCategory Category { get; set; }
        public ActivityDomain Domain { get; set; }
        public int SortOrder { get; set; }
        public string Keywords { get; set; } = null!;
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// UpdatedBy and UpdatedAt stay nullable like the entity's, so an entity without an edit
        /// stamp yields nulls here.
        /// </summary>
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// OriginalTitle is kept out of the JSON payload; it exists only so BuildAuditDescription
        /// can show the old and the new title.
        /// </summary>
        [JsonIgnore]
        public string? OriginalTitle { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "فيديو شرح", OriginalTitle, Title);
    }
}
