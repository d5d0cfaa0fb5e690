/*
 * Bindable detail line of an inventory movement, holding the item, its measure units and its
 * quantities in pieces and in boxes.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;

public class InventoryMovementDetailGridRow : NotifyPropertyChanged
{
    public Guid Id { get; set; }
    public Guid InventoryDetailId { get; set; }
    public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    public KeyValuePair Item { get; set; }

    private decimal _sizingPiece;

    public decimal SizingPiece
    {
        // Returns the stored value passed through TrimDecimal; the field itself keeps the value
        // exactly as it was set.
        get => _sizingPiece.TrimDecimal();
        set
        {
            _sizingPiece = value;
            OnPropertyChange();
        }
    }

    private int _sizingBox;

    public int SizingBox
    {
        get => _sizingBox;
        set
        {
            _sizingBox = value;
            OnPropertyChange();
        }
    }
}
