/*
 * Reads, writes and removes string settings, each scoped by an integer scope and an optional scope
 * id. A shared helper builds the scope part of the query for the read and delete calls, while the
 * write sends the same values in a JSON body.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

/// <summary>
/// Typed calls for the settings store.
/// </summary>
public sealed class SettingsApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), ISettingsApi
{
    /// <summary>
    /// scopeId is left out when it is null. For example, scope 2 with no id gives scope=2, and with
    /// an id gives scope=2&amp;scopeId=&lt;guid&gt;. A Guid and an int need no escaping.
    /// </summary>
    private static string ScopeQuery(int scope, Guid? scopeId) =>
        $"scope={scope}" + (scopeId is null ? "" : $"&scopeId={scopeId}");

    public Task<ApiResult<Dictionary<string, string>>> GetAllAsync(
        int scope, Guid? scopeId, CancellationToken ct = default) =>
        SendAsync<Dictionary<string, string>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/Setting?{ScopeQuery(scope, scopeId)}"),
            ct, auth: true);

    public Task<ApiResult<object>> SetAsync(
        string key, string value, int scope, Guid? scopeId, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, "api/Setting")
            { Content = JsonBody(new { key, value, scope, scopeId }) }, ct, auth: true);

    /// <summary>
    /// The key is free text inside the query, so it goes through Uri.EscapeDataString. A key such
    /// as "a&amp;b" becomes a%26b and cannot split the query.
    /// </summary>
    public Task<ApiResult<object>> DeleteAsync(
        string key, int scope, Guid? scopeId, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete,
                $"api/Setting?key={Uri.EscapeDataString(key)}&{ScopeQuery(scope, scopeId)}"),
            ct, auth: true);
}
