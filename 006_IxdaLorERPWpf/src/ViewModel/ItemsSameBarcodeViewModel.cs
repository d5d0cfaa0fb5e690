/*
 * Bindable view model holding a list of KeyValuePair entries (the type from
 * IxdaLor.ERP.Core.Shared) and one selected entry. Both setters raise change notifications through
 * the NotifyPropertyChanged base class.
 */
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Wpf.ViewModel;

public class ItemsSameBarcodeViewModel : NotifyPropertyChanged
{
    #region data Member
    private KeyValuePair _selectedItem;
    private ObservableCollection<KeyValuePair> _items = new();
    #endregion

    #region //Constructor Is not Private 
    public ItemsSameBarcodeViewModel()
    {
    }
    #endregion

    #region //Properties
    public ObservableCollection<KeyValuePair> Items
    {
        get
        {
            return _items;
        }
        set
        {
            // Replacing the collection raises "Items". Adding or removing entries inside it is
            // reported by the ObservableCollection itself.
            _items = value; OnPropertyChange(this, "Items");
        }
    }

    public KeyValuePair SelectedItem
    {
        get
        {
            return _selectedItem;
        }
        set
        {
            // Raised with the explicit name "SelectedItem", which must match the property name for
            // bindings to refresh.
            _selectedItem = value; OnPropertyChange(this, "SelectedItem");
        }
    }
    #endregion
}
