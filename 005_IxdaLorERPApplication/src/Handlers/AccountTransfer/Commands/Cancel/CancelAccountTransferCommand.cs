/*
 * Handles a cancel request for an account transfer by passing its Id to a new
 * AccountTransferBusiness built from the injected parameters and returning that call's Response
 * unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Cancel
{
    public record CancelAccountTransferCommand(Guid Id) : ICommand;

    public class CancelAccountTransferCommandHandler : ICommandHandler<CancelAccountTransferCommand>
    {
        private readonly ApplicationParameters _parameters;

        public CancelAccountTransferCommandHandler(ApplicationParameters parameters) => _parameters = parameters;

        /// <summary>
        /// No permission check happens here before the call, unlike the query handlers.
        /// </summary>
        public Task<Response> Handle(CancelAccountTransferCommand request, CancellationToken cancellationToken)
            => new AccountTransferBusiness(_parameters).CancelAsync(request.Id);
    }
}
