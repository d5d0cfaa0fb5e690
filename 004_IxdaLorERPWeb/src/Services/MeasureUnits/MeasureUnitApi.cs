/*
 * Fetches the measure units as a list of key-value options with a single GET through the inherited
 * SendAsync.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.MeasureUnits;

// مجمع وحدات القياس (يقرأ /api/MeasureUnit).
public sealed class MeasureUnitApi : ApiClientBase, IMeasureUnitApi
{
    public MeasureUnitApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    /// <summary>
    /// No filter or paging is sent, so the list is whatever one response returns.
    /// </summary>
    public Task<ApiResult<List<KeyValueOption>>> GetAllAsync(CancellationToken ct = default)
        => SendAsync<List<KeyValueOption>>(new HttpRequestMessage(HttpMethod.Get, "api/MeasureUnit"), ct);
}
