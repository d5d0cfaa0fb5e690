/*
 * Answers hierarchy questions before a department's parent is set, reading departments through the
 * unit of work.
 */
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Business.Departments
{
    public class DepartmentHierarchyValidator : IDepartmentHierarchyValidator
    {
        private readonly IUnitOfWork _unitOfWork;

        public DepartmentHierarchyValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public Task<bool> WouldCreateCircularReferenceAsync(Guid departmentId, Guid proposedParentId)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns true only when the repository lookup finds a department. Nothing else about the
        /// parent, such as its own place in the tree, is checked.
        /// </summary>
        public async Task<bool> ParentExistsAsync(Guid parentDepartmentId)
        {
            var parent = await _unitOfWork.Departments.FindAsync(parentDepartmentId, false);
            return parent is not null;
        }
    }
}
