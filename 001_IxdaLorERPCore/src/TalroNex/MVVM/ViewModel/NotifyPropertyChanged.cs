using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalroNex.MVVM.ViewModel;

/// <summary>
/// Base for view models; subclasses raise change notifications through OnPropertyChange.
/// </summary>
public class NotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    
    #region Public Methods
    
    /// <summary>
    /// Raises the change for this object; with no name given, the calling member's name is used.
    /// </summary>
    public void OnPropertyChange([CallerMemberName] string propertyName = null)
        => OnPropertyChange(this, propertyName);

    public void OnPropertyChange(object sender, [CallerMemberName] string propertyName = null)
    {
        // The sender is passed through as given, so callers decide which object the event reports.
        PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
