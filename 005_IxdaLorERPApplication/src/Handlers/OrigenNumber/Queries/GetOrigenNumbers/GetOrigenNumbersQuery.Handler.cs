/*
 * Returns every origin-number record as a list of key/value pairs, gated by the same view
 * permission used for single lookups. GetAllAsync receives the AsOrigenNumber.KeyValuePair
 * projection, and its result is returned as is.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumbers;

/// <summary>
/// GetOrigenNumbers
/// </summary>
public class GetOrigenNumbersQueryHandler : IQueryHandler<GetOrigenNumbersQuery, List<KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    /// <summary>
    /// Constructor
    /// </summary>
    public GetOrigenNumbersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Handler
    /// </summary>
    public async Task<Response<List<KeyValuePair>>> Handle(GetOrigenNumbersQuery request, CancellationToken cancellationToken)
    {
        // A forbidden caller gets a Forbidden response with no message text and no data.
        if (!_currentUser.HasPermission(EnumPermission.ViewOrigenNumber))
        {
            return Response.Fail(ResponseState.Forbidden);
        }

        // The list goes straight into Response.Success with no filtering, sorting or paging here.
        var list = await _unitOfWork.OrigenNumbers.GetAllAsync(AsOrigenNumber.KeyValuePair);
        return Response.Success(list);
    }
}
