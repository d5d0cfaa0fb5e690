/*
 * Holds the texts and show flags for a printed barcode label; each Is flag pairs with the Text
 * property of the same suffix.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class BarcodeReportModel
{
    public string TextBarcode { get; set; }
    public string TextName { get; set; }
    public string Textprice { get; set; }
    public string TextMarketName { get; set; }

    public bool IsBarcode { get; set; }
    public bool IsName { get; set; }
    public bool IsPrice { get; set; }
    public bool IsMarketName { get; set; }
    /// <summary>
    /// Read-only and fixed to "C".
    /// </summary>
    public string CodeLetter { get; } = "C";
}
