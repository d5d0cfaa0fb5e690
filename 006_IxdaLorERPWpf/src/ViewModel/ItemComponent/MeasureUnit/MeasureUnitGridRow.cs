/*
 * Bindable key/value row for a measure-unit grid, holding a Guid key and a display string; each
 * setter raises a change notification on every assignment.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.MeasureUnit;

public class MeasureUnitGridRow : NotifyPropertyChanged
{
    private Guid _key;
    public Guid Key
    {
        get { return _key; }
        set
        {
            _key = value;
            OnPropertyChange();
        }
    }

    private string _value;
    public string Value
    {
        get { return _value; }
        set
        {
            _value = value;
            OnPropertyChange();
        }
    }
}
