/*
 * Validates a manufacturing process in three steps: the inherited permission check, the field
 * rules, and then a duplicate-number lookup whose form depends on whether the model carries an Id.
 * Unlike the sibling validators, its messages are literal strings rather than resource entries,
 * and it returns plain bools instead of awaited results.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validations.ManufacturingProcesses
{
    public class ManufacturingValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public ManufacturingValidation(Application.ApplicationParameters parameters)
            : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return false;

            if (!await ValidatePropertyAsync(model))
                return false;

            // When an Id is present, the lookup takes that Id as well as the number. Without one
            // it takes only the number. Both branches fail with the same literal message.
            if (model.Id.HasValue)
            {
                if (await _unitOfWork.Manufacturings.IsExistAsync(model.Id.Value, model.Number))
                {
                    Response = Response.Fail(ResponseState.BadRequest, "رقم العملية موجود مسبقاً");
                    return false;
                }
            }
            else
            {
                if (await _unitOfWork.Manufacturings.IsExistAsync(model.Number))
                {
                    Response = Response.Fail(ResponseState.BadRequest, "رقم العملية موجود مسبقاً");
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.MoreThanZero(model.Number, nameof(model.Number), "رقم العملية");
            await Validator.IsRequired(model.InventoryId, nameof(model.InventoryId), "المخزن");

            // This check runs before the Validator error count is read. A model with no process
            // details, whether the list is null or empty, therefore fails with the details message
            // alone, and any Number or InventoryId errors already recorded are left out of
            // Response.
            if (model.ProcessDetails == null || model.ProcessDetails.Count == 0)
            {
                Response = Response.Fail(ResponseState.BadRequest, "يجب إضافة تفاصيل العملية");
                return false;
            }

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return false;
            }

            return true;
        }
    }
}
