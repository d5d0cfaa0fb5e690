/*
 * Renames an existing accounts-tree node. It checks the EditAccountTree permission, loads the
 * node, and keeps its current name before applying the new one. It then publishes an Updated event
 * that carries the old name at the node's next sequence, and commits. Database update failures
 * during the commit are turned into a BadRequest response instead of being thrown.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.AccountsTrees;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Update;

public record UpdateAccountsTreeCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;


public class UpdateAccountsTreeCommandHandler : ICommandHandler<UpdateAccountsTreeCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;


    public UpdateAccountsTreeCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher
        )
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateAccountsTreeCommand request,
        CancellationToken cancellationToken)
    {
        //************** Start Authorization ***********************
        if (!_currentUser.HasPermission(EnumPermission.EditAccountTree))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        //************** End Authorization ***********************

        var accountTree = await _unitOfWork.AccountsTrees.FindAsync(request.Id);
        // A missing node returns NotFound before anything is changed or published.
        if (accountTree == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);

        // The name has to be read before Modify overwrites it, so that the Updated event can carry
        // both the old and the new name.
        var oldName = accountTree.Name;
        
        accountTree.Modify(request.Input.Name);

        // The event is published before the commit, using the sequence that follows the node's
        // current one.
        await _eventPublisher.PublishAsync(
                        accountTree.ToUpdatedDto(oldName),
                        accountTree.Id,
                        accountTree.NextSequence(),
                        cancellationToken);

        // DbUpdateConcurrencyException derives from DbUpdateException, so its catch must come
        // first. Both failures are reported as BadRequest with the not-found message.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeNotFound);
        }
        catch (DbUpdateException)
        {

            return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeNotFound);
        }


        // Returns an edit-success response built from the renamed entity.
        return Response.SuccessEdit<OutputModel>(accountTree.ToModel());
    }
}
