using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Departments;

/// <summary>
/// Represents a row in a grid/list for departments (Key=Id, Value=Name).
/// </summary>
public class DepartmentGridRow : NotifyPropertyChanged
{
    /// <summary>
    /// Key and Value hold the department Id and name, as in a key/value pair.
    /// </summary>
    private Guid _key;
    private string _value;

    /// <summary>Department unique identifier.</summary>
    public Guid Key
    {
        get => _key;
        set { _key = value; OnPropertyChange(); }
    }

    /// <summary>Department display name.</summary>
    public string Value
    {
        get => _value;
        set { _value = value; OnPropertyChange(); }
    }
}
