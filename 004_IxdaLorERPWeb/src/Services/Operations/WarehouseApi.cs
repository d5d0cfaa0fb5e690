/*
 * Warehouse calls under api/Inventory: a list read into WarehouseRow, and create, update and
 * delete, where the writes post a WarehouseForm and return untyped objects.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class WarehouseRow
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? DepartmentName { get; set; }
    public Guid DepartmentId { get; set; }
    public string? PlaseId { get; set; }
    public decimal Area { get; set; }
    public decimal RentValue { get; set; }
    public DateTime StartDate { get; set; }
    public bool IsDefault { get; set; }
}

/// <summary>
/// Area is a float here but a decimal on WarehouseRow, so a value read from a row and written back
/// passes through a float conversion.
/// </summary>
public sealed class WarehouseForm
{
    /// <summary>
    /// null! only silences the nullable warning, so Name is still null until it is assigned.
    /// </summary>
    public string Name { get; set; } = null!;
    public string? PlaseId { get; set; }
    public float Area { get; set; }
    public decimal RentValue { get; set; }
    public Guid DepartmentId { get; set; }
    /// <summary>
    /// Defaults to midnight of the current local day.
    /// </summary>
    public DateTime StartDate { get; set; } = DateTime.Now.Date;
}

public sealed class WarehouseApi : ApiClientBase, IWarehouseApi
{
    public WarehouseApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<List<WarehouseRow>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<WarehouseRow>>(new HttpRequestMessage(HttpMethod.Get, "api/Inventory"), ct);

    public Task<ApiResult<object>> CreateAsync(WarehouseForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Inventory")
        { Content = JsonBody(form) }, ct);

    /// <summary>
    /// The id goes in the route only, because the form has no Id property.
    /// </summary>
    public Task<ApiResult<object>> UpdateAsync(Guid id, WarehouseForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/Inventory/{id}")
        { Content = JsonBody(form) }, ct);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Inventory/{id}"), ct);
}
