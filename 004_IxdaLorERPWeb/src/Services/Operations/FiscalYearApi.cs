/*
 * Lists fiscal years and creates new ones through calls with auth set to true, posting the form as
 * JSON.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class FiscalYearRow
{
    public Guid Id { get; set; }
    public string Code { get; set; } = null!;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int Status { get; set; }
    /// <summary>
    /// Nullable, so a row with no closing time comes through as null.
    /// </summary>
    public DateTime? ClosedAt { get; set; }
}

public sealed class FiscalYearForm
{
    public string? Code { get; set; }
    /// <summary>
    /// Start and end defaults are each built from the current year when the form is constructed. A
    /// new form therefore spans the first of January to the thirty-first of December of that year,
    /// both at midnight.
    /// </summary>
    public DateTime StartDate { get; set; } = new(DateTime.Now.Year, 1, 1);
    public DateTime EndDate { get; set; } = new(DateTime.Now.Year, 12, 31);
}

public sealed class FiscalYearApi : ApiClientBase, IFiscalYearApi
{
    public FiscalYearApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<List<FiscalYearRow>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<FiscalYearRow>>(
            new HttpRequestMessage(HttpMethod.Get, "api/FiscalYear"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(FiscalYearForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/FiscalYear") { Content = JsonBody(form) }, ct, auth: true);
}
