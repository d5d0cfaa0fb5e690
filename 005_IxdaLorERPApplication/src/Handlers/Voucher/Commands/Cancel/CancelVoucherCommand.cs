/*
 * Cancels a voucher by delegating to VoucherBusiness, passing the voucher id along with the
 * session and user ids carried by the command. The response, including any failure, comes straight
 * from the business layer.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Vouchers;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Commands.Cancel;

public record CancelVoucherCommand(System.Guid Id, System.Guid SessionId, System.Guid UserId) : ICommand<System.Guid>;

public class CancelVoucherCommandHandler : ICommandHandler<CancelVoucherCommand, System.Guid>
{
    private readonly ApplicationParameters _parameters;

    public CancelVoucherCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<System.Guid>> Handle(CancelVoucherCommand request, CancellationToken cancellationToken)
    {
        // A new VoucherBusiness is built for each request from the injected parameters.
        var businessLogic = new VoucherBusiness(_parameters, null);
        return businessLogic.CancelVoucherAsync(request.Id, request.SessionId, request.UserId);
    }
}
