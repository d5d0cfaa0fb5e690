/*
 * Reads recovered purchases for a date range with one GET to api/RecoveredPurchase, binding each
 * row to RecoveredPurchaseRow.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class RecoveredPurchaseRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public int PurchaseInvoiceNumber { get; set; }
    public decimal TotelPrice { get; set; }
    public DateTime Date { get; set; }
    public string? UserName { get; set; }
    public string? SupplierName { get; set; }
}

public sealed class RecoveredPurchaseApi : ApiClientBase, IRecoveredPurchaseApi
{
    public RecoveredPurchaseApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// Unlike the purchase invoice list, this call has no /filter segment, though the bounds use
    /// the same DateFrom and DateTo names and the same invariant yyyy-MM-dd text.
    /// </summary>
    public Task<ApiResult<List<RecoveredPurchaseRow>>> ListAsync(DateTime from, DateTime to, CancellationToken ct = default)
        => SendAsync<List<RecoveredPurchaseRow>>(new HttpRequestMessage(HttpMethod.Get,
            FormattableString.Invariant($"api/RecoveredPurchase?DateFrom={from:yyyy-MM-dd}&DateTo={to:yyyy-MM-dd}")), ct);
}
