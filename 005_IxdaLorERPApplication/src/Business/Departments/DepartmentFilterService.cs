/*
 * Decides whether department data should be narrowed for the current user, and which departments
 * that narrowing covers. The current user's branch id is used as the department to filter on. A
 * department's descendants are found by using its Number as a prefix in a repository query.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Business.Departments
{
    public class DepartmentFilterService : IDepartmentFilterService
    {
        private readonly ICurrentUser _currentUser;
        private readonly IUnitOfWork _unitOfWork;

        public DepartmentFilterService(ICurrentUser currentUser, IUnitOfWork unitOfWork)
        {
            _currentUser = currentUser;
            _unitOfWork = unitOfWork;
        }

        public bool ShouldApplyFilter()
        {
            // Apply filter when user is in a specific branch department context
            return _currentUser.CurrentBranchId.HasValue;
        }

        public Guid? GetFilterDepartmentId()
        {
            // Returns the same value that ShouldApplyFilter tests, so it is null exactly when no
            // filter applies.
            return _currentUser.CurrentBranchId;
        }

        /// <summary>
        /// If the id matches no department, the result is a one-item list holding just that id, so
        /// a caller filtering on it still matches the requested department.
        /// </summary>
        public async Task<IReadOnlyList<Guid>> GetDescendantDepartmentIdsAsync(Guid departmentId)
        {
            var department = await _unitOfWork.Departments.FindAsync(departmentId, false);
            if (department == null)
            {
                return new List<Guid> { departmentId }.AsReadOnly();
            }

            // Use the department's Number as prefix to find all descendants
            var prefix = department.Number;
            return await _unitOfWork.Departments.GetByNumberPrefixAsync(prefix);
        }
    }
}
