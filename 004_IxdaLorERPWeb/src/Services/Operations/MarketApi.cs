/*
 * Client for markets: a paged list with an optional name filter, a single MarketDetail, a preload
 * carrying a number and city options, and create, update and delete. MarketDetail extends
 * MarketForm with its own id plus city and area ids, so the editable fields read back by GetAsync
 * are the same ones that CreateAsync and UpdateAsync send. PagedData pairs one page of rows with a
 * total count.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class MarketRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string? Name { get; set; }
    public string? OwnerName { get; set; }
    public string? PhoneNumber { get; set; }
}

/// <summary>
/// Generic page wrapper, also used by the marketer client; Total is read from the reply separately
/// from Data rather than derived from its count.
/// </summary>
public sealed class PagedData<T>
{
    public List<T> Data { get; set; } = new();
    public int Total { get; set; }
}

public class MarketForm
{
    public string? Name { get; set; }
    public string? OwnerName { get; set; }
    public decimal AllowedValue { get; set; }
    public DateTime StartDate { get; set; } = DateTime.Now;
    // New records from this form count as complete, so they appear in the filtered list.
    public bool IsCompletedData { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public int Classification { get; set; } = 2;
    public int MaximumPaymentPeriod { get; set; }
    public int Number { get; set; }
    public string? PhoneNumber { get; set; }
    public string? SecondPhoneNumber { get; set; }
    public bool IsVIP { get; set; }
    public string? Email { get; set; }
    public string? Note { get; set; }
    public Guid StreetId { get; set; }
}

public sealed class MarketDetail : MarketForm
{
    public Guid Id { get; set; }
    public Guid CityId { get; set; }
    public Guid AreaId { get; set; }
}

public sealed class MarketPreload
{
    public int Number { get; set; }
    public List<KeyValueOption> Cities { get; set; } = new();
}

public sealed class MarketApi : ApiClientBase, IMarketApi
{
    public MarketApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    /// <summary>
    /// page and size are inserted as given, without checks. A null, empty or whitespace name adds
    /// no filter. Any other name is escaped, so a name of a b&amp;c becomes &amp;Name=a%20b%26c and
    /// cannot break the query.
    /// </summary>
    public Task<ApiResult<PagedData<MarketRow>>> ListAsync(string? name, int page, int size, CancellationToken ct = default)
        => SendAsync<PagedData<MarketRow>>(new HttpRequestMessage(HttpMethod.Get,
            $"api/Market?CurrentPage={page}&PageSize={size}" + (string.IsNullOrWhiteSpace(name) ? "" : "&Name=" + Uri.EscapeDataString(name))), ct);
    public Task<ApiResult<MarketDetail>> GetAsync(Guid id, CancellationToken ct = default)
        => SendAsync<MarketDetail>(new HttpRequestMessage(HttpMethod.Get, $"api/Market/{id}"), ct);
    public Task<ApiResult<MarketPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<MarketPreload>(new HttpRequestMessage(HttpMethod.Get, "api/Market/preload"), ct);
    /// <summary>
    /// The reply is read as a MarketDetail, the same shape that GetAsync returns.
    /// </summary>
    public Task<ApiResult<MarketDetail>> CreateAsync(MarketForm form, CancellationToken ct = default)
        => SendAsync<MarketDetail>(new HttpRequestMessage(HttpMethod.Post, "api/Market") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<MarketDetail>> UpdateAsync(Guid id, MarketForm form, CancellationToken ct = default)
        => SendAsync<MarketDetail>(new HttpRequestMessage(HttpMethod.Put, $"api/Market/{id}") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Market/{id}"), ct);
}
