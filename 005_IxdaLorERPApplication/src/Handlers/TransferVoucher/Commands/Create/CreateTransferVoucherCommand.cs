/*
 * Creates a transfer voucher and returns its serial number and id. The handler fills in a missing
 * user id from the current user, then picks the exchange or receive creation path on the business
 * object by voucher type.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.TransferVoucher.Commands.Create;

public record CreateTransferVoucherCommand(InputModel Input) : ICommand<(decimal SerialNumber, Guid Id)>;

public class CreateTransferVoucherCommandHandler : ICommandHandler<CreateTransferVoucherCommand, (decimal SerialNumber, Guid Id)>
{
    private readonly ApplicationParameters _parameters;

    public CreateTransferVoucherCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<(decimal SerialNumber, Guid Id)>> Handle(CreateTransferVoucherCommand request, CancellationToken cancellationToken)
    {
        // An empty Guid means no user was supplied, and the input is changed in place so the
        // business layer sees the current user's id.
        if (request.Input.UserId == Guid.Empty)
        {
            request.Input.UserId = _parameters.CurrentUser.Id;
        }

        var business = new TransferVoucherBusiness(_parameters);

        // Only Exchange is special-cased, and every other type value goes to the receive path.
        return request.Input.Type switch
        {
            VoucherType.Exchange => business.CreateExchangeAsync(request.Input),
            _ => business.CreateReceiveAsync(request.Input)
        };
    }
}
