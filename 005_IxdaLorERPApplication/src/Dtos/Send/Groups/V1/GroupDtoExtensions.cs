/*
 * Maps a Group entity to its created, updated or deleted audit payload; the updated form also
 * takes the name the group had before the edit.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Groups.V1
{
    public static class GroupDtoExtensions
    {
        /// <summary>
        /// Permission links whose Permission or Name is null are dropped, and the rest keep their
        /// order in Permissions, duplicates included; a group with no links yields an empty list.
        /// </summary>
        public static GroupCreatedDto ToCreatedDto(this Group g) => new()
        {
            Id = g.Id,
            Name = g.Name,
            PermissionNames = g.Permissions
                .Where(p => p.Permission != null && p.Permission.Name != null)
                .Select(p => p.Permission.Name)
                .ToList()
        };

        /// <summary>
        /// oldName is taken as given while g.Name supplies the new name, so the caller reads the
        /// old one before changing the entity.
        /// </summary>
        public static GroupUpdatedDto ToUpdatedDto(this Group g, string oldName) => new()
        {
            Id = g.Id,
            Name = g.Name,
            OldName = oldName,
            PermissionNames = g.Permissions
                .Where(p => p.Permission != null && p.Permission.Name != null)
                .Select(p => p.Permission.Name)
                .ToList()
        };

        public static GroupDeletedDto ToDeletedDto(this Group g) => new()
        {
            Id = g.Id,
            Name = g.Name
        };
    }
}
