/*
 * Renames a treasury by changing the name on its ledger account. After the permission and
 * existence checks, it modifies the account and publishes an updated event for the account and
 * another for the treasury, each with its entity's next sequence. It then saves through the unit
 * of work and returns the treasury's model.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Treasury;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Treasury.Commands.Update;

public record UpdateTreasuryCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;

public class UpdateTreasuryCommandHandler : ICommandHandler<UpdateTreasuryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateTreasuryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateTreasuryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditTreasury)) return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        var treasury = await _unitOfWork.Treasuries.FindAsync(request.Id, true);
        // An unknown id returns NotFound before any entity is modified.
        if (treasury == null) return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);

        // The name is captured before Modify overwrites it, so both updated events can be given
        // the previous name.
        var oldName = treasury.Account.Name;

        treasury.Account.Modify(request.Input.Name, default);

        // The account event is published first and the treasury event second, each taking the next
        // sequence of its own entity.
        await _eventPublisher.PublishAsync(treasury.Account.ToUpdatedDto(oldName), treasury.Account.Id, treasury.Account.NextSequence(), cancellationToken);
        await _eventPublisher.PublishAsync(treasury.ToUpdatedDto(oldName), treasury.Id, treasury.NextSequence(), cancellationToken);

        await _unitOfWork.CompleteAsync();
        return Response.SuccessEdit(treasury.ToModel());
    }
}
