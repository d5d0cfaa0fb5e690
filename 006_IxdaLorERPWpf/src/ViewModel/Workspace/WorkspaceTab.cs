/*
 * Holds one open workspace tab, with its title, lookup key, hosted view, selection flag, side-menu
 * flag and optional opener tab. RaiseClosed fires the Closed event. Only Title and IsSelected
 * raise PropertyChanged, so bindings see changes to those two properties but not to Key, Content,
 * HideSideMenu or Opener.
 */
using System;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.ViewModel.Workspace;
public class WorkspaceTab : INotifyPropertyChanged
{
    private string _title;

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }
    }
    public bool TitleFromKey { get; set; } = false;
    public string Key { get; set; }
    public UserControl Content { get; set; }
    public event EventHandler Closed;
    public bool HideSideMenu { get; set; }
    public WorkspaceTab Opener { get; set; } = null;
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }

    internal void RaiseClosed()
    {
        Closed?.Invoke(this, EventArgs.Empty);
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
