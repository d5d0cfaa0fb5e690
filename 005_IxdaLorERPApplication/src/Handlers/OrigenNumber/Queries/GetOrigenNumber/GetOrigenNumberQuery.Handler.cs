/*
 * Answers a single-item lookup by Guid: it checks that the current user may view origin-number
 * records, loads the matching record through the unit of work and maps it to the output model with
 * ToModel. Each early exit returns a failed Response instead of throwing, so callers read the
 * ResponseState.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumber;

/// <summary>
/// GetOrigenNumber
/// </summary>
public class GetOrigenNumberQueryHandler : IQueryHandler<GetOrigenNumberQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    /// <summary>
    /// Constructor
    /// </summary>
    public GetOrigenNumberQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Handler
    /// </summary>
    public async Task<Response<OutputModel>> Handle(GetOrigenNumberQuery request, CancellationToken cancellationToken)
    {
        // Permission is checked before any repository call, so a caller without the view right
        // gets Forbidden, with no message text, and no lookup is made.
        if (!_currentUser.HasPermission(EnumPermission.ViewOrigenNumber))
        {
            return Response.Fail(ResponseState.Forbidden);
        }

        var origennumber = await _unitOfWork.OrigenNumbers.FindAsync(request.Id, true);
        // A missing id yields NotFound with the OrigenNumbernotfound resource message rather than
        // an empty success.
        if (origennumber is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.OrigenNumbernotfound);
        }

        var model = origennumber.ToModel();

        return Response.Success(model);
    }
}
