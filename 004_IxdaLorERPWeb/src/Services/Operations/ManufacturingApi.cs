/*
 * Client for manufacturing processes, nearly all under one base path. ListAsync fetches rows
 * filtered by optional dates, and GetAsync fetches one process with its detail lines. PreloadAsync
 * fetches the last process number together with inventory and item choices. CreateAsync posts a
 * ManufacturingForm and reads the reply as a KeyValueRef.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class ManufacturingRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; }
    public string? Note { get; set; }
    public int Status { get; set; }
    public string? StatusName { get; set; }
    public string? InventoryName { get; set; }
    public string? UserName { get; set; }
    public int RawMaterialsCount { get; set; }
    public int FinishedProductsCount { get; set; }
    /// <summary>
    /// Starts empty, so a row whose reply omits details still gives an empty list to iterate.
    /// </summary>
    public List<ManufacturingDetailRow> ProcessDetails { get; set; } = new();
}

public sealed class ManufacturingDetailRow
{
    public Guid ItemId { get; set; }
    public string? ItemName { get; set; }
    public string? MeasureUnitName { get; set; }
    public decimal Quantity { get; set; }
    public int DetailType { get; set; }
    public string? DetailTypeName { get; set; }
}

public sealed class ManufacturingPreload
{
    public int LastProcessNumber { get; set; }
    public List<KeyValueRef> Inventories { get; set; } = new();
    public List<KeyValueRef> Items { get; set; } = new();
}

public sealed class ManufacturingDetailForm
{
    public Guid ItemId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public int DetailType { get; set; }
}

public sealed class ManufacturingForm
{
    public DateTime Date { get; set; } = DateTime.Now;
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public string? Note { get; set; }
    public int Status { get; set; } = 3;
    public List<ManufacturingDetailForm> ProcessDetails { get; set; } = new();
    /// <summary>
    /// Typed as object and empty by default, so a create request carries an empty expenses list
    /// unless the caller adds entries.
    /// </summary>
    public List<object> ManufacturingExpenses { get; set; } = new();
}

public sealed class ManufacturingApi : ApiClientBase, IManufacturingApi
{
    private const string Base = "api/client/v1/Manufacturing/Manufacturing";
    public ManufacturingApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    public Task<ApiResult<List<ManufacturingRow>>> ListAsync(DateTime? from, DateTime? to, CancellationToken ct = default)
    {
        var parts = new List<string>();
        // Each bound is added only when it is given. It is formatted as year-month-day with
        // invariant culture, so the digits and dashes do not follow the user's locale, and the
        // time of day is dropped.
        if (from is not null) parts.Add(FormattableString.Invariant($"DateFrom={from:yyyy-MM-dd}"));
        if (to is not null) parts.Add(FormattableString.Invariant($"DateTo={to:yyyy-MM-dd}"));
        // With no bounds the path stays bare. With only to set, it becomes Base followed by
        // ?DateTo= and the date. With both set, the two parts are joined by &.
        var qs = parts.Count > 0 ? "?" + string.Join("&", parts) : string.Empty;
        return SendAsync<List<ManufacturingRow>>(new HttpRequestMessage(HttpMethod.Get, Base + qs), ct);
    }
    public Task<ApiResult<ManufacturingRow>> GetAsync(Guid id, CancellationToken ct = default)
        => SendAsync<ManufacturingRow>(new HttpRequestMessage(HttpMethod.Get, $"{Base}/{id}"), ct);
    public Task<ApiResult<ManufacturingPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<ManufacturingPreload>(new HttpRequestMessage(HttpMethod.Get, "api/client/v1/Manufacturing/Manufacturing/Preload"), ct);
    public Task<ApiResult<KeyValueRef>> CreateAsync(ManufacturingForm form, CancellationToken ct = default)
        => SendAsync<KeyValueRef>(new HttpRequestMessage(HttpMethod.Post, Base) { Content = JsonBody(form) }, ct);
}
