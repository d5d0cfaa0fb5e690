/*
 * Lists transfer vouchers of one voucher type that match a filter. Callers without the ViewVoucher
 * permission get an Unauthorized failure, and all others get whatever the business object's index
 * call returns.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Handlers.TransferVoucher.Queries.Filter;

public record FilterTransferVouchersQuery(VoucherType Type, FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

public class FilterTransferVouchersQueryHandler : IQueryHandler<FilterTransferVouchersQuery, IEnumerable<OutputModel>>
{
    private readonly ApplicationParameters _parameters;

    public FilterTransferVouchersQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterTransferVouchersQuery request, CancellationToken cancellationToken)
    {
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewVoucher))
        {
            return Response.Fail(ResponseState.Unauthorized);
        }

        // Awaited so the business layer's Response is passed back as the handler's own, and a
        // fresh TransferVoucherBusiness is built from the shared parameters on each request.
        return await new TransferVoucherBusiness(_parameters).IndexAsync(request.Type, request.Filter);
    }
}
