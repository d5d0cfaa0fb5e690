/*
 * Declares report queries that return decimal totals for an account number, an account-tree
 * number, or sales-invoice profit, each narrowed by a FilterModel.
 */
using IxdaLor.ERP.Core.Models.AccountReports;

namespace IxdaLor.ERP.Application.IRepositories.AccountReports;

public interface IAccountReportRepository
{
    Task<decimal> GetAccountBalanceAsync(string accountNumber, FilterModel model);
    Task<decimal> GetAccountTreeBalanceAsync(string accountTreeNumber, FilterModel model);
    Task<decimal> GetProfitOfSalesInvoicesAsync(FilterModel model);
}
