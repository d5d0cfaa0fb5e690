/*
 * Collects optional item search criteria, a sort order and paging values for an item list query.
 */
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.ItemComponent;

public class FilterModel : IPagination
{
    public string? Barcode { get; set; }
    public int? ItemNumber { get; set; }
    public string? Name { get; set; }
    public string? Search { get; set; }
    public string? Tariff { get; set; }
    public string? Country { get; set; }
    public string? CategoryName { get; set; }
    public bool? WithoutImage { get; set; }
    public SortType SortType { get; set; }
    /// <summary>
    /// Paging starts at page 1 with 25 rows per page unless the caller sets other values.
    /// </summary>
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
}
