/*
 * Flat export row per item. It holds identifiers, piece and box quantities and prices, expiry,
 * origin, box weight, container and pallet counts, tariff and category, and up to two further
 * measure units. It also holds purchase, discount, selling-price and profit figures.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class SaleDetailExportModel
{
    public Guid ItemId { get; set; }
    public int ItemNumber { get; set; }
    /// <summary>
    /// Non-nullable but initialized with default!, which is null, so it must be assigned before it
    /// is read.
    /// </summary>
    public string ItemBarcode { get; set; } = default!;
    public decimal PiceQuantity { get; set; }
    public decimal PicePrice { get; set; }
    public decimal BoxQuantity { get; set; }
    public decimal BoxPrice { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string? Name { get; set; }
    public string? Country { get; set; }
    /// <summary>
    /// Weightbox is a float, while the quantity and money fields in this type are decimal.
    /// </summary>
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public string? Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public string? CategoryName { get; set; }

    /// <summary>
    /// Each First and Second group holds a unit name, price, quantity and barcode, and every field
    /// in these groups is nullable.
    /// </summary>
    public string? FirstMeasureUnit { get; set; }
    public decimal? FirstPrice { get; set; }
    public decimal? FirstQuantity { get; set; }
    public string? FirstBarcode { get; set; }
    public string? SecondMeasureUnit { get; set; }
    public decimal? SecondPrice { get; set; }
    public decimal? SecondQuantity { get; set; }
    public string? SecondBarcode { get; set; }

    public int Index { get; set; }

    public bool IsSizing { get; set; }

    /// <summary>
    /// Every purchase, discount, selling-price and profit field is nullable except the two last
    /// purchase prices. Those two are plain decimals and read 0 when unset.
    /// </summary>
    public decimal? PurchaseBox { get; set; }
    public decimal? PurchasePrice { get; set; }
    public decimal FirstLastPurchasePrice { get; set; }
    public decimal SecondLastPurchasePrice { get; set; }
    public decimal? Discount { get; set; }

    public decimal? SizingDiscount { get; set; }

    public decimal? PieceDiscount { get; set; }

    public decimal? BoxDiscount { get; set; }

    public decimal? PurchasePriceWithDiscount { get; set; }

    public decimal? PurchaseBoxWithDiscount { get; set; }

    public decimal? SellingPricePiece { get; set; }

    public decimal? SellingPriceBox { get; set; }

    public decimal? ProfitPercentagePiece { get; set; }

    public decimal? ProfitPercentageBox { get; set; }
}
