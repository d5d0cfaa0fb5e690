/*
 * Checks user-group input in three cases: create, update, and an id-only case that refuses groups
 * with users. Every public method starts with the inherited permission check. The create and
 * update checks then apply the Name rule and a name-uniqueness query through the unit of work. The
 * id-only check skips field rules and asks the repository whether the group has users. The first
 * failing step ends the method with false, and steps of this class record their reason in the
 * inherited Response.
 */
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.Group
{
    public class GroupValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// If any group already holds the name, the check fails with GroupExist.
        /// </summary>
        public async Task<bool> IsCorrectAsync(IGroupModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Groups.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.GroupExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Differs from the create check only in passing the id to the uniqueness query along with
        /// the name.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, IGroupModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Groups.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.GroupExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Errors are counted after the Name rule, so any entry in Validator.Errors yields a
        /// BadRequest response built from the Validator.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(IGroupModel model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.GroupName);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// The parameter order, permission first and then id, keeps this overload apart from the
        /// create one. No model or field rule is involved here. A group for which HasUsresAsync
        /// returns true fails with GroupHasUsers.
        /// </summary>
        public async Task<bool> IsCorrectAsync(EnumPermission permission, Guid id)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Groups.HasUsresAsync(id))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.GroupHasUsers);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
