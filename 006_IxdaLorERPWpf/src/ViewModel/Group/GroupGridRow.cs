/*
 * A bindable grid row that pairs a Guid key with a string value; setting either property raises a
 * change notification so bound views refresh.
 */
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Group;

public class GroupGridRow : NotifyPropertyChanged
{
    private Guid _key;
    private string _value;

    public Guid Key
    {
        get => _key;
        set { _key = value; OnPropertyChange(); }
    }

    public string Value
    {
        get => _value;
        set { _value = value; OnPropertyChange(); }
    }

    public GroupGridRow()
    {
    }
}
