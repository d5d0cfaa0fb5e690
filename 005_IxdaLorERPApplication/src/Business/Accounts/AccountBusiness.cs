/*
 * Account operations gated by permissions. Each method except GetAccountDetailsByAccountIdAsync
 * first asks AccountValidation for a permission, and for create and edit also checks the input
 * model, then returns the validator's Response on failure. Reads go straight to UnitOfWork
 * repositories. Create and update are sent as MediatR commands through the mediator taken from
 * ApplicationParameters, so the command handlers do the writes.
 */
using MediatR;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.Accounts.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Accounts.Commands.Update;
using IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.Account;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.AccountsTrees;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.WalletModels;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using AccountDetailModels = IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using AccountsTreeModels = IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using OutputAccountModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountModels.OutputModel;

namespace IxdaLor.ERP.Application.Business.Accounts;

public class AccountBusiness : Business
{
    private readonly AccountValidation _validation;
    private readonly IMediator _mediator;

    public AccountBusiness(ApplicationParameters parameters)
        : base(parameters)
    {
        // The validator and the mediator both come from the same parameters that are passed to the
        // base Business.
        _validation = new AccountValidation(parameters);
        _mediator = parameters.Mediator;
    }

    public async Task<Response<ICollection<AccountsTreeModels.OutputModel>>> LoadAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree))
            return _validation.Response;

        var tree = await UnitOfWork.AccountsTrees.GetAccountsTreeAsync();
        // The loaded tree is converted with ToModel before it is wrapped in a success response.
        return Response.Success(tree.ToModel());
    }

    public async Task<Response<OutputAccountModel>> CreateAsync(InputModel model)
    {
        // This overload checks the input model along with AddAccount, and the command's response
        // is returned unchanged.
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddAccount))
            return _validation.Response;

        return await _mediator.Send(new CreateAccountCommand(model));
    }

    public async Task<Response<string>> EditeAsync(EditModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.EditAccount))
            return _validation.Response;

        var result = await _mediator.Send(new UpdateAccountCommand(model.AccountId, model));

        // A failed command result is re-wrapped as a Response<string> so it fits this method's
        // return type. On success, only the updated model's Name is handed to SuccessEdit.
        if (!result.IsValid)
            return new Response<string>(result);

        return Response.SuccessEdit(result.Model.Name);
    }

    public async Task<Response<PaginationModel<OutputAccountModel>>> SearchAsync(Guid accountTreeId, FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree))
            return _validation.Response;

        var pagination = await UnitOfWork.Accounts.SearchAsync(accountTreeId, model, AsAccount.OutputModel);
        return Response.Success(pagination);
    }

    /// <summary>
    /// Unlike the id-based search, which needs ViewAccountTree, this lookup by tree number requires
    /// ViewAccount.
    /// </summary>
    public async Task<Response<PaginationModel<OutputAccountModel>>> SearchAsync(string accountTreeNumber, FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccount))
            return _validation.Response;

        var pagination = await UnitOfWork.Accounts.SearchAsync(accountTreeNumber, model, AsAccount.OutputModel);
        return Response.Success(pagination);
    }

    public async Task<Response<ICollection<AccountDetailModels.OutputModel>>> GetAccountDetails(Guid id, AccountDetailModels.FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree))
            return _validation.Response;

        // ToList materializes the query, and the explicit type argument makes Success build a
        // Response of ICollection rather than of List, matching the return type.
        var accountDetailOutputModels = (await UnitOfWork.AccountDetails.GetAccountDetailsByAccountId(id, model)).ToList();
        return Response.Success<ICollection<AccountDetailModels.OutputModel>>(accountDetailOutputModels);
    }

    public async Task<Response<ICollection<WalletOptionModel>>> GetAccountWalletsAsync(Guid accountId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree))
            return _validation.Response;

        // Uses the same materialize-and-type-argument pattern as GetAccountDetails, here for the
        // account's wallet options.
        var wallets = (await UnitOfWork.Accounts.GetAccountWalletsAsync(accountId)).ToList();
        return Response.Success<ICollection<WalletOptionModel>>(wallets);
    }
    /// <summary>
    /// Runs the same detail query as GetAccountDetails, with no permission step before it.
    /// </summary>
    public async Task<Response<ICollection<AccountDetailModels.OutputModel>>> GetAccountDetailsByAccountIdAsync(Guid id, AccountDetailModels.FilterModel model)
    {
        var accountDetailOutputModels = (await UnitOfWork.AccountDetails.GetAccountDetailsByAccountId(id, model)).ToList();
        return Response.Success<ICollection<AccountDetailModels.OutputModel>>(accountDetailOutputModels);
    }
}
