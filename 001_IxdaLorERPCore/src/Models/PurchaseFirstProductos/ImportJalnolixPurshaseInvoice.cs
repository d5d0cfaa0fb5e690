using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

/// <summary>
/// One opening-stock row read from another program's database: piece and box quantities, the
/// purchase price and up to three sale prices for one item. ExpiryDate is null when the source
/// has none; Id and IsExsist are set once the item is found in the catalogue.
/// </summary>
public class ImportJalnolixPurshaseInvoice
{
    public Guid Id { get; set; }
    public int ItemNumber { get; set; }
    public string ItemName { get; set; }
    public string Barcode { get; set; }
    public KeyValuePair ItemMeasureUnit { get; set; }
    public decimal PiceQuantity { get; set; }
    public decimal BoxQuantity { get; set; }
    public int QuantityOfBox { get; set; }
    public decimal PurshasePicePrice { get; set; }
    public decimal PurshaseBoxPrice { get; set; }
    public decimal SalesPicePrice { get; set; }
    public decimal SalesBoxPrice { get; set; }
    public decimal SecondSalesPicePrice { get; set; }
    public decimal ThiedSalesPicePrice { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public bool IsExsist { get; set; }
}
