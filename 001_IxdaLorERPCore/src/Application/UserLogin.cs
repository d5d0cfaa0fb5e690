using IxdaLor.ERP.Core.Abstractions;

namespace IxdaLor.ERP.Core.Application;

/// <summary>
/// Permissions holds enum member names as text. Both HasPermission overloads compare against
/// EnumPermission.ToString() with ==, so a grant matches only on an exact, case-sensitive name.
/// </summary>
public class UserLogin : IUserLogin
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public List<string> Permissions { get; set; } = new List<string>();
    public Guid? DepartmentId { get; set; }
    public string TenantId { get; set; } = "default";
    public bool IsMainDepartment { get; set; } = false;
    /// <summary>
    /// Not on IUserLogin, so code holding the interface cannot read this flag.
    /// </summary>
    public bool MustChangePassword { get; set; } = false;

    /// <summary>
    /// Branch selected by an admin in selector mode (one login, chosen branch).
    /// Null when the user is not in selector mode; in that case the login branch
    /// (DepartmentId) is the effective branch.
    /// </summary>
    public Guid? SelectedBranchId { get; set; }

    // Constructors
    public UserLogin()
    {
    }

    public UserLogin(Guid id, string name, List<string> permissions, Guid? departmentId)
    {
        Id = id;
        Name = name;
        Permissions = permissions;
        DepartmentId = departmentId;
    }

    public UserLogin(Guid id, string name, List<string> permissions, Guid? departmentId, bool isMainDepartment)
    {
        Id = id;
        Name = name;
        Permissions = permissions;
        DepartmentId = departmentId;
        IsMainDepartment = isMainDepartment;
    }

    public bool HasPermission(EnumPermission permissionName)
    {
        return Permissions.Any(p => p == permissionName.ToString());
    }

    public bool HasPermission(List<EnumPermission> permissions)
    {
        // True if any listed permission is granted. An empty list always gives false.
        return Permissions.Any(p => permissions.Any(per => per.ToString() == p));
    }
}
