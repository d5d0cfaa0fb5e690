/*
 * Client for marketers, built like the market client: a paged name-filtered list, one
 * MarketerDetail, a preload, and create, update and delete. MarketerForm adds a marketing area id
 * and card and passport numbers to the market-style fields. MarketerDetail adds the id, city and
 * area ids, and the marketing area as a key-value pair. The preload is read into MarketPreload, so
 * it carries a number and city options.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class MarketerRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Here the marketing area is a plain string, while MarketerDetail carries it as a KeyValueRef
    /// alongside the inherited MarketingAreaId.
    /// </summary>
    public string? MarketingArea { get; set; }
    public string? PhoneNumber { get; set; }
}

public class MarketerForm
{
    public string? Name { get; set; }
    public decimal AllowedValue { get; set; }
    public DateTime StartDate { get; set; } = DateTime.Now;
    // New records from this form count as complete, so they appear in the filtered list.
    public bool IsCompletedData { get; set; } = true;
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// Defaults to 1, where MarketForm defaults to 2; the form sends whatever value the caller
    /// leaves in place.
    /// </summary>
    public int Classification { get; set; } = 1;
    public int MaximumPaymentPeriod { get; set; }
    public int Number { get; set; }
    public string? PhoneNumber { get; set; }
    public string? SecondPhoneNumber { get; set; }
    public bool IsVIP { get; set; }
    public string? Email { get; set; }
    public string? Note { get; set; }
    public Guid StreetId { get; set; }
    public Guid MarketingAreaId { get; set; }
    public string? CardNumber { get; set; }
    public string? PassportNumber { get; set; }
}

public sealed class MarketerDetail : MarketerForm
{
    public Guid Id { get; set; }
    public Guid CityId { get; set; }
    public Guid AreaId { get; set; }
    public KeyValueRef? MarketingArea { get; set; }
}

public sealed class MarketerApi : ApiClientBase, IMarketerApi
{
    public MarketerApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    /// <summary>
    /// A null, empty or whitespace name adds no filter; any other name is escaped with
    /// Uri.EscapeDataString before it joins the query.
    /// </summary>
    public Task<ApiResult<PagedData<MarketerRow>>> ListAsync(string? name, int page, int size, CancellationToken ct = default)
        => SendAsync<PagedData<MarketerRow>>(new HttpRequestMessage(HttpMethod.Get,
            $"api/Marketer?CurrentPage={page}&PageSize={size}" + (string.IsNullOrWhiteSpace(name) ? "" : "&Name=" + Uri.EscapeDataString(name))), ct);
    public Task<ApiResult<MarketerDetail>> GetAsync(Guid id, CancellationToken ct = default)
        => SendAsync<MarketerDetail>(new HttpRequestMessage(HttpMethod.Get, $"api/Marketer/{id}"), ct);
    /// <summary>
    /// The reply is read into MarketPreload, the same type the market client uses.
    /// </summary>
    public Task<ApiResult<MarketPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<MarketPreload>(new HttpRequestMessage(HttpMethod.Get, "api/Marketer/preload"), ct);
    public Task<ApiResult<MarketerDetail>> CreateAsync(MarketerForm form, CancellationToken ct = default)
        => SendAsync<MarketerDetail>(new HttpRequestMessage(HttpMethod.Post, "api/Marketer") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<MarketerDetail>> UpdateAsync(Guid id, MarketerForm form, CancellationToken ct = default)
        => SendAsync<MarketerDetail>(new HttpRequestMessage(HttpMethod.Put, $"api/Marketer/{id}") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Marketer/{id}"), ct);
}
