/*
 * Paged date filter: From and To both default to the local date at midnight, and paging starts at
 * page 1 with 25 rows.
 */
using IxdaLor.ERP.Core.Models.Pagination;
using System;

namespace IxdaLor.ERP.Core.Models.Shortcomings
{
    public class FilterModel : IPagination
    {
        public DateTime From { get; set; } = DateTime.Now.Date;

        public DateTime To { get; set; } = DateTime.Now.Date;

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }
}
