/*
 * Bindable measure unit row holding its MeasureUnitModel, quantity, sale and last purchase prices,
 * the Locker entity, and second and third prices.
 */
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class ItemMeasureUnitCostom : NotifyPropertyChanged
    {
        public MeasureUnitModel MeasureUnit { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal LastPurchasePrice { get; set; }
        public Locker Locker { get; set; }

        //custom select prices measure unit
        public decimal SecondPrice { get; set; }
        public decimal ThirdPrice { get; set; }

    }
}
