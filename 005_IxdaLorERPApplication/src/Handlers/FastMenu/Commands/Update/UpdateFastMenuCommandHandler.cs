/*
 * Renames an existing fast menu in a fixed order: edit permission check, load by id, refusal if
 * the menu has any items, new name applied, updated event published, commit, then the entity is
 * mapped to an OutputModel. Two kinds of Entity Framework update error raised during the commit
 * are turned into failed responses instead of being thrown. The unit of work is shared across
 * these steps, so the change made by Modify is what CompleteAsync saves.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Update;

public class UpdateFastMenuCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher) : ICommandHandler<UpdateFastMenuCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;

    public async Task<Response<OutputModel>> Handle(UpdateFastMenuCommand request, CancellationToken cancellationToken)
    {
        // The permission check comes first, so callers without edit rights never reach the lookup.
        if (!_currentUser.HasPermission(EnumPermission.EditFastMenu))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var fastMenu = await _unitOfWork.FastMenu.FindAsync(request.Id, false);
        if (fastMenu == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);
        }

        var items = await _unitOfWork.FastMenuItem.GetItemsByFastMenuId(request.Id);
        // A single item is enough to block the edit. Only a menu with zero items can be renamed.
        if (items.Count > 0)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CannotEditFastMenuItHaveItems);
        }

        // The old name is read before Modify replaces it, so the updated event can carry the
        // previous value. A null name is sent as an empty string.
        var name = fastMenu.Name ?? string.Empty;
        fastMenu.Modify(request.Input.Name);

        await _eventPublisher.PublishAsync(fastMenu.ToUpdatedDto(name), fastMenu.Id, fastMenu.NextSequence(), cancellationToken);

        // DbUpdateConcurrencyException derives from DbUpdateException, so it has to be caught
        // first. Both map to a BadRequest failure.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.FastMenunotfound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.FastMenunotfound);
        }

        return Response.SuccessEdit(fastMenu.ToModel());
    }
}
