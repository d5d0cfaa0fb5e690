/*
 * Sales invoice calls, each built as a request for the inherited SendAsync: a date-range list,
 * preload data, a customer account search by name, and creation of an invoice.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

/// <summary>
/// Type and Status arrive as plain integers, and this row gives them no named meaning.
/// </summary>
public sealed class SalesInvoiceRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public int Type { get; set; }
    public int Status { get; set; }
    public bool IsCertified { get; set; }
    public decimal TotalValue { get; set; }
    public decimal NetValue { get; set; }
}

public sealed class SalesInvoiceApi : ApiClientBase, ISalesInvoiceApi
{
    public SalesInvoiceApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// Uses the /filter segment with StartDate and EndDate, each formatted invariantly as
    /// yyyy-MM-dd.
    /// </summary>
    public Task<ApiResult<List<SalesInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<SalesInvoiceRow>>(new HttpRequestMessage(HttpMethod.Get,
            FormattableString.Invariant($"api/SalesInvoice/filter?StartDate={start:yyyy-MM-dd}&EndDate={end:yyyy-MM-dd}")), ct);

    public Task<ApiResult<SalesInvoicePreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<SalesInvoicePreload>(new HttpRequestMessage(HttpMethod.Get, "api/SalesInvoice/preload"), ct);

    /// <summary>
    /// A null, empty or whitespace name sends no query at all. Otherwise the name is escaped, so "a
    /// b&amp;c" becomes name=a%20b%26c.
    /// </summary>
    public Task<ApiResult<List<CustomerAccountOption>>> SearchAccountsAsync(string? name, CancellationToken ct = default)
        => SendAsync<List<CustomerAccountOption>>(new HttpRequestMessage(HttpMethod.Get,
            "api/SalesInvoice/search-accounts" + (string.IsNullOrWhiteSpace(name) ? "" : "?name=" + Uri.EscapeDataString(name))), ct);

    /// <summary>
    /// The created invoice comes back as an int-string pair instead of an object.
    /// </summary>
    public Task<ApiResult<KeyValuePair<int, string>>> CreateAsync(SalesInvoiceForm form, CancellationToken ct = default)
        => SendAsync<KeyValuePair<int, string>>(new HttpRequestMessage(HttpMethod.Post, "api/SalesInvoice")
        { Content = JsonBody(form) }, ct);
}
