/*
 * Answers a GetItemQuery by checking the caller's ViewItem permission, loading the item by id
 * through the unit of work, and mapping it with ToModelExtend. Failures come back as Response.Fail
 * values, not exceptions: Unauthorized when the permission is missing, and NotFound when the
 * lookup returns null.
 */
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
namespace IxdaLor.ERP.Application.Handlers.Item.Queries.GetItem;

public class GetItemQueryHandler : IQueryHandler<GetItemQuery, ExtendOutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetItemQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<ExtendOutputModel>> Handle(GetItemQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewItem))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        var item = await _unitOfWork.Item.FindAsync(request.Id, true);

        if (item == null)
            return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

        return Response.Success(item.ToModelExtend());
    }
}
