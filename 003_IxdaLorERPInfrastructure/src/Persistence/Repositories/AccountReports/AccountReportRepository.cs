/*
 * Answers each account report query by handing it to a ProfitReportRepository built over the same
 * context. Only the report filter's start and end dates are copied into a profit report filter, so
 * both reports total the same figures for a given period.
 */
using IxdaLor.ERP.Application.IRepositories.AccountReports;
using IxdaLor.ERP.Core.Models.AccountReports;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountReports;

/// <summary>
/// The account report's figures over all departments: the same sums as the profit report, taken
/// over the report's period.
/// </summary>
public class AccountReportRepository(ERPDbContext context) : IAccountReportRepository
{
    private readonly ERPDbContext _context = context;

    public Task<decimal> GetAccountBalanceAsync(string accountNumber, FilterModel model) =>
        ProfitReports.GetAccountBalanceAsync(accountNumber, Period(model));

    public Task<decimal> GetAccountTreeBalanceAsync(string accountTreeNumber, FilterModel model) =>
        ProfitReports.GetAccountTreeBalanceAsync(accountTreeNumber, Period(model));

    public Task<decimal> GetProfitOfSalesInvoicesAsync(FilterModel model) =>
        ProfitReports.GetProfitOfSalesInvoicesAsync(Period(model));

    /// <summary>
    /// A new ProfitReportRepository is created on every access; it shares this repository's
    /// context.
    /// </summary>
    private ProfitReportRepository ProfitReports => new(_context);

    private static Core.Models.ProfitReports.FilterModel Period(FilterModel model) =>
        new() { StartDate = model.StartDate, EndDate = model.EndDate };
}
