/*
 * Decides whether department filtering applies, which department id it uses, and which ids descend
 * from a department.
 */
namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IDepartmentFilterService
    {
        bool ShouldApplyFilter();
        Guid? GetFilterDepartmentId();
        Task<IReadOnlyList<Guid>> GetDescendantDepartmentIdsAsync(Guid departmentId);
    }
}
