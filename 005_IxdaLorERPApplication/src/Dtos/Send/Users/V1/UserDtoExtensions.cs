/*
 * Maps a User entity onto its created, updated and deleted audit events by direct field copy.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Dtos.Send.Users.V1;

public static class UserDtoExtensions
{
    public static UserCreatedDto ToCreatedDto(this User u) => new()
    {
        UserId = u.Id,
        Name = u.Name,
        Number = u.Number,
        GroupId = u.GroupId,
        DepartmentId = u.DepartmentId,
    };

    /// <summary>
    /// When oldName is omitted, the update description gets an empty old-name slot, because
    /// string.Format writes a null argument as empty text.
    /// </summary>
    public static UserUpdatedDto ToUpdatedDto(this User u, string? oldName = null) => new()
    {
        UserId = u.Id,
        Name = u.Name,
        Number = u.Number,
        GroupId = u.GroupId,
        DepartmentId = u.DepartmentId,
        OldName = oldName,
    };

    public static UserDeletedDto ToDeletedDto(this User u) => new()
    {
        UserId = u.Id,
        Name = u.Name,
    };
}
