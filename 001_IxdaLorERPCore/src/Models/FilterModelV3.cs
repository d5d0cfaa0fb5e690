/*
 * Paging filter whose criteria are init-only and fixed once built, while CurrentPage and PageSize
 * stay settable and start at page 1 with 25 rows.
 */
using IxdaLor.ERP.Core.Models.Pagination;
using System;

namespace IxdaLor.ERP.Core.Models
{
    public class FilterModelV3 : IPagination
    {
        public string SearchItem { get; init; }

        public Guid? LockerId { get; init; }

        public Guid InventoryId { get; init; }

        public int Number { get; init; }

        public bool ShowFinishedQuntity { get; init; }

        public bool ShowEditItem { get; init; }

        public bool ShowNotEditItem { get; init; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }
}
