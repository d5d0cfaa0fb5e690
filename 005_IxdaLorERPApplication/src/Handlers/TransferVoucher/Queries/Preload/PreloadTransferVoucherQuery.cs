/*
 * Serves a preload request for a voucher of a given type. The handler checks that the current user
 * may add vouchers and, if so, passes the type to the transfer voucher business logic and returns
 * its response unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.TransferVoucher.Queries.Preload;

public record PreloadTransferVoucherQuery(VoucherType Type) : IQuery<PreLoadModel>;

public class PreloadTransferVoucherQueryHandler : IQueryHandler<PreloadTransferVoucherQuery, PreLoadModel>
{
    private readonly ApplicationParameters _parameters;

    public PreloadTransferVoucherQueryHandler(ApplicationParameters parameters) => _parameters = parameters;

    public async Task<Response<PreLoadModel>> Handle(PreloadTransferVoucherQuery request, CancellationToken cancellationToken)
    {
        // A user without the add-voucher permission gets a Forbidden response, and the business
        // layer is never reached.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.AddVoucher)) return Response.Fail(ResponseState.Forbidden);
        return await new TransferVoucherBusiness(_parameters, null, null).PreloadAsync(request.Type);
    }
}
