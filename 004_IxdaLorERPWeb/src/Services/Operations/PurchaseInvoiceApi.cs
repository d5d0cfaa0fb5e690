/*
 * Lists purchase invoices for a date range as PurchaseInvoiceRow items, loads preload data, and
 * posts a new invoice form, all through the inherited SendAsync.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

/// <summary>
/// Row shape the filter list is read into. It carries two decimal totals, Totel and TotelLiby, next
/// to the currency.
/// </summary>
public sealed class PurchaseInvoiceRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string? TargetAccountName { get; set; }
    public string? SupplierInvoiceNumber { get; set; }
    public string? Currency { get; set; }
    public decimal Totel { get; set; }
    public decimal TotelLiby { get; set; }
}

public sealed class PurchaseInvoiceApi : ApiClientBase, IPurchaseInvoiceApi
{
    public PurchaseInvoiceApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// Both bounds are written in invariant culture as yyyy-MM-dd, so the time of day is dropped
    /// and the format does not follow the current culture. This endpoint names them DateFrom and
    /// DateTo.
    /// </summary>
    public Task<ApiResult<List<PurchaseInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<PurchaseInvoiceRow>>(new HttpRequestMessage(HttpMethod.Get,
            FormattableString.Invariant($"api/PurchaseInvoice/filter?DateFrom={start:yyyy-MM-dd}&DateTo={end:yyyy-MM-dd}")), ct);

    public Task<ApiResult<PurchaseInvoicePreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<PurchaseInvoicePreload>(new HttpRequestMessage(HttpMethod.Get, "api/PurchaseInvoice/preload"), ct);

    public Task<ApiResult<object>> CreateAsync(PurchaseInvoiceForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/PurchaseInvoice")
        { Content = JsonBody(form) }, ct);
}
