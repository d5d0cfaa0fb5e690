/*
 * Holds one member item with its sizing flag; the item pair and the barcode list start non-null.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ItemGroups;
public class ItemGroupItemModel
{
    public KeyValuePair Item { get; set; } = new KeyValuePair();
    public bool IsSizing { get; set; }
    public List<string> Barcodes { get; set; } = new();
}
