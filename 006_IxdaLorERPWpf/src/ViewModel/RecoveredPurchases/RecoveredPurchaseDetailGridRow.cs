/*
 * Bindable row of the recovered purchase detail grid. It holds the item name, measure unit name,
 * quantity, price and total as display values. IndexViewModel fills its detail collection with
 * these rows when a purchase is selected.
 */
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases
{
    public class RecoveredPurchaseDetailGridRow : NotifyPropertyChanged
    {
        public RecoveredPurchaseDetailGridRow()
        {

        }
        private string _itemName;
        private string _measureUnitName;
        private decimal _quantity;
        private decimal _price;
        private decimal _totalPrice;

        public string ItemName
        {
            get => _itemName;
            set
            {
                _itemName = value;
                // Notifications here use string literals, so renaming a property means changing
                // its string as well, or bound views stop updating.
                OnPropertyChange(this, "ItemName");
            }
        }
        public string MeasureUnitName
        {
            get => _measureUnitName;
            set
            {
                _measureUnitName = value;
                OnPropertyChange(this, "MeasureUnitName");
            }
        }
        public decimal Quantity
        {
            // Reads go through TrimDecimal, so the grid shows the trimmed form while the stored
            // value stays as set.
            get => _quantity.TrimDecimal();
            set
            {
                _quantity = value;
                OnPropertyChange(this, "Quantity");
            }
        }
        public decimal Price
        {
            get => _price; set
            {
                _price = value;
                OnPropertyChange(this, "Price");
            }
        }
        public decimal TotalPrice
        {
            get => _totalPrice; set
            {
                _totalPrice = value;
                OnPropertyChange(this, "TotalPrice");
            }
        }
    }
}
