/*
 * Fast menu entry with a sizing flag; Item and Barcodes are created non-null.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.FastMenus;

public class FastMenuItemModel
{
    public bool IsSizing { get; set; }
    public KeyValuePair Item { get; set; } = new();
    public List<string> Barcodes { get; set; } = new();
}
