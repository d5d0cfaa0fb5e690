/*
 * Renames an origen number and records the change as an Updated event. It checks the
 * EditOrigenNumber permission, loads the entity and stops early when the name is unchanged.
 * Otherwise it keeps the old name, applies the new one, publishes an event that carries the old
 * name at the entity's next sequence, and only then calls CompleteAsync. Any save failure is
 * turned into a Conflict response instead of an exception.
 */
using Microsoft.EntityFrameworkCore;
using Messages = IxdaLor.ERP.Core.Resources.Messages;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Update;

using OrigenNumber = global::IxdaLor.ERP.Core.Entities.OrigenNumbers.OrigenNumber;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ط£ظˆط§ظ…ط± طھط­ط¯ظٹط« ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public record UpdateOrigenNumberCommand(Guid Id, InputModel Input) : ICommand<KeyValuePair>;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ظ„ط£ظ…ط± طھط­ط¯ظٹط« ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public class UpdateOrigenNumberCommandHandler : ICommandHandler<UpdateOrigenNumberCommand, KeyValuePair>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    /// <summary>
    /// طھظ‡ظٹط¦ط© ظ…ط¹ط§ظ„ط¬ ط£ظ…ط± طھط­ط¯ظٹط« ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="unitOfWork">ظˆط­ط¯ط© ط§ظ„ط¹ظ…ظ„</param>
    /// <param name="currentUser">ط§ظ„ظ…ط³طھط®ط¯ظ… ط§ظ„ط­ط§ظ„ظٹ</param>
    /// <param name="eventPublisher">ظ†ط§ط´ط± ط§ظ„ط£ط­ط¯ط§ط«</param>
    public UpdateOrigenNumberCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// ظ…ط¹ط§ظ„ط¬ط© ط£ظ…ط± طھط­ط¯ظٹط« ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="request">ط£ظ…ط± طھط­ط¯ظٹط« ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ</param>
    /// <param name="cancellationToken">ط±ظ…ط² ط§ظ„ط¥ظ„ط؛ط§ط،</param>
    /// <returns>ظ†طھظٹط¬ط© ط§ظ„ط§ط³طھط¬ط§ط¨ط©</returns>
    public async Task<Response<KeyValuePair>> Handle(UpdateOrigenNumberCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditOrigenNumber))
        {
            return Response.Fail<KeyValuePair>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        OrigenNumber? origenNumber = await _unitOfWork.OrigenNumbers.FindAsync(request.Id, true);
        if (origenNumber is null)
        {
            return Response.Fail<KeyValuePair>(ResponseState.NotFound, Messages.OrigenNumbernotfound);
        }

        // The comparison is ordinal, so "abc" to "ABC" counts as a change and produces an event.
        // When the names are equal, nothing is modified, published or saved, and no sequence
        // number is used.
        if (string.Equals(origenNumber.Name, request.Input.Name, StringComparison.Ordinal))
        {
            return Response.SuccessEdit(origenNumber.ToKeyValuePair());
        }

        // The old name is read before Modify replaces it, because the event needs it; a null name
        // is sent as an empty string.
        string oldName = origenNumber.Name ?? string.Empty;
        origenNumber.Modify(request.Input.Name, _currentUser.Id);

        // ظ†ط´ط± ط§ظ„ط­ط¯ط« ط¯ط§ط®ظ„ ظ†ظپط³ ط§ظ„ظ…ط¹ط§ظ…ظ„ط© ظ„ط¶ظ…ط§ظ† ط§ظ„طھط±ط§ط¨ط· ط§ظ„ط°ط±ظٹ
        await _eventPublisher.PublishAsync(origenNumber.ToUpdatedDto(oldName), origenNumber.Id, origenNumber.NextSequence(), cancellationToken);

        // DbUpdateConcurrencyException derives from DbUpdateException, so it must be caught first.
        // Both failures return Conflict with the not-found message.
        try { await _unitOfWork.CompleteAsync(); } catch (DbUpdateConcurrencyException) { return Response.Fail<KeyValuePair>(ResponseState.Conflict, Messages.OrigenNumbernotfound); } catch (DbUpdateException) { return Response.Fail<KeyValuePair>(ResponseState.Conflict, Messages.OrigenNumbernotfound); }

        // The pair is built from the entity after Modify, so it carries the new name.
        return Response.SuccessEdit(origenNumber.ToKeyValuePair());
    }
}
