/*
 * Returns account transfers matching a FilterModel, but only for a current user holding the
 * ViewAccountTransfer permission. Anyone else gets an Unauthorized failure without the business
 * layer being touched, while allowed requests go to AccountTransferBusiness.IndexAsync.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.Filter
{
#pragma warning disable S6608 // Prefer indexing instead of "Enumerable" methods on types implementing "IList"
    public record FilterAccountTransfersQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

    public class FilterAccountTransfersQueryHandler : IQueryHandler<FilterAccountTransfersQuery, IEnumerable<OutputModel>>
    {
        private readonly ApplicationParameters _parameters;

        public FilterAccountTransfersQueryHandler(ApplicationParameters parameters) => _parameters = parameters;

        public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterAccountTransfersQuery request, CancellationToken cancellationToken)
        {
            // The permission check comes first so a refused user never reaches IndexAsync.
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewAccountTransfer))
                return (Response<IEnumerable<OutputModel>>)Response.Fail(ResponseState.Unauthorized);

            return await new AccountTransferBusiness(_parameters).IndexAsync(request.Filter);
        }
    }
#pragma warning restore S6608 // Prefer indexing instead of "Enumerable" methods on types implementing "IList"
}
