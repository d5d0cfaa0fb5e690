/*
 * Purchase invoices: list by start and end dates, preload form data, and create from a form, with
 * no get, update or delete.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IPurchaseInvoiceApi
{
    Task<ApiResult<List<PurchaseInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoicePreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(PurchaseInvoiceForm form, CancellationToken ct = default);
}
