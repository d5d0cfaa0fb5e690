/*
 * Client for the inter-branch transfer endpoints. PreloadAsync fetches a MaxNumber value, the
 * source accounts with their balances, and the departments that may receive a transfer.
 * TargetAccountsAsync fetches the accounts under one chosen department, and CreateAsync posts a
 * filled InterBranchTransferForm. Each call builds a fresh request and hands it to the inherited
 * SendAsync, which returns an ApiResult.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class InterBranchAccountOption
{
    public Guid Id { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public decimal Balance { get; set; }
}

public sealed class InterBranchPreload
{
    public int MaxNumber { get; set; }
    public List<InterBranchAccountOption> SourceAccounts { get; set; } = new();
    public List<KeyValueRef> AvailableTargetDepartments { get; set; } = new();
}

public sealed class InterBranchTransferForm
{
    public int Number { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public decimal Value { get; set; }
    public string? Note { get; set; }
    public Guid TargetDepartmentId { get; set; }
    public Guid SourceAccountId { get; set; }
    /// <summary>
    /// Nullable, so a transfer can be posted with no target account chosen; the other ids are plain
    /// Guid values and go out as Guid.Empty if they are never set.
    /// </summary>
    public Guid? TargetAccountId { get; set; }
    public int Kind { get; set; }
}

public sealed class InterBranchTransferApi : ApiClientBase, IInterBranchTransferApi
{
    public InterBranchTransferApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    public Task<ApiResult<InterBranchPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<InterBranchPreload>(new HttpRequestMessage(HttpMethod.Get, "api/InterBranchTransfer/preload"), ct);
    /// <summary>
    /// The department id goes into the path in Guid's default hyphenated form, which needs no
    /// escaping.
    /// </summary>
    public Task<ApiResult<List<KeyValueRef>>> TargetAccountsAsync(Guid targetDepartmentId, CancellationToken ct = default)
        => SendAsync<List<KeyValueRef>>(new HttpRequestMessage(HttpMethod.Get, $"api/InterBranchTransfer/target-accounts/{targetDepartmentId}"), ct);
    public Task<ApiResult<object>> CreateAsync(InterBranchTransferForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/InterBranchTransfer") { Content = JsonBody(form) }, ct);
}
