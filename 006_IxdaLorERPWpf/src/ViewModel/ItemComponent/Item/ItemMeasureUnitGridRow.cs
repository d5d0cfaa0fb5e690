/*
 * Holds one item measure unit as a bindable row: its ids, quantity, unit name, three prices and a
 * barcode count. Each setter stores the value and raises a change notification through the base
 * class on every assignment, even when the value is unchanged. Both view models in this document
 * build these rows from service results with object initializers.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

/// <summary>
/// View model untuk menampilkan data satuan item dalam DataGrid.
/// </summary>
public class ItemMeasureUnitGridRow(
) : NotifyPropertyChanged
{

    /// <summary>
    /// The item measure unit's own id, which ItemMeasureUnitsViewModel passes to the barcodes
    /// dialog.
    /// </summary>
    private Guid _id;
    public Guid Id
    {
        get => _id;
        set
        {
            _id = value;
            OnPropertyChange(this, nameof(Id));
        }
    }

    private Guid _measureUnitId;
    public Guid MeasureUnitId
    {
        get => _measureUnitId;
        set
        {
            _measureUnitId = value;
            OnPropertyChange(this, nameof(MeasureUnitId));
        }
    }

    private int _quantity;
    public int Quantity
    {
        get => _quantity;
        set
        {
            _quantity = value;
            OnPropertyChange(this, nameof(Quantity));
        }
    }

    /// <summary>
    /// Nullable here. ItemMeasureUnitBarcodesViewModel substitutes an empty string when the unit
    /// has no MeasureUnit.
    /// </summary>
    private string? _measureUnitName;
    public string? MeasureUnitName
    {
        get => _measureUnitName;
        set
        {
            _measureUnitName = value;
            OnPropertyChange(this, nameof(MeasureUnitName));
        }
    }

    private decimal _price;
    public decimal Price
    {
        get => _price;
        set
        {
            _price = value;
            OnPropertyChange(this, nameof(Price));
        }
    }

    private decimal _secondPrice;
    public decimal SecondPrice
    {
        get => _secondPrice;
        set
        {
            _secondPrice = value;
            OnPropertyChange(this, nameof(SecondPrice));
        }
    }

    private decimal _thirdPrice;
    public decimal ThirdPrice
    {
        get => _thirdPrice;
        set
        {
            _thirdPrice = value;
            OnPropertyChange(this, nameof(ThirdPrice));
        }
    }

    /// <summary>
    /// A count of BarcodesV2 taken at load time. Neither view model changes it when barcodes are
    /// added or removed in the editor.
    /// </summary>
    private int _barcodesCount;
    public int BarcodesCount
    {
        get => _barcodesCount;
        set
        {
            _barcodesCount = value;
            OnPropertyChange(this, nameof(BarcodesCount));
        }
    }
}
