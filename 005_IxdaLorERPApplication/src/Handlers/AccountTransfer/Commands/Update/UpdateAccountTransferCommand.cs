/*
 * Updates an existing account transfer by forwarding the target Id and the new InputModel to
 * AccountTransferBusiness.EditAsync, returning its Response<OutputModel> unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Update
{
    /// <summary>
    /// Id names the transfer to change and Input holds its new values; both are passed through
    /// without checks here.
    /// </summary>
    public record UpdateAccountTransferCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;

    public class UpdateAccountTransferCommandHandler : ICommandHandler<UpdateAccountTransferCommand, OutputModel>
    {
        private readonly ApplicationParameters _parameters;

        public UpdateAccountTransferCommandHandler(ApplicationParameters parameters) => _parameters = parameters;

        public Task<Response<OutputModel>> Handle(UpdateAccountTransferCommand request, CancellationToken cancellationToken)
            => new AccountTransferBusiness(_parameters).EditAsync(request.Id, request.Input);
    }
}
