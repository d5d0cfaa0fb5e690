using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.BarcodeReaders;

/// <summary>
/// Read-optimized projection for the Barcode Reader grid.
/// </summary>
public class CatalogFilterModel : IPagination
{
    /// <summary>
    /// The grid filter; paging starts on page 1 with 25 rows.
    /// </summary>
    public string Name { get; set; }
    public string Barcode { get; set; }
    public bool IncludeZeroQuantities { get; set; }

    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
}

/// <summary>
/// One catalogue row; box and remainder figures are derived from AvailablePieces and
/// BoxSizeQuantity.
/// </summary>
public class CatalogItemModel
{
    public KeyValuePair Item { get; set; }
    public bool IsSizing { get; set; }
    public decimal AvailablePieces { get; set; }
    public int BoxSizeQuantity { get; set; }
    public IEnumerable<UnitsModel> MeasureUnites { get; set; } = new HashSet<UnitsModel>();

    /// <summary>Whole boxes in stock. Truncated, not rounded — a partial box is not a box.</summary>
    public decimal AvailableBoxes
    {
        get
        {
            // A missing or non-positive box size gives zero boxes instead of dividing by zero.
            if (BoxSizeQuantity <= 0) return 0m;
            // 53 pieces in boxes of 12 gives 4 boxes.
            return decimal.Truncate(AvailablePieces / BoxSizeQuantity);
        }
    }

    /// <summary>Pieces left over once <see cref="AvailableBoxes"/> whole boxes are accounted for.</summary>
    public decimal AvailableRemainderPieces
    {
        get
        {
            // With no usable box size every piece counts as loose.
            if (BoxSizeQuantity <= 0) return AvailablePieces;
            // 53 pieces in boxes of 12 leaves 5 loose pieces; boxes times size plus this gives
            // AvailablePieces back.
            return AvailablePieces % BoxSizeQuantity;
        }
    }
}
