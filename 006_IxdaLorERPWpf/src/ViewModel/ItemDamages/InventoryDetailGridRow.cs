/*
 * A row of the stock grid on the damage form: one stock entry of an item in an inventory, with its
 * piece and box quantities, units and expiration date. FormViewModel filters these rows by item
 * name, barcode and expiration, copies them into damage rows, and uses their quantities as limits
 * when damage quantities are edited.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemDamages;

public class InventoryDetailGridRow : NotifyPropertyChanged
{
    decimal _sizingPiece;
    int _sizingBox;
    KeyValuePair _item;
    DateTime? _expirationDate;
    KeyValuePair _inventory;

    public Guid InventoryDetailId { get; set; }
    public KeyValuePair Inventory
    {
        get
        {
            return _inventory;
        }
        set
        {

            _inventory = value;
            OnPropertyChange();
        }
    }
    public ICollection<Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel> MeasureUnits
    {
        get
        {
            return _measureUnits;
        }
        set
        {

            _measureUnits = value;
            OnPropertyChange();
        }
    }

    public KeyValuePair Item
    {
        get
        {
            return _item;
        }
        set
        {

            _item = value;
            OnPropertyChange();
        }
    }


    public decimal SizingPiece
    {
        get
        {
            // Reads pass through TrimDecimal, while the field keeps the assigned value.
            return _sizingPiece.TrimDecimal();
        }
        set
        {

            _sizingPiece = value;
            OnPropertyChange();
        }
    }

    public int SizingBox
    {
        get
        {
            return _sizingBox;
        }
        set
        {

            _sizingBox = value;
            OnPropertyChange();
        }
    }

    public DateTime? ExpirationDate
    {
        get
        {
            return _expirationDate;
        }
        set
        {

            _expirationDate = value;
            // Only StrExpirationDate is notified, so bindings to the formatted text refresh.
            OnPropertyChange(nameof(StrExpirationDate));
        }
    }
    private ICollection<Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel> _measureUnits = new List<Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel>();
    /// <summary>
    /// Green when ItemAdjustment is positive and white otherwise; it is computed on each read and
    /// raises no change notification.
    /// </summary>
    public string RowColor => ItemAdjustment > 0 ? "#9CD291" : "#FFFFFF";

    /// <summary>
    /// Short date in the current culture, or the translated NoneValueText when no date is set.
    /// </summary>
    public string StrExpirationDate
    {
        get
        {
            if (ExpirationDate.HasValue)
                return ExpirationDate.Value.ToShortDateString();
            else
                return TranslationSource.Instance["NoneValueText"];
        }
    }
    public int ItemAdjustment { get; internal set; }
}
