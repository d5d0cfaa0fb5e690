/*
 * Expense client with list, create, update and delete calls, each sent with auth set to true.
 * Forms travel as JSON bodies, and a single expense is addressed by the id in the path.
 */
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public sealed class ExpenseApi : ApiClientBase, IExpenseApi
{
    public ExpenseApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    /// <summary>
    /// The list comes from the preload endpoint but is deserialized directly as a list of rows, so
    /// that endpoint's body has to be a JSON array.
    /// </summary>
    public Task<ApiResult<List<ExpenseRow>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<ExpenseRow>>(new HttpRequestMessage(HttpMethod.Get, "api/Expense/preload"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(ExpenseForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Expense") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> UpdateAsync(Guid id, ExpenseForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/Expense/{id}") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Expense/{id}"), ct, auth: true);
}
