/*
 * Reads, creates and cancels account transfers over HTTP through the shared base client, with
 * every request sent with auth set to true. The form travels as a JSON body on create. The preload
 * returns only a MaxNumber value. Cancelling addresses a transfer by the id in its path rather
 * than by a body.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class AccountTransferRow
{
    public Guid Id { get; set; }
    public string DebitAccountName { get; set; } = null!;
    public string CreditAccountName { get; set; } = null!;
    public string UserName { get; set; } = null!;
    public bool IsCancel { get; set; }
}

public sealed class AccountTransferForm
{
    public int Number { get; set; }
    /// <summary>
    /// Defaults to the local time when the form is constructed, with the time of day included;
    /// nothing here cuts it down to a date.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;
    public decimal Value { get; set; }
    public string? Note { get; set; }
    public Guid DebitAccountId { get; set; }
    public Guid CreditAccountId { get; set; }
    public Guid UserId { get; set; }
}

public sealed class AccountTransferPreload
{
    public int MaxNumber { get; set; }
}

public sealed class AccountTransferApi : ApiClientBase, IAccountTransferApi
{
    public AccountTransferApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// Both bounds are written as the date part only, with the invariant culture, so a user culture
    /// with other digits or separators cannot change the query. The time of day of either bound is
    /// never sent.
    /// </summary>
    public Task<ApiResult<List<AccountTransferRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<AccountTransferRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/AccountTransfer?StartDate={start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}"), ct, auth: true);

    public Task<ApiResult<AccountTransferPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<AccountTransferPreload>(
            new HttpRequestMessage(HttpMethod.Get, "api/AccountTransfer/preload"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(AccountTransferForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/AccountTransfer") { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Sends a POST with no content, so the id in the path is the only input the request carries.
    /// </summary>
    public Task<ApiResult<object>> CancelAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, $"api/AccountTransfer/{id}/cancel"), ct, auth: true);
}
