/*
 * Preload data: the movement list as a property and the purchase item options as a public field,
 * both starting empty.
 */
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement
{
    public class PreloadModel
    {
        public ICollection<OutputModel> ItemMovements { get; set; } = new List<OutputModel>();
        public ICollection<PurchaseItemModel> Items = new List<PurchaseItemModel>();
    }
}
