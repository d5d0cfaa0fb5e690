/*
 * Paged filter for these history records by user name and an optional date range. Paging starts at
 * page 1 with 25 rows per page.
 */
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories
{
    public class FilterModel:IPagination
    {
        public string UserName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int CurrentPage { get; set; } = 1;
        public int PageSize { get; set; } = 25;
    }
}
