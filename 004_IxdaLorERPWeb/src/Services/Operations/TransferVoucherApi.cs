/*
 * Client for transfer vouchers, each call scoped by an int type. ListAsync fetches vouchers of one
 * type between two dates, and PreloadAsync fetches a MaxNumber and the payment accounts with
 * balances for that type. CreateAsync posts a TransferVoucherForm, which carries its own Type
 * field. Rows and the form both hold a Value and a Paid amount.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class TransferVoucherRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public string? Note { get; set; }
    public string? TargetAccountName { get; set; }
    public string? PaymentAccountName { get; set; }
    public string? UserName { get; set; }
    public bool IsCancel { get; set; }
}

public sealed class TransferAccountOption
{
    public Guid Id { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public decimal Balance { get; set; }
}

public sealed class TransferVoucherPreload
{
    public int MaxNumber { get; set; }
    public List<TransferAccountOption> PaymentAccounts { get; set; } = new();
}

public sealed class TransferVoucherForm
{
    public int Number { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public int Type { get; set; }
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public string? Note { get; set; }
    public Guid TargetAccountId { get; set; }
    /// <summary>
    /// Left as Guid.Empty if the caller picks no payment account, since it is not nullable.
    /// </summary>
    public Guid PaymentAccountId { get; set; }
}

public sealed class TransferVoucherApi : ApiClientBase, ITransferVoucherApi
{
    public TransferVoucherApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    /// <summary>
    /// The query uses a lowercase type key alongside StartDate and EndDate. Dates are formatted
    /// year-month-day in invariant culture, which drops the time of day.
    /// </summary>
    public Task<ApiResult<List<TransferVoucherRow>>> ListAsync(int type, DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<TransferVoucherRow>>(new HttpRequestMessage(HttpMethod.Get, FormattableString.Invariant($"api/TransferVoucher?type={type}&StartDate={start:yyyy-MM-dd}&EndDate={end:yyyy-MM-dd}")), ct);
    /// <summary>
    /// type is an int, so it goes into the query without escaping.
    /// </summary>
    public Task<ApiResult<TransferVoucherPreload>> PreloadAsync(int type, CancellationToken ct = default)
        => SendAsync<TransferVoucherPreload>(new HttpRequestMessage(HttpMethod.Get, $"api/TransferVoucher/preload?type={type}"), ct);
    public Task<ApiResult<object>> CreateAsync(TransferVoucherForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/TransferVoucher") { Content = JsonBody(form) }, ct);
}
