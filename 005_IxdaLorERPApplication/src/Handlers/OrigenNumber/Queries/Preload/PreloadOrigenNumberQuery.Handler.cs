/*
 * Builds the preload payload for origin-number screens. After the view-permission check, it
 * fetches all records as key/value pairs with the same projection as the list query and wraps them
 * in a PreloadModel. The request has no fields, so every caller with the permission gets the same
 * data.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.Preload;

/// <summary>
/// Preload
/// </summary>
public class PreloadOrigenNumberQueryHandler : IQueryHandler<PreloadOrigenNumberQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    /// <summary>
    /// Constructor
    /// </summary>
    public PreloadOrigenNumberQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Handler
    /// </summary>
    public async Task<Response<PreloadModel>> Handle(PreloadOrigenNumberQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewOrigenNumber))
        {
            // Unlike the other origin-number handlers, the Forbidden result here carries the
            // DontHavePermission resource message.
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        List<KeyValuePair> list = await _unitOfWork.OrigenNumbers.GetAllAsync(AsOrigenNumber.KeyValuePair);
        // Only the OrigenNumbers property is set on the returned model.
        return Response.Success(new PreloadModel
        {
            OrigenNumbers = list,
        });
    }
}
