/*
 * Wraps the department endpoints on api/Department as typed calls: list, fetch one, create, update
 * and delete. Each method builds a new HttpRequestMessage and passes it to the base SendAsync with
 * the caller's cancellation token and auth: true.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public sealed class DepartmentApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IDepartmentApi
{
    /// <summary>
    /// Departments come back only as key/value options; the single fetch reads one department's
    /// name and main flag into a form.
    /// </summary>
    public Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default) =>
        SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, "api/Department"), ct, auth: true);

    /// <summary>
    /// The id goes into the path in the Guid's default string form, so it needs no escaping.
    /// </summary>
    public Task<ApiResult<DepartmentForm>> GetAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<DepartmentForm>(
            new HttpRequestMessage(HttpMethod.Get, $"api/Department/{id}"), ct, auth: true);

    /// <summary>
    /// Create sends the DepartmentForm as a JSON body to the collection route, and its result is
    /// typed only as object.
    /// </summary>
    public Task<ApiResult<object>> CreateAsync(DepartmentForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/Department")
            { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Update uses PUT on the id route, so the id in the path picks the record and the form carries
    /// the new values.
    /// </summary>
    public Task<ApiResult<object>> UpdateAsync(Guid id, DepartmentForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/Department/{id}")
            { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Delete sends no body, and the id in the path alone names the target.
    /// </summary>
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete, $"api/Department/{id}"), ct, auth: true);
}
