/*
 * Paging parameters as plain ints; the contract itself enforces no ranges.
 */
namespace IxdaLor.ERP.Core.Models.Pagination
{
    public interface IPagination
    {
        public int CurrentPage { get; set; }

        public int PageSize { get; set; }
    }
}
