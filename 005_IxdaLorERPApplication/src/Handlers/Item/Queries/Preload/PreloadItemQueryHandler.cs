/*
 * Gathers the lookup data a form for adding an item needs: a category fetched by a fixed id
 * string, all measure units as key-value pairs, and the last item number. The check uses AddItem
 * rather than ViewItem, so only users who may add items get this data.
 */
using IxdaLor.ERP.Core.Extensions;
namespace IxdaLor.ERP.Application.Handlers.Item.Queries.Preload;

using Preload = IxdaLor.ERP.Core.Models.ItemComponent.Item.Preload;

public class PreloadItemQueryHandler : IQueryHandler<PreloadItemQuery, Preload>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public PreloadItemQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<Preload>> Handle(PreloadItemQuery request, CancellationToken cancellationToken)
    {

        if (!_currentUser.HasPermission(EnumPermission.AddItem))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        var categoryIn = await _unitOfWork.Category.GetParntCategoryAsync("0dc0841c-21f4-488e-956c-08d86ef29889");
        var measureUnits = await _unitOfWork.MeasureUnit.GetAllAsync<KeyValuePair>(AsMeasureUnit.KeyValuePair);

        // The last number is returned as is, and any next-number arithmetic is left to the caller.
        int lastItemNumber = await _unitOfWork.Item.GetLastItemNumberAsync();

        return Response.Success<Preload>(new()
        {
            MeagureUnits = measureUnits,
            LastItemNumber = lastItemNumber,
            categoryIn = categoryIn,
        });
    }
}
