/*
 * Wraps one page of results with the total count, the page size, the current page and optional
 * aggregate sums.
 */
namespace IxdaLor.ERP.Core.Models.Pagination
{
    public class PaginationModel<TModel>
    {
        /// <summary>
        /// Data has no initialiser, so it stays null until it is set.
        /// </summary>
        public IEnumerable<TModel> Data { get; set; }
        public int Total { get; set; }
        public decimal? TotalValue { get; set; }
        public decimal? TotalDebtor { get; set; }
        public decimal? TotalCreditor { get; set; }
        public decimal? TotalBalance { get; set; }
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
    }
}
