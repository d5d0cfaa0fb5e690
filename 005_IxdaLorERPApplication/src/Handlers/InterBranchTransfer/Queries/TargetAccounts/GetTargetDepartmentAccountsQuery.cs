/*
 * Lists the accounts that can be posted to in a chosen target department. The query carries only
 * that department's Guid. The handler forwards it to a TransferVoucherBusiness built from the
 * injected ApplicationParameters and returns the resulting list of the project's non-generic
 * KeyValuePair type.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Queries.TargetAccounts
{
    /// <summary>
    /// Get accounts available for posting in the target department.
    /// </summary>
    public record GetTargetDepartmentAccountsQuery(Guid TargetDepartmentId) : IQuery<List<KeyValuePair>>;

    public class GetTargetDepartmentAccountsQueryHandler : IQueryHandler<GetTargetDepartmentAccountsQuery, List<KeyValuePair>>
    {
        private readonly ApplicationParameters _parameters;

        public GetTargetDepartmentAccountsQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public Task<Response<List<KeyValuePair>>> Handle(GetTargetDepartmentAccountsQuery request, CancellationToken cancellationToken)
        {
            // The department Id goes through unchecked, so Guid.Empty is passed to the business
            // method as is.
            return new TransferVoucherBusiness(_parameters).GetTargetDepartmentAccountsAsync(request.TargetDepartmentId);
        }
    }
}
