/*
 * Sales invoices: list by date range, preload form data, search customer accounts by name, and
 * create; create returns a key/value pair.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ISalesInvoiceApi
{
    Task<ApiResult<List<SalesInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<SalesInvoicePreload>> PreloadAsync(CancellationToken ct = default);
    /// <summary>
    /// Account search takes a name string and returns CustomerAccountOption entries through a call
    /// separate from the preload.
    /// </summary>
    Task<ApiResult<List<CustomerAccountOption>>> SearchAccountsAsync(string name, CancellationToken ct = default);
    /// <summary>
    /// Persists the sales invoice.
    /// </summary>
    Task<ApiResult<KeyValuePair<int, string>>> CreateAsync(SalesInvoiceForm form, CancellationToken ct = default);
}
