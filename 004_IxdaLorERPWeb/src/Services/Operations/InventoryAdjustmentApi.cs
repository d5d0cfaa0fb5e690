/*
 * Fetches one page of inventory adjustments at a time through a GET sent with auth set to true.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class InvAdjustRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string UserName { get; set; } = null!;
    public DateTime Date { get; set; }
    public string? Note { get; set; }
    public decimal TotalPrice { get; set; }
}

public sealed class InventoryAdjustmentApi : ApiClientBase, IInventoryAdjustmentApi
{

    public InventoryAdjustmentApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// page and size go into the query unchanged as CurrentPage and PageSize. Nothing here checks
    /// them, so zero or negative values reach the server as written.
    /// </summary>
    public Task<ApiResult<List<InvAdjustRow>>> ListAsync(int page, int size, CancellationToken ct = default)
        => SendAsync<List<InvAdjustRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/InventoryAdjustment?CurrentPage={page}&PageSize={size}"), ct, auth: true);
}
