/*
 * Holds one barcode row for a grid: its own id, the id of the item measure unit it belongs to, the
 * barcode text and whether it is the default barcode.
 */
using IxdaLor.ERP.Core;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

public class BarcodeGridRow : NotifyPropertyChanged
{
    private Guid _id;
    private string _value;
    private bool _isDefault;
    private Guid _itemMeasureUnitId;

    public Guid Id
    {
        get { return _id; }
        set
        {
            // Each setter assigns and raises a change notification every time, even when the new
            // value equals the old one, so a bound grid cell always refreshes.
            _id = value;
            OnPropertyChange();
        }
    }
    public Guid ItemMeasureUnitId
    {
        get { return _itemMeasureUnitId; }
        set
        {
            _itemMeasureUnitId = value;
            OnPropertyChange();
        }
    }
    public string Value
    {
        get { return _value; }
        set
        {
            _value = value;
            OnPropertyChange();
        }

    }
    public bool IsDefault
    {
        get { return _isDefault; }
        set
        {
            _isDefault = value;
            OnPropertyChange();
        }

    }
}
