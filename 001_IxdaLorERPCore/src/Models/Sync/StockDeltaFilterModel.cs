/*
 * Cursor-based batch filter; a MaxItems value of 0 or less resets to 500, and anything above
 * MaxBatch is cut to 1,000.
 */
namespace IxdaLor.ERP.Core.Models.Sync;

public class StockDeltaFilterModel
{
    public const int MaxBatch = 1_000;

    private int _maxItems = 500;

    public string? Cursor { get; set; }

    public int MaxItems
    {
        get => _maxItems;
        set => _maxItems = value <= 0 ? 500 : value > MaxBatch ? MaxBatch : value;
    }
}
