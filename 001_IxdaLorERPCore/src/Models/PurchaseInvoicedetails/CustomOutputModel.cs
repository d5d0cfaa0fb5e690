using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    /// <summary>
    /// One purchase invoice line with the units its item can use; Price has the spread expenses
    /// taken out.
    /// </summary>
    public class CustomOutputModel
    {
        public Guid Id { get; set; }
        public Guid PurchaseInvoiceId { get; set; }
        public KeyValuePair Item { get; set; }
        public ItemMeasureUnitModel MeasureUnit { get; set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotelPrice { get; set; }
        public decimal TotelPriceLiby { get; set; }
        public string TargetAccountNumber { get; set; }
    }
}
