/*
 * Builds an account ledger report. The report has a header with the account name and the requested
 * dates, followed by the account's detail entries. The handler checks three things in order: the
 * caller's ViewAccountingReport permission, that the account exists, and then it fetches entries.
 * A failed check stops the work before any later query runs. The date range and department are
 * passed unchanged to the repository through a FilterModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccountLedger
{
    public class GetAccountLedgerQueryHandler : IQueryHandler<GetAccountLedgerQuery, AccountLedgerModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetAccountLedgerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<AccountLedgerModel>> Handle(GetAccountLedgerQuery request, CancellationToken cancellationToken)
        {
            // The permission check comes before the account lookup. A caller without the
            // permission gets Unauthorized even for an id that does not exist, and no database
            // query is made.
            if (!_currentUser.HasPermission(Core.EnumPermission.ViewAccountingReport))
                return Response.Fail(Core.Shared.ResponseState.Unauthorized, Core.Resources.Messages.DontHavePermission);

            var account = await _unitOfWork.Accounts.FindAsync(request.AccountId);
            if (account is null) return Response.Fail(Core.Shared.ResponseState.NotFound, Core.Resources.Messages.AccountNotFound);

            // The header dates echo the request, not the dates of the returned entries. A null
            // DepartmentId is forwarded as null.
            var filter = new FilterModel
            {
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                DepartmentId = request.DepartmentId
            };
            var accountLedgerModel = new AccountLedgerModel
            {
                AccountName = account.Name,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
            };

            var details = await _unitOfWork.AccountDetails.GetAccountDetailsByAccountId(request.AccountId, filter);

            // The results are copied into a list. If the repository returns no details, the report
            // still succeeds with an empty Entries list.
            accountLedgerModel.Entries = details.ToList();

            return Response.Success(accountLedgerModel);
        }
    }
}
