/*
 * Voucher calls keyed by an integer type: a date-range list, a preload holding a maximum number
 * and account choices, and creation from a VoucherForm. The type is passed separately to ListAsync
 * and PreloadAsync and is carried inside the form for creation.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class VoucherRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public string? Note { get; set; }
    public string? CheckNumber { get; set; }
    public string? TargetAccountName { get; set; }
    public string? PaymentAccountName { get; set; }
    public string? UserName { get; set; }
    public bool IsCancel { get; set; }
}

public sealed class VoucherAccountOption
{
    public Guid Id { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public decimal Balance { get; set; }
}

/// <summary>
/// The three lists start empty, so a freshly constructed preload holds no null collections until
/// something assigns null to them.
/// </summary>
public sealed class VoucherPreload
{
    public int MaxNumber { get; set; }
    public List<VoucherAccountOption> PaymentAccounts { get; set; } = new();
    public List<KeyValueRef> Banks { get; set; } = new();
    public List<VoucherAccountOption> TargetAccounts { get; set; } = new();
}

/// <summary>
/// Body posted by CreateAsync. BankId is the only optional reference, while both account ids stay
/// Guid.Empty if never set.
/// </summary>
public sealed class VoucherForm
{
    public int Number { get; set; }
    public int Type { get; set; }
    /// <summary>
    /// Defaults to the local DateTime.Now at construction, including the time of day.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public decimal Discount { get; set; }
    public string? Note { get; set; }
    public string? CheckNumber { get; set; }
    public Guid TargetAccountId { get; set; }
    public Guid PaymentAccountId { get; set; }
    public Guid? BankId { get; set; }
    public bool IsReserved { get; set; }
}

public sealed class VoucherApi : ApiClientBase, IVoucherApi
{
    public VoucherApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// Type goes first, then StartDate and EndDate in invariant yyyy-MM-dd, so the times in the
    /// range are dropped.
    /// </summary>
    public Task<ApiResult<List<VoucherRow>>> ListAsync(int type, DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<VoucherRow>>(new HttpRequestMessage(HttpMethod.Get,
            FormattableString.Invariant($"api/Voucher?type={type}&StartDate={start:yyyy-MM-dd}&EndDate={end:yyyy-MM-dd}")), ct);

    /// <summary>
    /// Only the type is sent here, with no date range.
    /// </summary>
    public Task<ApiResult<VoucherPreload>> PreloadAsync(int type, CancellationToken ct = default)
        => SendAsync<VoucherPreload>(new HttpRequestMessage(HttpMethod.Get, $"api/Voucher/preload?type={type}"), ct);

    public Task<ApiResult<object>> CreateAsync(VoucherForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Voucher")
        { Content = JsonBody(form) }, ct);
}
