/*
 * Editable purchase detail line that stores Quantity and Price as absolute values and recalculates
 * TotalPrice on each change. For example, Quantity set to -3 and Price set to 2.5 are stored as 3
 * and 2.5, and TotalPrice becomes 7.5.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;

public class ManualRecoveredPurchaseDetailRow : NotifyPropertyChanged
{
    private decimal _quantity;
    private decimal _price;
    private decimal _totalPrice;

    public Guid? Id { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public string ItemName { get; set; } = string.Empty;
    public string MeasureUnitName { get; set; } = string.Empty;
    public decimal Quantity
    {
        get => _quantity;
        set
        {
            _quantity = Math.Abs(value);
            OnPropertyChange();
            TotalPrice = _quantity * _price;
        }
    }
    public decimal Price
    {
        get => _price;
        set
        {
            _price = Math.Abs(value);
            OnPropertyChange();
            TotalPrice = _quantity * _price;
        }
    }

    /// <summary>
    /// TotalPrice can also be set directly, and that value is kept until Quantity or Price is set
    /// again.
    /// </summary>
    public decimal TotalPrice
    {
        get => _totalPrice;
        set
        {
            _totalPrice = value;
            OnPropertyChange();
        }
    }
}
