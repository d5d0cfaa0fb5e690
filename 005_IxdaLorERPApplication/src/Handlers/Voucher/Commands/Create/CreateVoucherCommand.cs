/*
 * Creates a voucher from an input model and chooses the business operation by voucher type.
 * Exchange vouchers go to CreateExchangeAsync and every other type goes to CreateReceiveAsync.
 * Both return a response carrying a decimal and a Guid.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Vouchers;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Commands.Create;

public record CreateVoucherCommand(InputModel Input) : ICommand<(decimal, System.Guid)>;

public class CreateVoucherCommandHandler : ICommandHandler<CreateVoucherCommand, (decimal, System.Guid)>
{
    private readonly ApplicationParameters _parameters;

    public CreateVoucherCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<(decimal, System.Guid)>> Handle(CreateVoucherCommand request, CancellationToken cancellationToken)
    {
        // Define o usuario caso nao venha na request
        if (request.Input.UserId == System.Guid.Empty)
        {
            // This writes into the incoming InputModel itself, so a Guid.Empty UserId is replaced
            // by _parameters.CurrentUser.Id before either create call reads it.
            request.Input.UserId = _parameters.CurrentUser.Id;
        }

        var businessLogic = new VoucherBusiness(_parameters, null);
        
        // Only Exchange is singled out; any other type value takes the receive path.
        if (request.Input.Type != Core.Models.Enums.Vouchers.VoucherType.Exchange)
        {
            // Create Receive Voucher
            return businessLogic.CreateReceiveAsync(request.Input);
        }
        else
        {
            // Create Exchange Voucher
            return businessLogic.CreateExchangeAsync(request.Input);
        }
    }
}
