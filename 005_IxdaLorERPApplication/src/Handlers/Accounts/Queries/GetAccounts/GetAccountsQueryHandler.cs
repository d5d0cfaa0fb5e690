/*
 * Returns accounts as key/value pairs of id and name. The search term, the projection and an
 * IsActive predicate are all handed to the account repository in one call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccounts
{
    public class GetAccountsQueryHandler : IQueryHandler<GetAccountsQuery, IEnumerable<KeyValuePair>>
    {
        private readonly IUnitOfWork _unitOfWork;

        public GetAccountsQueryHandler(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Response<IEnumerable<KeyValuePair>>> Handle(GetAccountsQuery request, CancellationToken cancellationToken)
        {
            // A null SearchTerm becomes string.Empty, so the repository never receives null. The
            // last argument limits the result to accounts whose IsActive is true.
            var accountsKV = await _unitOfWork.Accounts.GetAccountsAsync(request.SearchTerm ?? string.Empty, a => new KeyValuePair
            {
                Key = a.Id,
                Value = a.Name
            }, a => a.IsActive);

            return Response.Success(accountsKV);
        }

    }
}
