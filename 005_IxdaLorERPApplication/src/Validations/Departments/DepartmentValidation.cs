/*
 * Checks department inputs for create, update and delete. Create and update check permission with
 * fromController false and require a name. They then reject a name that is already taken and a
 * second main department. Delete checks permission, that the department exists, and that it has no
 * child departments. Every stage that fails sets Response and returns false at once. The
 * main-department rule is answered by HasExistingMainDepartmentAsync, which loads every department
 * and scans the list in memory.
 */
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Departments
{
    /// <summary>
    /// Department checks. The name is matched against the Departments repository, and only one
    /// department may be marked as main.
    /// </summary>
    public class DepartmentValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;
        /// <summary>
        /// Set only by the two-parameter constructor; the single-parameter constructor leaves it
        /// null.
        /// </summary>
        private readonly Contracts.Services.IDepartmentHierarchyValidator? _hierarchyValidator;

        public DepartmentValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        
        public DepartmentValidation(ApplicationParameters parameters, Contracts.Services.IDepartmentHierarchyValidator hierarchyValidator) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
            _hierarchyValidator = hierarchyValidator;
        }

        public async Task<bool> IsCorrectAsync(IDepartment model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return false;
            if (!await ValidatePropertyAsync(model)) return false;
            // Name uniqueness is looked up through Departments, and fails with the
            // locker message.
            if (await _unitOfWork.Departments.IsNameTakenAsync(model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.LockerExist);
                return false;
            }
            
            // Because && short-circuits, the main-department scan runs only when the incoming
            // model is marked IsMain, so non-main departments skip loading all departments.
            if (model.IsMain && await HasExistingMainDepartmentAsync())
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, "يوجد فرع رئيسي بالفعل. يجب إزالة IsMain من الفرع الحالي أولاً");
                return false;
            }
            
            return true;
        }

        public async Task<bool> IsCorrectAsync(Guid id, IDepartment model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return false;
            if (!await ValidatePropertyAsync(model)) return false;
            
            // التحقق من أن الاسم غير مستخدم بواسطة قسم آخر
            if (await _unitOfWork.Departments.IsNameTakenAsync(model.Name, id))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.LockerExist);
                return false;
            }
            
            // Passing id excludes the department being edited, so re-saving the current main
            // department with IsMain still set passes this check.
            if (model.IsMain && await HasExistingMainDepartmentAsync(id))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, "يوجد فرع رئيسي بالفعل. يجب إزالة IsMain من الفرع الحالي أولاً");
                return false;
            }
            
            return true;
        }
        
        public async Task<bool> IsCorrectForDeleteAsync(Guid id, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return false;
            
            // تحميل القسم
            var department = await _unitOfWork.Departments.FindAsync(id);
            // The record has to be loaded because the child lookup below uses its Number rather
            // than the id. A missing id fails with BadRequest, saying the selected department does
            // not exist, before any child lookup runs.
            if (department == null)
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.BadRequest, "القسم المحدد غير موجود");
                return false;
            }
            
            // التحقق من وجود أقسام فرعية
            if (await _unitOfWork.Departments.HasChildrenAsync(department.Number))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, "لا يمكن حذف قسم لديه أقسام فرعية");
                return false;
            }
            
            return true;
        }

        private async Task<bool> ValidatePropertyAsync(IDepartment model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.LockerName);
            // Only the name is required here; a missing one gives BadRequest from the Validator
            // errors.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Example with departments A (main) and B: updating B with IsMain and excludeId B finds A
        /// and returns true, while updating A with excludeId A finds no other main department and
        /// returns false. With excludeId null, as on create, any main department counts.
        /// </summary>
        private async Task<bool> HasExistingMainDepartmentAsync(Guid? excludeId = null)
        {
            var allDepartments = await _unitOfWork.Departments.GetAllAsync();
            return allDepartments.Any(d => d.IsMain && (excludeId == null || d.Id != excludeId.Value));
        }
    }
}
