/*
 * Lists vouchers matching a type and filter, after confirming that the caller holds the
 * ViewVoucher permission. The search itself is done by VoucherBusiness.IndexAsync.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.Filter;

public class FilterVouchersQueryHandler : IQueryHandler<FilterVouchersQuery, IEnumerable<OutputModel>>
{
    private readonly ApplicationParameters _parameters;

    public FilterVouchersQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterVouchersQuery request, CancellationToken cancellationToken)
    {
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewVoucher))
        {
            // This Forbidden failure carries no message, whereas the user queries pass
            // Messages.DontHavePermission.
            return Response.Fail(ResponseState.Forbidden);
        }

        // It is constructed per request, as in the voucher command handlers.
        var voucherBusiness = new VoucherBusiness(_parameters, null);
        return await voucherBusiness.IndexAsync(
            request.Type,
            request.Filter);
    }
}
