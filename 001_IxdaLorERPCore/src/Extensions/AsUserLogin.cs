/*
 * Builds a user's login model: identity, the names of the permissions granted through their group,
 * department details and the must-change-password flag.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Login;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;
public static class AsUserLogin
{
    public static Expression<Func<User, OutputModel>> Model
    => u => new()
    {
        Id = u.Id,
        Name = u.Name,
        PermissionsNames = u.Group.Permissions.Select(p => p.Permission.Name).ToList(),
        DepartmentId = u.DepartmentId,
        IsMainDepartment = u.Department != null && u.Department.IsMain,
        MustChangePassword = u.MustChangePassword
    };
    public static OutputModel ToLoginModel(this User user)
        => Model.Compile()(user);
}
