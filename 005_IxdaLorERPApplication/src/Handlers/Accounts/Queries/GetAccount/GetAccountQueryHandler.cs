/*
 * Loads a single account by id and returns its identity fields with its balance split into a debit
 * or credit amount. The account lookup runs first. A missing account returns NotFound before the
 * balance query is made. The balance comes from the account-details repository, keyed by the id of
 * the loaded account.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccount
{
    public class GetAccountQueryHandler : IQueryHandler<GetAccountQuery, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;

        public GetAccountQueryHandler(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Response<OutputModel>> Handle(GetAccountQuery request, CancellationToken cancellationToken)
        {
            var account = await _unitOfWork.Accounts.FindAsync(request.Id);
            if (account is null) return Response.Fail(Core.Shared.ResponseState.NotFound, Core.Resources.Messages.AccountNotFound);
            var balance = await _unitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);
            // Only one of Debtor and Creditor is non-zero. For example, a balance of 200.000 gives
            // Debtor 200.000 and Creditor 0.000. A balance of -150.500 gives Debtor 0.000 and
            // Creditor 150.500. A balance of exactly 0 takes the first branch, so both sides are
            // 0.000.
            var outputModel = new OutputModel
            {
                Id = account.Id,
                Name = account.Name,
                Number = account.Number,
                Type = account.Type,
                Debtor = balance >= 0 ? balance : 0.000m,
                Creditor = balance < 0 ? Math.Abs(balance) : 0.000m,
            };

            return Response.Success(outputModel);
        }
    }
}
