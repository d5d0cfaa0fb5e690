/*
 * Maps a FastMenu entity into its three payloads, replacing a null menu name with an empty string
 * each time.
 */
using IxdaLor.ERP.Core.Entities.FastMenus;

namespace IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1
{
    public static class FastMenuDtoExtensions
    {
        public static FastMenuCreatedDto ToCreatedDto(this FastMenu f)
            => new FastMenuCreatedDto
            {
                FastMenuId = f.Id,
                Name = f.Name ?? string.Empty
            };

        /// <summary>
        /// oldName is copied as given, with no null fallback, unlike the current name. For example,
        /// a menu whose name is now null yields Name "" and OldName set to the caller's value.
        /// </summary>
        public static FastMenuUpdatedDto ToUpdatedDto(this FastMenu f, string oldName)
            => new FastMenuUpdatedDto
            {
                FastMenuId = f.Id,
                Name = f.Name ?? string.Empty,
                OldName = oldName
            };

        public static FastMenuDeletedDto ToDeletedDto(this FastMenu f)
            => new FastMenuDeletedDto
            {
                FastMenuId = f.Id,
                Name = f.Name ?? string.Empty
            };
    }
}
