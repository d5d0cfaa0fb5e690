/*
 * Edits an existing voucher identified by Id, dispatching on the input's type the same way
 * creation does. Exchange goes to EditExchangeAsync and anything else to EditReceiveAsync, and the
 * business layer's response is returned unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Application.Application;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Commands.Update;

public record UpdateVoucherCommand(System.Guid Id, InputModel Input) : ICommand<(decimal, System.Guid)>;

public class UpdateVoucherCommandHandler : ICommandHandler<UpdateVoucherCommand, (decimal, System.Guid)>
{
    private readonly ApplicationParameters _parameters;

    public UpdateVoucherCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<(decimal, System.Guid)>> Handle(UpdateVoucherCommand request, CancellationToken cancellationToken)
    {
        var businessLogic = new VoucherBusiness(_parameters, null);

        // Unlike creation, an empty UserId is not replaced here; the edit methods receive the
        // input exactly as sent.
        if (request.Input.Type != VoucherType.Exchange)
        {
            return businessLogic.EditReceiveAsync(request.Id, request.Input);
        }
        else
        {
            return businessLogic.EditExchangeAsync(request.Id, request.Input);
        }
    }
}
