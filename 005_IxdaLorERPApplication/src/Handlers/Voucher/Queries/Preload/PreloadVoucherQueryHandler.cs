using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.Preload;

public class PreloadVoucherQueryHandler(ApplicationParameters parameters) :
    IQueryHandler<PreloadVoucherQuery, PreLoadModel>
{
    private readonly ApplicationParameters _parameters = parameters;

    public async Task<Response<PreLoadModel>> Handle(PreloadVoucherQuery request, CancellationToken cancellationToken)
    {
        // Preload data is only for users who may add vouchers. Otherwise the request stops with
        // Forbidden and nothing is loaded.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.AddVoucher))
            return (Response<PreLoadModel>)Response.Fail(ResponseState.Forbidden);

        VoucherBusiness business = new(_parameters);

        return await business.PreloadAsync(request.Type);
    }
}
