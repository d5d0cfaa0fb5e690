/*
 * Loads commission rows together with a list of payment accounts in one GET. It then posts an
 * exchange form as JSON that names one payment account and a set of commission ids. Both calls go
 * through the base client with auth set to true.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class CommissionRow
{
    public Guid Id { get; set; }
    public int SalesInvoiceNumber { get; set; }
    public decimal CommissionValue { get; set; }
    public KeyValueRef Account { get; set; } = new();
}

public sealed class CommissionPreload
{
    public List<CommissionRow> Commissions { get; set; } = new();
    public List<KeyValueRef> PaymentAccounts { get; set; } = new();
}

public sealed class CommissionExchangeForm
{
    public Guid PaymentAccountId { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// Keyed by Guid, so each id can appear at most once. When serialized to JSON, the keys become
    /// property names holding each Guid's string form.
    /// </summary>
    public Dictionary<Guid, int> Commissions { get; set; } = new();
}

public sealed class CommissionApi : ApiClientBase, ICommissionApi
{
    public CommissionApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<CommissionPreload>> GetAllAsync(CancellationToken ct = default)
        => SendAsync<CommissionPreload>(
            new HttpRequestMessage(HttpMethod.Get, "api/CustomerCommission"), ct, auth: true);

    /// <summary>
    /// The response is deserialized only as object, so an exchange brings back no typed data beyond
    /// what ApiResult itself holds.
    /// </summary>
    public Task<ApiResult<object>> ExchangeAsync(CommissionExchangeForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/CustomerCommission/exchange") { Content = JsonBody(form) }, ct, auth: true);
}
