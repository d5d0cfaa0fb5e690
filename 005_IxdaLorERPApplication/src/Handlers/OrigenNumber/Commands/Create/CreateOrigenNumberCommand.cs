using Messages = IxdaLor.ERP.Core.Resources.Messages;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Create;

using OrigenNumber = global::IxdaLor.ERP.Core.Entities.OrigenNumbers.OrigenNumber;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ط£ظˆط§ظ…ط± ط¥ظ†ط´ط§ط، ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public record CreateOrigenNumberCommand(InputModel Input) : ICommand<OutputModel>;

/// <summary>
/// ظ…ط¹ط§ظ„ط¬ ظ„ط£ظ…ط± ط¥ظ†ط´ط§ط، ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
/// </summary>
public class CreateOrigenNumberCommandHandler : ICommandHandler<CreateOrigenNumberCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    /// <summary>
    /// طھظ‡ظٹط¦ط© ظ…ط¹ط§ظ„ط¬ ط£ظ…ط± ط¥ظ†ط´ط§ط، ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="unitOfWork">ظˆط­ط¯ط© ط§ظ„ط¹ظ…ظ„</param>
    /// <param name="currentUser">ط§ظ„ظ…ط³طھط®ط¯ظ… ط§ظ„ط­ط§ظ„ظٹ</param>
    /// <param name="eventPublisher">ظ†ط§ط´ط± ط§ظ„ط£ط­ط¯ط§ط«</param>
    public CreateOrigenNumberCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// ظ…ط¹ط§ظ„ط¬ط© ط£ظ…ط± ط¥ظ†ط´ط§ط، ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ
    /// </summary>
    /// <param name="request">ط£ظ…ط± ط¥ظ†ط´ط§ط، ط§ظ„ط±ظ‚ظ… ط§ظ„ط£طµظ„ظٹ</param>
    /// <param name="cancellationToken">ط±ظ…ط² ط§ظ„ط¥ظ„ط؛ط§ط،</param>
    /// <returns>ظ†طھظٹط¬ط© ط§ظ„ط§ط³طھط¬ط§ط¨ط©</returns>
    public async Task<Response<OutputModel>> Handle(CreateOrigenNumberCommand request, CancellationToken cancellationToken)
    {
        // The permission check is the only gate here; the name is passed on unchecked to the
        // entity constructor.
        if (!_currentUser.HasPermission(EnumPermission.AddOrigenNumber))
        {
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        OrigenNumber origenNumber = new(request.Input.Name, _currentUser.Id);
        await _unitOfWork.OrigenNumbers.AddAsync(origenNumber);

        // ظ†ط´ط± ط§ظ„ط­ط¯ط« ط¯ط§ط®ظ„ ظ†ظپط³ ط§ظ„ظ…ط¹ط§ظ…ظ„ط© ظ„ط¶ظ…ط§ظ† ط§ظ„طھط±ط§ط¨ط· ط§ظ„ط°ط±ظٹ
        await _eventPublisher.PublishAsync(origenNumber.ToCreatedDto(), origenNumber.Id, 1, cancellationToken);
        // The entity's sequence is set to 1 to match the published event, so the next update or
        // delete gets NextSequence after it.
        origenNumber.SetSequence(1);

        // The entity and its Created event are committed in one save.
        await _unitOfWork.CompleteAsync();
        return Response.SuccessCreate(origenNumber.ToModel());
    }
}
