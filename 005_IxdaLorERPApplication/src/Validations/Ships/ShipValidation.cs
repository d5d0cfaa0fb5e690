/*
 * Checks ships before create and update. Permission comes first, then a required Name, then a
 * name-uniqueness query against the ship repository. Unlike the sibling validations shown here, it
 * passes true as the second argument of the base permission check. Create looks up the name alone,
 * while update also hands the ship id to the lookup.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Ships;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Ships
{
    public class ShipValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public ShipValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            // Both overloads pass true here, whereas the other validations pass false, so any
            // change should keep create and update in step.
            if (!await base.IsCorrectAsync(permission, true))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Ships.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ShipExists);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update overload: the id is passed with the name to IsExistAsync, and a match fails with
        /// the same ShipExists message as creation.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, true))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Ships.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ShipExists);
                return await Task.FromResult(false);
            }


            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator
                .IsRequired(model.Name, "Name", Titles.ShipName);

            // A missing Name is recorded under the key Name, and any recorded error ends
            // validation here with BadRequest before the repository is queried.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

    }
}
