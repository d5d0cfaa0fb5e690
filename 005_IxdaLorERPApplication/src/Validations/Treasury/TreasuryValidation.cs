/*
 * Checks treasury create and update requests in three stages: the inherited permission check, a
 * required-name check, then a name-uniqueness lookup in the treasury repository. The first stage
 * that fails stores its failure in the inherited Response and returns false, so later stages never
 * run and callers read Response after a false result. Create and update differ only in the lookup,
 * where update also passes the record id.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Treasury
{
    public class TreasuryValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public TreasuryValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            // A denied permission stops here before any field or database check, and this method
            // sets no Response on this path.
            if (!await IsCorrectAsync(permission,false))
            {
                return await Task.FromResult(false);
            }

            if(!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            
            // A name already taken yields a Conflict response rather than BadRequest.
            if (await _unitOfWork.Treasuries.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.TreasuryExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
                        
            if (await _unitOfWork.Treasuries.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.TreasuryExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }




        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.TreasuryName);            

            // Counts every key on the shared Validator, not only Name, so any error already
            // recorded on this instance also fails here.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
