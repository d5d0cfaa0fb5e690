/*
 * Cancels a transfer voucher by handing its id, session id and user id to a
 * TransferVoucherBusiness built from the shared application parameters.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.TransferVoucher.Commands.Cancel;

public record CancelTransferVoucherCommand(Guid Id, Guid SessionId, Guid UserId) : ICommand<Guid>;

public class CancelTransferVoucherCommandHandler : ICommandHandler<CancelTransferVoucherCommand, Guid>
{
    private readonly ApplicationParameters _parameters;

    public CancelTransferVoucherCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    /// <summary>
    /// The business task is returned without awaiting, so its Response, success or failure, reaches
    /// the caller unchanged, and a new business object is built for each request.
    /// </summary>
    public Task<Response<Guid>> Handle(CancelTransferVoucherCommand request, CancellationToken cancellationToken) =>
        new TransferVoucherBusiness(_parameters).CancelTransferVoucherAsync(request.Id, request.SessionId, request.UserId);
}
