/*
 * Grid row holding an id and a name; each setter stores the value and then raises a change
 * notification for that property so bound views refresh.
 */
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.FastMenus;

public class FastMenuGridRow : NotifyPropertyChanged
{
    private Guid _id;
    private string _name = null!;

    public Guid Id
    {
        get => _id;
        set
        {
            _id = value;
            OnPropertyChange(this, nameof(Id));
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this, nameof(Name));
        }
    }
}
