/*
 * Daily sales report row per item. It splits both the sold quantity and the available quantity
 * into boxes and loose pieces using BoxSizeQuantity, and each result is rounded to two places.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class DailySalesReportModel
{
    public int ItemNumber { get; set; }
    public string ItemBarcode { get; set; } = default!;
    public string ItemName { get; set; } = default!;
    public decimal AllSalesQuantity { get; set; }
    public int BoxSizeQuantity { get; set; }
    /// <summary>
    /// Remainder left after whole boxes. For example, 27 sold with 12 per box gives 27 % 12 = 3. A
    /// box size of 0 or less returns the whole rounded quantity, which also avoids a division by
    /// zero.
    /// </summary>
    public decimal PiceSalesQuantity
    {
        get
        {
            if (BoxSizeQuantity <= 0)
                return decimal.Round(AllSalesQuantity, 2);
            var quantity = AllSalesQuantity % BoxSizeQuantity;
            return decimal.Round(quantity, 2);
        }
    }
    /// <summary>
    /// Boxes as a plain quotient, not floored: 27 / 12 = 2.25, which already counts the 3 loose
    /// pieces. decimal.Round uses banker's rounding, so 2.125 becomes 2.12. A box size of 0 or less
    /// returns 0.
    /// </summary>
    public decimal BoxSalesQuantity
    {
        get
        {
            if (BoxSizeQuantity <= 0)
                return decimal.Zero;
            var quantity = AllSalesQuantity / BoxSizeQuantity; 
            return decimal.Round(quantity,2);
        }
    }
    public decimal SalesValue { get; set; }
    public decimal AvailableQuantity { get; set; }
    /// <summary>
    /// Same split applied to stock: 30 available with 12 per box gives 30 / 12 = 2.5 boxes.
    /// </summary>
    public decimal BoxAvailableQuantity
    {
        get
        {
            if (BoxSizeQuantity <= 0)
                return decimal.Zero;
            var quantity = AvailableQuantity / BoxSizeQuantity;
            return decimal.Round(quantity, 2);
        }
    }

    /// <summary>
    /// Stock remainder: 30 % 12 = 6 pieces. The decimal % keeps the sign of AvailableQuantity, so
    /// negative stock yields a negative remainder.
    /// </summary>
    public decimal PieceAvailableQuantity
    {
        get
        {
            if (BoxSizeQuantity <= 0)
                return decimal.Round(AvailableQuantity, 2);
            var Quantity = AvailableQuantity % BoxSizeQuantity;
            return decimal.Round(Quantity, 2);
        }
    }

}
