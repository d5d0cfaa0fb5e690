/*
 * Supplies the PreLoadModel from AccountTransferBusiness.PreloadAsync to users with the
 * ViewAccountTransfer permission, and an Unauthorized failure to everyone else.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.Preload
{
    /// <summary>
    /// The query has no members, so every request is alike and the result depends only on the
    /// current user and the data behind the business call.
    /// </summary>
    public record PreloadAccountTransferQuery : IQuery<PreLoadModel>;

    public class PreloadAccountTransferQueryHandler : IQueryHandler<PreloadAccountTransferQuery, PreLoadModel>
    {
        private readonly ApplicationParameters _parameters;

        public PreloadAccountTransferQueryHandler(ApplicationParameters parameters) => _parameters = parameters;

        public async Task<Response<PreLoadModel>> Handle(PreloadAccountTransferQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewAccountTransfer))
                return (Response<PreLoadModel>)Response.Fail(ResponseState.Unauthorized);

            return await new AccountTransferBusiness(_parameters).PreloadAsync();
        }
    }
}
