/*
 * Holds one row of the item index grid: item id, name, country, tariff, size level, category name
 * and item number. Each setter except ItemId's stores the value and raises a change notice under
 * the property's name, so bound grid cells refresh.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

public class IndexGridRow: NotifyPropertyChanged
{
    #region Properties

    #region Fields
    
    /// <summary>
    /// These fields are nullable, but the properties over them are declared as non-nullable string,
    /// so a getter can return null until its value is assigned.
    /// </summary>
    private string? _name;
    private string? _country;
    private string? _tariff;
    private SizeLevel _sizelevel;
    private string _categoryName;
    private int _itemNumber;

    #endregion
    /// <summary>
    /// This is a plain auto-property and raises no change notice when it is set.
    /// </summary>
    public Guid ItemId { get; set; }
    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this, "Name");
        }
    }
    public string Country
    {
        get => _country;
        set
        {
            _country = value;
            OnPropertyChange(this, "Country");
        }
    }
    public string Tariff
    {
        get => _tariff;
        set
        {
            _tariff = value;
            OnPropertyChange(this, "Tariff");
        }
    }
    public SizeLevel Sizelevel
    {
        get => _sizelevel;
        set
        {
            _sizelevel = value;
            OnPropertyChange(this, "Sizelevel");
        }
    }
    public string CategoryName { 
        get => _categoryName;
        set
        {
            _categoryName = value;
            OnPropertyChange(this, "CategoryName");
        }
    }
    public int ItemNumber
    {
        get => _itemNumber;
        set {
            _itemNumber = value;
            OnPropertyChange(this, "ItemNumber");
        }
    }
    
    /// <summary>
    /// This text is computed from Sizelevel's display name on every read. The Sizelevel setter
    /// raises a notice only under its own name.
    /// </summary>
    public string SizelevelToString => Sizelevel.DisplayName();
    #endregion
}
