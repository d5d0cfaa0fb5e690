/*
 * Reads recovered sales for a date range with one GET to api/RecoveredSale into RecoveredSaleRow
 * items.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class RecoveredSaleRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public int SalesInvoiceNumber { get; set; }
    public string? TargetAccount { get; set; }
    public decimal Total { get; set; }
    public decimal PaidValue { get; set; }
    /// <summary>
    /// Date is a string here, unlike the DateTime Date on RecoveredPurchaseRow.
    /// </summary>
    public string? Date { get; set; }
}

public sealed class RecoveredSaleApi : ApiClientBase, IRecoveredSaleApi
{
    public RecoveredSaleApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// This endpoint takes StartDate and EndDate instead of DateFrom and DateTo. Both are formatted
    /// invariantly as yyyy-MM-dd, which drops the time of day.
    /// </summary>
    public Task<ApiResult<List<RecoveredSaleRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<RecoveredSaleRow>>(new HttpRequestMessage(HttpMethod.Get,
            FormattableString.Invariant($"api/RecoveredSale?StartDate={start:yyyy-MM-dd}&EndDate={end:yyyy-MM-dd}")), ct);
}
