/*
 * Paged catalog filter with name and barcode filters and two inclusion flags that default to true;
 * the paging setters clamp out-of-range input instead of rejecting it.
 */
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models.Sync;

public class CatalogSyncFilterModel : IPagination
{
    public const int MaxPageSize = 200;
    public const int MaxPage = 1_000_000;

    private int _currentPage = 1;
    private int _pageSize = 50;

    public string? Name { get; set; }

    public string? Barcode { get; set; }

    public bool IncludeZeroQuantities { get; set; } = true;

    public bool IncludeDeleted { get; set; } = true;

    public int CurrentPage
    {
        get => _currentPage;
        // Clamps into 1..MaxPage; for example, 0 or -5 becomes 1 and 2,000,000 becomes 1,000,000.
        set => _currentPage = value < 1 ? 1 : value > MaxPage ? MaxPage : value;
    }

    public int PageSize
    {
        get => _pageSize;
        // Unlike CurrentPage, a zero or negative size resets to the default of 50 rather than the
        // minimum; 500 is cut to 200.
        set => _pageSize = value <= 0 ? 50 : value > MaxPageSize ? MaxPageSize : value;
    }
}
