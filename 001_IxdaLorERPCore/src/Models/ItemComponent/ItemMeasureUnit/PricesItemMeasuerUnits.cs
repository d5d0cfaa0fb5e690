/*
 * Price and stock summary for piece and box units: first, second and third sale prices for each,
 * last purchase prices, QuantityOfPice, an optional locker id and available quantity.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class PricesItemMeasuerUnits
    {
        public decimal PiceSalePrice { get; set; }
        public decimal BoxSalePrice { get; set; }
        public int QuantityOfPice { get; set; }
        public Guid? LockerId { get; set; }
        public decimal LastPurchaseBoxPrice { get; set; }
        public decimal LastPurchasePicePrice { get; set; }
        public decimal AvailableQuantity { get; set; }
        public decimal SecondBoxSalePrice { get; set; }
        public decimal SecondPiceSalePrice { get; set; }
        public decimal ThirdBoxSalePrice { get; set; }
        public decimal ThirdPiceSalePrice { get; set; }
    }
}
