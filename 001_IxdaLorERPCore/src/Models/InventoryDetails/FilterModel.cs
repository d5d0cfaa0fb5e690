/*
 * Search criteria for inventory details: a ProductSearch mode with free text and barcode, an
 * optional date range, the inventory to search, the display type and an optional account.
 */
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class FilterModel
    {
        public ProductSearch SelectedProductSearch { get; set; }
        public string? SearchItem { get; set; }
        public string? ItemBarcode { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid SearchInventoryId { get; set; }
        public InventoryDisplayType DisplayType { get; set; }
        public Guid? AccountId { get; set; }
    }
}
