using IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Delete;

using OrigenNumber = global::IxdaLor.ERP.Core.Entities.OrigenNumbers.OrigenNumber;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ط£ظˆط§ظ…ط± ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public record DeleteOrigenNumberCommand(Guid Id) : ICommand;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ظ„ط£ظ…ط± ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public class DeleteOrigenNumberCommandHandler : ICommandHandler<DeleteOrigenNumberCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    /// <summary>
    /// طھظ‡ظٹط¦ط© ظ…ط¹ط§ظ„ط¬ ط£ظ…ط± ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="unitOfWork">ظˆط­ط¯ط© ط§ظ„ط¹ظ…ظ„</param>
    /// <param name="currentUser">ط§ظ„ظ…ط³طھط®ط¯ظ… ط§ظ„ط­ط§ظ„ظٹ</param>
    /// <param name="eventPublisher">ظ†ط§ط´ط± ط§ظ„ط£ط­ط¯ط§ط«</param>
    public DeleteOrigenNumberCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// ظ…ط¹ط§ظ„ط¬ط© ط£ظ…ط± ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="request">ط£ظ…ط± ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ</param>
    /// <param name="cancellationToken">ط±ظ…ط² ط§ظ„ط¥ظ„ط؛ط§ط،</param>
    /// <returns>ظ†طھظٹط¬ط© ط§ظ„ط§ط³طھط¬ط§ط¨ط©</returns>
    public async Task<Response> Handle(DeleteOrigenNumberCommand request, CancellationToken cancellationToken)
    {
        // Rights are checked first, so an unauthorised caller cannot tell whether the id exists.
        if (!_currentUser.HasPermission(EnumPermission.DeleteOrigenNumber))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        OrigenNumber? origenNumber = await _unitOfWork.OrigenNumbers.FindAsync(request.Id, false);
        if (origenNumber is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.OrigenNumbernotfound);
        }

        // ظ…ظ†ط¹ ط­ط°ظپ ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ ط¥ط°ط§ ظƒط§ظ† ظ…ط³طھط®ط¯ظ…ط§ظ‹ ظپظٹ ط£ظٹ طµظ†ظپ
        bool hasItem = await _unitOfWork.OrigenNumbers.HasItemAsync(request.Id);
        if (hasItem)
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.OrigenNumberHasItem);
        }

        await _unitOfWork.OrigenNumbers.RemoveAsync(origenNumber);

        // ظ†ط´ط± ط§ظ„ط­ط¯ط« ط¯ط§ط®ظ„ ظ†ظپط³ ط§ظ„ظ…ط¹ط§ظ…ظ„ط© ظ„ط¶ظ…ط§ظ† ط§ظ„طھط±ط§ط¨ط· ط§ظ„ط°ط±ظٹ
        await _eventPublisher.PublishAsync(origenNumber.ToDeletedDto(), origenNumber.Id, origenNumber.NextSequence(), cancellationToken);

        // Unlike update, this save does not catch database exceptions, so a failure propagates to
        // the caller.
        await _unitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }
}
