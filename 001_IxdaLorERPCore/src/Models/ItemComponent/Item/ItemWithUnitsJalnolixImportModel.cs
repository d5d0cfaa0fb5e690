/*
 * Holds one flat import row joining an item name with a single unit's barcode, quantity, and its
 * sale and purchase prices.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class ItemWithUnitsJalnolixImportModel
{
    public string ItemName { get; set; }
    public string Barcode { get; set; }
    public decimal Price { get; set; }
    public int Quantity { get; set; }
    public decimal PurshasePicePrice { get; set; }
    public decimal SecondPrice { get; set; }
    public decimal ThirdPrice { get; set; }
}
