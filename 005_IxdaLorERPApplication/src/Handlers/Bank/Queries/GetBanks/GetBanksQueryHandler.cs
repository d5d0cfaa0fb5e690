/*
 * Lists banks as key-value pairs for users with ViewBank, passing the whole query and its optional
 * search term to the repository's GetBanksAsync and returning the result as it comes; without the
 * permission the response is Unauthorized.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBanks;

public class GetBanksQuery : IQuery<IEnumerable<KeyValuePair>>
{
    public string? SearchTerm { get; set; }
}

public class GetBanksQueryHandler(
    IUnitOfWork _unitOfWork,
    ICurrentUser _currentUser)
    : IQueryHandler<GetBanksQuery, IEnumerable<KeyValuePair>>
{
    public async Task<Response<IEnumerable<KeyValuePair>>> Handle(
        GetBanksQuery request,
        CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewBank))
            return Response.Fail(ResponseState.Unauthorized);

        var result = await _unitOfWork.Banks.GetBanksAsync(request, cancellationToken);
        return Response.Success(result);
    }
}
