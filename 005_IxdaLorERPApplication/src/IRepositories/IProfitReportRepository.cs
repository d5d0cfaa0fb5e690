/*
 * Declares the queries behind a profit report. They return balances for accounts and account-tree
 * nodes, and sales-invoice profit in total, per invoice and grouped. They also cover inventory
 * history, damages, adjustments, and drill-down rows behind those figures. Every method takes the
 * profit-report FilterModel.
 */
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ProfitReports;

namespace IxdaLor.ERP.Application.IRepositories;

public interface IProfitReportRepository
{
    Task<decimal> GetAccountBalanceAsync(string accountNumber, FilterModel model);
    Task<decimal> GetAccountTreeBalanceAsync(string accountTreeNumber, FilterModel model);
    Task<decimal> GetProfitOfSalesInvoicesAsync(FilterModel model);
    Task<ICollection<SalesInvoiceModel>>
        GetProfitOfEverySalesInvoicesAsync(FilterModel model);
    /// <summary>
    /// Returns quantity and amount together as a named tuple.
    /// </summary>
    Task<(decimal Quantity, decimal Amount)> GetInventoryDetailAccountingHistoryAsync(FilterModel model);
    Task<decimal> GetItemDamagesAsync(FilterModel model);
    Task<decimal> GetItemAdjustmentsAsync(FilterModel model);
    Task<List<GeneralExpensesModel>> GetAccountTreeBalanceStartWithAsync(string accountTreeNumber, FilterModel model);
    Task<SalesInvoiceGroupingModel> GetProfitGroupingAsync(FilterModel model);
    Task<SalesInvoiceGroupingModel> GetProfitGroupingByItemAsync(FilterModel model);

    // Drill-down detail
    Task<List<ProfitDrillDetailModel>> GetDiscountDrillDetailsAsync(string accountTreeNumber, FilterModel model);
    Task<List<ProfitDrillDetailModel>> GetAccountTreeDrillDetailsAsync(string accountTreeNumber, FilterModel model);
    /// <summary>
    /// Damage rows are selected by a DamageState instead of an account-tree number.
    /// </summary>
    Task<List<ProfitDrillDetailModel>> GetItemDamageDrillDetailsAsync(DamageState damageState, FilterModel model);
}
