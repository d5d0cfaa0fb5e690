/*
 * Extends the item input model with the color, size, piece prices, product name, buy quantity and
 * unit price of one clothing row.
 */
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using System.Runtime.CompilerServices;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Products;
public class ClotheInputModel : IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel
{
    public ItemColor ItemColor { get; set; }
    public ItemSize ItemSize { get; set; }
    public decimal PurchasePiecePrice { get; set; }
    public decimal SalePiecePrice { get; set; }
    public string ProductName { get; set; }
    public decimal BuyQuantity { get; set; }
    public decimal UnitPrice { get; set; }
}
