/*
 * Wraps one account list endpoint and three report endpoints in typed calls. Each method builds a
 * GET request and hands it to the inherited SendAsync with auth set to true. It returns the base
 * class's ApiResult around the deserialized body.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class AccountApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IAccountApi
{
    public Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, "api/Account"), ct, auth: true);
}

/// <summary>
/// One line of a report. All three report calls in AccountingReportApi deserialize into a list of
/// this type, so each of those responses fills the same three fields.
/// </summary>
public sealed class ReportBalanceRow
{
    public string Name { get; set; } = null!;
    public string Number { get; set; } = null!;
    public decimal Balance { get; set; }
}

public sealed class AccountingReportApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IAccountingReportApi
{
    /// <summary>
    /// The bool is interpolated with its default ToString. So false is sent as
    /// excludeInternal=False and true as excludeInternal=True; the same holds for the other two
    /// report calls.
    /// </summary>
    public Task<ApiResult<List<ReportBalanceRow>>> TrialBalanceAsync(bool excludeInternal = false, CancellationToken ct = default)
        => SendAsync<List<ReportBalanceRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/AccountingReport/trial-balance?excludeInternal={excludeInternal}"), ct, auth: true);

    public Task<ApiResult<List<ReportBalanceRow>>> IncomeStatementAsync(bool excludeInternal = false, CancellationToken ct = default)
        => SendAsync<List<ReportBalanceRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/AccountingReport/income-statement?excludeInternal={excludeInternal}"), ct, auth: true);

    public Task<ApiResult<List<ReportBalanceRow>>> BalanceSheetAsync(bool excludeInternal = false, CancellationToken ct = default)
        => SendAsync<List<ReportBalanceRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/AccountingReport/balance-sheet?excludeInternal={excludeInternal}"), ct, auth: true);
}
