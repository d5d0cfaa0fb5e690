/*
 * Creates a new accounts-tree node as a child of an existing node. It checks the AddAccountTree
 * permission, loads the parent, and refuses to go deeper than the sixth level. It then gives the
 * child the parent's number plus the lowest free two-digit suffix. The entity is added, a Created
 * event is published with sequence 1, the entity's sequence is set to match, and only then is the
 * unit of work committed.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.AccountsTrees;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Create;

/// <summary>
/// Only Input.Name is read. The number and nature are derived from the parent.
/// </summary>
public record CreateAccountsTreeCommand(Guid ParentId, InputModel Input) : ICommand<OutputModel>;


public class CreateAccountsTreeCommandHandler : ICommandHandler<CreateAccountsTreeCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;


    public CreateAccountsTreeCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateAccountsTreeCommand request,
        CancellationToken cancellationToken)
    {
        //************** Start Authorization ***********************
        if (!_currentUser.HasPermission(EnumPermission.AddAccountTree))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        //************** End Authorization ***********************

        var parentAccount = await _unitOfWork.AccountsTrees.FindAsync(request.ParentId, true);
        if (parentAccount is null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);
        // A sixth-level parent would produce a seventh-level child, which is rejected.
        if (parentAccount.Level == AccountsTreeLevel.SixthLevel)
            return Response.Fail(ResponseState.BadRequest, Messages.UnacceptableAccountsSeventhLevel);


        var parentchilderensNumbers = await _unitOfWork.AccountsTrees.GetParentChilderensNumbers(request.ParentId);
        // The two-digit suffix allows 01 to 99, so a parent with 99 children has no number left to
        // hand out.
        if (parentchilderensNumbers.Count >= 99)
            return Response.Fail(ResponseState.BadRequest,
                    string.Format(Messages.AccountsTreeFull, parentAccount.Name));

        var newAccountTreeNumber = string.Empty;
        // The loop takes the lowest unused suffix, so gaps left by earlier deletions are reused.
        // For example, with parent "1203" and existing children "120301" and "120303", "120301" is
        // taken and the loop stops at "120302".
        for (int i = 1; i <= 99; i++)
        {
            newAccountTreeNumber = parentAccount.Number + i.ToString().PadLeft(2, '0');
            if (!parentchilderensNumbers.Any(n => n == newAccountTreeNumber))
                break;
        }

        // The nature is copied from the parent, so a child always starts with the same nature as
        // its parent.
        var accountTree = new Core.Entities.AccountingComponent.BonodAccount.AccountsTree
            (request.Input.Name
            , newAccountTreeNumber
            , true
            , parentAccount.Nature
            , parentAccount
            , true);

        await _unitOfWork.AccountsTrees.AddAsync(accountTree);

        // Sequence 1 marks the first event of this aggregate. SetSequence(1) on the next line
        // records the same value on the entity before the commit.
        await _eventPublisher.PublishAsync(
                        accountTree.ToCreatedDto(),
                        accountTree.Id,
                        sequence: 1,
                        cancellationToken);
        accountTree.SetSequence(1);

        await _unitOfWork.CompleteAsync();

        // Returns a create-success response with the new node mapped to the output model.
        return Response.SuccessCreate<OutputModel>(accountTree.ToModel());
    }

}
