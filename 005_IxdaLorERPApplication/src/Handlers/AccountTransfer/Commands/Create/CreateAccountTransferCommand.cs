/*
 * Creates an account transfer. The handler hands the command's InputModel to a fresh
 * AccountTransferBusiness and returns its Response<OutputModel> as is, so validation and any
 * failure state come from that business call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Create
{
    public record CreateAccountTransferCommand(InputModel Input) : ICommand<OutputModel>;

    public class CreateAccountTransferCommandHandler : ICommandHandler<CreateAccountTransferCommand, OutputModel>
    {
        private readonly ApplicationParameters _parameters;

        public CreateAccountTransferCommandHandler(ApplicationParameters parameters) => _parameters = parameters;

        /// <summary>
        /// A new business object is built for every request, so nothing is kept between calls.
        /// </summary>
        public Task<Response<OutputModel>> Handle(CreateAccountTransferCommand request, CancellationToken cancellationToken)
            => new AccountTransferBusiness(_parameters).CreateAsync(request.Input);
    }
}
