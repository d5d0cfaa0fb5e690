/*
 * Posts an internal sale as the body of a POST through the inherited SendAsync. The
 * InternalSaleForm carries a source inventory and an optional target inventory, a target
 * department, a currency, and a list of lines, each giving an item measure unit, a quantity and a
 * unit price.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class InternalSaleLineForm
{
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
}

public sealed class InternalSaleForm
{
    public DateTime Date { get; set; } = DateTime.Now;
    public string? Note { get; set; }
    public Guid TargetDepartmentId { get; set; }
    public Guid SourceInventoryId { get; set; }
    public Guid? TargetInventoryId { get; set; }
    public Guid CurrencyId { get; set; }
    /// <summary>
    /// Starts empty, so a form posted without added lines carries an empty Items list rather than
    /// null.
    /// </summary>
    public List<InternalSaleLineForm> Items { get; set; } = new();
}

public sealed class InternalSaleApi : ApiClientBase, IInternalSaleApi
{
    public InternalSaleApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    public Task<ApiResult<object>> CreateAsync(InternalSaleForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/InternalSale") { Content = JsonBody(form) }, ct);
}
