/*
 * Vouchers keyed by an int type: list by type and date range, preload by type, and create from a
 * VoucherForm.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IVoucherApi
{
    Task<ApiResult<List<VoucherRow>>> ListAsync(int type, DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<VoucherPreload>> PreloadAsync(int type, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(VoucherForm form, CancellationToken ct = default);
}
