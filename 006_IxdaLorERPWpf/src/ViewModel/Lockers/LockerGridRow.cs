/*
 * Bindable key/value row for the lockers grid, where each set of Key or Value raises a change
 * notification so bound cells update.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Lockers;

public class LockerGridRow : NotifyPropertyChanged
{
    private Guid _key;
    public Guid Key
    {
        get => _key;
        set
        {
            _key = value;
            OnPropertyChange();
        }
    }

    private string? _value;
    public string? Value
    {
        get => _value;
        set
        {
            _value = value;
            OnPropertyChange();
        }
    }
}
