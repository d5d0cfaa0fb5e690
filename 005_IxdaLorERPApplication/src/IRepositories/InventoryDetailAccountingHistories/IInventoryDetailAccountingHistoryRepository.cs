/*
 * Serves two reads over inventory detail accounting history. One sums cost and expense totals for
 * a profit-report filter. The other returns one page of audit rows for the history bulk-edit
 * modal.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories.InventoryDetailAccountingHistories
{
    public interface IInventoryDetailAccountingHistoryRepository : IRepository<InventoryDetailAccountingHistory>
    {
        /// <summary>
        /// Takes the ProfitReports filter, qualified to set it apart from the unqualified
        /// FilterModel that SearchAsync uses, and returns two named decimal totals.
        /// </summary>
        Task<(decimal TotalCost, decimal TotalExpenses)> GetInventoryDetailAccountingHistoryAsync(Core.Models.ProfitReports.FilterModel model);

        /// <summary>
        /// Server-side paginated list of audit-log rows for the inventory
        /// movement history bulk-edit modal.
        /// </summary>
        Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model);
    }
}
