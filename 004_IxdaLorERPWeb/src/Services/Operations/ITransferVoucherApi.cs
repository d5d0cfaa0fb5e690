/*
 * Transfer vouchers keyed by an int type: list and preload both take that type, while create takes
 * only the form.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ITransferVoucherApi
{
    Task<ApiResult<List<TransferVoucherRow>>> ListAsync(int type, DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<TransferVoucherPreload>> PreloadAsync(int type, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(TransferVoucherForm form, CancellationToken ct = default);
}
