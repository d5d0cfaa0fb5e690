using System.ComponentModel;

namespace TalroNex.MVVM.ViewModel;

/// <summary>
/// Base for view models; subclasses raise change notifications through OnPropertyChange.
/// </summary>
public class NotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    
    #region Public Methods
    
    public void OnPropertyChange(object sender, string propertyName)
    {
        // The sender is passed through as given, so callers decide which object the event reports.
        PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
