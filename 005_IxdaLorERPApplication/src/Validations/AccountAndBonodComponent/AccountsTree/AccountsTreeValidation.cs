/*
 * Validates account-tree requests for create, load-by-id and edit, and each one starts with the
 * base permission check. The id-based paths load the tree from the unit of work into a field
 * exposed through AccountsTree, so after a successful check the caller can use the loaded entity
 * without fetching it again. Failures return false and set Response to NotFound, Conflict or the
 * collected field errors.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using AccountsTreeEntity = IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.AccountsTree;

namespace IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.AccountsTree
{
    public class AccountsTreeValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Stays null until an id-based overload runs. Each such call overwrites it, and it is set
        /// to null when the lookup finds nothing.
        /// </summary>
        private AccountsTreeEntity _accountTree;

        public AccountsTreeEntity AccountsTree => _accountTree;
        public AccountsTreeValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }


        public async Task<bool> IsCorrectAsync(IAccountTreeModel model,EnumPermission permission)
        {
            if (!await base.IsCorrectAsync( permission))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            // Create path checks only the name, and a match yields Conflict.
            if (await _unitOfWork.AccountsTrees.IsExist(model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.AccountsTreeExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Checks only permission and existence, and no model is validated. A found tree is kept
        /// for the caller through AccountsTree.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }
            _accountTree = await _unitOfWork.AccountsTrees.FindAsync(id, true);
            if (_accountTree == null)
            {
                Response = Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        /// <summary>
        /// Edit path checks existence first, so a missing tree reports NotFound even when the model
        /// itself is invalid.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id,  IAccountTreeModel model,EnumPermission permission)
        {
            if (!await base.IsCorrectAsync( permission))
            {
                return await Task.FromResult(false);
            }
            _accountTree = await _unitOfWork.AccountsTrees.FindAsync(id, true);
            if (_accountTree == null)
            {
                Response = Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);
                return await Task.FromResult(false);
            }

            // Like the create path, this path runs the required-name check before the
            // uniqueness lookup.
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            // The lookup receives the tree id together with the new name, and a match yields the
            // same Conflict message as creation.
            if (await _unitOfWork.AccountsTrees.IsExist(id,model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.AccountsTreeExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }


        private async Task<bool> ValidatePropertyAsync(IAccountTreeModel model)
        {
            // Name is the only field checked, and Response is built from the whole Validator when
            // it holds any error.
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.AccountTreeName);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
