/*
 * Three accounting reports, each returned as a list of ReportBalanceRow and each accepting the
 * same excludeInternal flag, which defaults to false.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IAccountingReportApi
{
    Task<ApiResult<List<ReportBalanceRow>>> TrialBalanceAsync(bool excludeInternal = false, CancellationToken ct = default);
    Task<ApiResult<List<ReportBalanceRow>>> IncomeStatementAsync(bool excludeInternal = false, CancellationToken ct = default);
    Task<ApiResult<List<ReportBalanceRow>>> BalanceSheetAsync(bool excludeInternal = false, CancellationToken ct = default);
}
