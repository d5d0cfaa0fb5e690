using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models.Marketers
{
    /// <summary>
    /// Search and paging of marketers, shaped like the customers' filter.
    /// </summary>
    public class FilterModel : IPagination
    {
        public bool IsCompletedData { get; set; } = true;

        public string Name { get; set; }

        /// <summary>
        /// Zero means no number filter.
        /// </summary>
        public int Number { get; set; }

        public string? PhoneNumber { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }
}
