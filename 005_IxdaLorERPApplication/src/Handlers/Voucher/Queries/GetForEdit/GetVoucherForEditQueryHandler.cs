using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetForEdit;

public class GetVoucherForEditQueryHandler(ApplicationParameters parameters) :
    IQueryHandler<GetVoucherForEditQuery, OutputModel>
{
    private readonly ApplicationParameters _parameters = parameters;

    public async Task<Response<OutputModel>> Handle(GetVoucherForEditQuery request, CancellationToken cancellationToken)
    {
        // Edit loading is gated by the add-voucher permission, and a failed check returns
        // Forbidden before any voucher is read.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.AddVoucher))
            return (Response<OutputModel>)Response.Fail(ResponseState.Forbidden);

        VoucherBusiness business = new(_parameters);

        return await business.LoadEditAsync(request.Id);
    }
}
