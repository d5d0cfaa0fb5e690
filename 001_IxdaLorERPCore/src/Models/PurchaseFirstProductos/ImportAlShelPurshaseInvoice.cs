using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

/// <summary>
/// One opening-stock row read from an AlShel sheet: piece and box quantities and prices for one
/// item. Id and IsExsist are set once the item is found in the catalogue; Index is the sheet row.
/// </summary>
public class ImportAlShelPurshaseInvoice
{
    public Guid Id { get; set; }
    public int Index { get; set; }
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
    public DateTime ExpiryDate { get; set; }
    public bool IsExsist { get; set; }
}
