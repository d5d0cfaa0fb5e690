namespace IxdaLor.ERP.Core.Models.Pagination
{
    /// <summary>
    /// One page of results with its paging data; PageNumber is 1-based and TotalCount counts all
    /// pages.
    /// </summary>
    public class PagedList<T>
    {
        public PagedList(IEnumerable<T> items, int pageNumber, int pageSize, int totalCount)
        {
            Items = items.ToList();
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalCount = totalCount;
        }

        public IReadOnlyList<T> Items { get; }
        public int PageNumber { get; }
        public int PageSize { get; }
        public int TotalCount { get; }
    }
}
