/*
 * Checks a proposed parent change: whether it would create a cycle and whether the parent exists.
 */
namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IDepartmentHierarchyValidator
    {
        Task<bool> WouldCreateCircularReferenceAsync(Guid departmentId, Guid proposedParentId);
        Task<bool> ParentExistsAsync(Guid parentDepartmentId);
    }
}
