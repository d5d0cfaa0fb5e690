/*
 * Builds the created, updated and deleted help video audit payloads from a HelpVideo entity;
 * created and updated copy the same core fields, and updated adds the edit stamp and the prior
 * title.
 */
using IxdaLor.ERP.Core.Domains.HelpVideos;

namespace IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1
{
    public static class HelpVideoDtoExtensions
    {
        /// <summary>
        /// A straight field copy; no value is defaulted or checked.
        /// </summary>
        public static HelpVideoCreatedDto ToCreatedDto(this HelpVideo v) => new()
        {
            Id = v.Id,
            ScreenKey = v.ScreenKey,
            Title = v.Title,
            FileName = v.FileName,
            Category = v.Category,
            Domain = v.Domain,
            SortOrder = v.SortOrder,
            Keywords = v.Keywords,
            IsDeleted = v.IsDeleted,
            CreatedBy = v.CreatedBy,
            CreatedAt = v.CreatedAt
        };

        /// <summary>
        /// originalTitle defaults to null, and then the description's old-title slot receives null,
        /// which string.Format renders as an empty string; pass the title read before the edit to
        /// show both titles.
        /// </summary>
        public static HelpVideoUpdatedDto ToUpdatedDto(this HelpVideo v, string? originalTitle = null) => new()
        {
            Id = v.Id,
            ScreenKey = v.ScreenKey,
            Title = v.Title,
            FileName = v.FileName,
            Category = v.Category,
            Domain = v.Domain,
            SortOrder = v.SortOrder,
            Keywords = v.Keywords,
            IsDeleted = v.IsDeleted,
            CreatedBy = v.CreatedBy,
            CreatedAt = v.CreatedAt,
            UpdatedBy = v.UpdatedBy,
            UpdatedAt = v.UpdatedAt,
            OriginalTitle = originalTitle
        };

        /// <summary>
        /// The id names the deleted video; the title is copied only for the description.
        /// </summary>
        public static HelpVideoDeletedDto ToDeletedDto(this HelpVideo v) => new()
        {
            Id = v.Id,
            DeletedTitle = v.Title
        };
    }
}
