/*
 * First-period invoices: list by date range as PurchaseInvoiceRow, preload form data, and create
 * from a FirstPeriodInvoiceForm, with no update or delete.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IFirstPeriodApi
{
    Task<ApiResult<List<PurchaseInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<FirstPeriodPreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(FirstPeriodInvoiceForm form, CancellationToken ct = default);
}
