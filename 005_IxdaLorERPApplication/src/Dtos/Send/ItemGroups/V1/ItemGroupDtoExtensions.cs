/*
 * Builds the created, updated and deleted event objects from an ItemGroup entity. Every builder
 * copies the entity id and replaces a null name with an empty string. The update builder also
 * takes the name read before the change, since by then the entity holds only the new one.
 */
using IxdaLor.ERP.Core.Entities.ItemGroups;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1
{
    public static class ItemGroupDtoExtensions
    {
        public static ItemGroupCreatedDto ToCreatedDto(this ItemGroup g)
            => new()
            {
                ItemGroupId = g.Id,
                Name = g.Name ?? string.Empty,
                Sizelevel = g.Sizelevel,
                Quantity = g.Quantity,
            };

        /// <summary>
        /// Call this with the name captured before the entity was changed; passing the current name
        /// makes the audit text show the same name twice.
        /// </summary>
        public static ItemGroupUpdatedDto ToUpdatedDto(this ItemGroup g, string oldName)
            => new()
            {
                ItemGroupId = g.Id,
                Name = g.Name ?? string.Empty,
                OldName = oldName,
                Sizelevel = g.Sizelevel,
                Quantity = g.Quantity,
            };

        public static ItemGroupDeletedDto ToDeletedDto(this ItemGroup g)
            => new()
            {
                ItemGroupId = g.Id,
                Name = g.Name ?? string.Empty,
            };
    }
}
