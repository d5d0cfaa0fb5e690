/*
 * Validates suppliers on create, on a name-only path, and on update. Each public overload checks
 * permission, then field rules on the shared Validator, then uniqueness through the supplier
 * repository. The model paths test the name before the number, so a model with both values
 * duplicated reports only SupplierExist. The name-only overload checks a single required name and
 * its uniqueness.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Suplier
{
    public class SupplierValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public SupplierValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }


        /// <summary>
        /// Create path: Name must be present, Number must be above zero, and Classification must be
        /// selected before the two duplicate queries run.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);


            if (await _unitOfWork.Suppliers.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SupplierExist);
                return await Task.FromResult(false);
            }

            // IsExistAsync is called with Number here and with Name above, so the repository
            // overload that runs is chosen by the argument's type.
            if (await _unitOfWork.Suppliers.IsExistAsync(model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SupplierNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Name-only path for callers holding just a supplier name. It runs the required-name check
        /// and the name lookup, but not the number or classification rules.
        /// </summary>
        public async Task<bool> IsCorrectAsync(string name, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(name))
                return await Task.FromResult(false);


            if (await _unitOfWork.Suppliers.IsExistAsync(name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SupplierExist);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Update path: it follows the same order as create, but each lookup also receives the
        /// supplier id. A duplicated name is still reported before a duplicated number.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);


            if (await _unitOfWork.Suppliers.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SupplierExist);
                return await Task.FromResult(false);
            }

            if (await _unitOfWork.Suppliers.IsExistAsync(id, model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SupplierNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.SupplierName);
            await Validator.MoreThanZero(model.Number, "Number", Titles.SupplierNumber);
            await Validator.IsSelected(model.Classification, "Classification", Titles.SupplierClassification);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        /// <summary>
        /// Uses the same Name key and SupplierName title as the full model, so errors from this
        /// path read the same way.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(string name)
        {
            await Validator
                .IsRequired(name, "Name", Titles.SupplierName);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
