/*
 * Read-only view of the signed-in user: its id, name, permission names, department and tenant, and
 * checks against one permission or a list of them.
 */
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Core.Abstractions
{
    public interface IUserLogin
    {
        Guid Id { get; }
        string Name { get; }
        List<string> Permissions { get; }
        bool IsMainDepartment { get; }
        bool HasPermission(EnumPermission permission);
        bool HasPermission(List<EnumPermission> permissions);
        Guid? DepartmentId { get; }
        string TenantId { get; }
    }
}
