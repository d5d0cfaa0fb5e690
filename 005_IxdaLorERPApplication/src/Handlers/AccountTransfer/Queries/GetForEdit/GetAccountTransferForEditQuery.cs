/*
 * Loads one account transfer by Id in its editable form, gated on the ViewAccountTransfer
 * permission. A user without it gets an Unauthorized failure, and anyone else gets whatever
 * AccountTransferBusiness.LoadEditAsync returns, including its own failure states.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.GetForEdit
{
    /// <summary>
    /// Id selects the transfer to load.
    /// </summary>
    public record GetAccountTransferForEditQuery(Guid Id) : IQuery<OutputModel>;

    public class GetAccountTransferForEditQueryHandler : IQueryHandler<GetAccountTransferForEditQuery, OutputModel>
    {
        private readonly ApplicationParameters _parameters;

        public GetAccountTransferForEditQueryHandler(ApplicationParameters parameters) => _parameters = parameters;

        public async Task<Response<OutputModel>> Handle(GetAccountTransferForEditQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewAccountTransfer))
                return (Response<OutputModel>)Response.Fail(ResponseState.Unauthorized);

            return await new AccountTransferBusiness(_parameters).LoadEditAsync(request.Id);
        }
    }
}
