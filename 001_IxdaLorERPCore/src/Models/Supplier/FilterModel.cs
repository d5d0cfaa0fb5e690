/*
 * Paged supplier search by name, free-text search, number, and country and city KeyValuePairs;
 * paging defaults to page 1 with 25 rows.
 */
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Supplier
{
    public class FilterModel : IPagination
    {
        public string Name { get; set; }

        public string Search { get; set; }

        public int Number { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;

        public KeyValuePair Country { get; set; }

        public KeyValuePair City { get; set; }
    }
}
