/*
 * Bindable master row for one inventory movement, carrying the source and destination inventory
 * names, the number, the date, the user and a note.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;

public class InventoryMovementGridRow : NotifyPropertyChanged
{
    public Guid Id { get; set; }

    private string _fromInventoryName;

    public string FromInventoryName
    {
        get => _fromInventoryName;
        set
        {
            _fromInventoryName = value;
            OnPropertyChange();
        }
    }

    private int _number;

    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange();
        }
    }

    private string _toInventoryName;

    public string ToInventoryName
    {
        get => _toInventoryName;
        set
        {
            _toInventoryName = value;
            OnPropertyChange();
        }
    }

    private DateTime _date;

    public DateTime Date
    {
        get => _date;
        set
        {
            _date = value;
            // Raises the notification for StrDate, the display text derived from Date.
            OnPropertyChange(nameof(StrDate));
        }
    }

    private string _userName;

    public string UserName
    {
        get => _userName;
        set
        {
            _userName = value;
            OnPropertyChange(nameof(UserName));
        }
    }

    private string _note;

    public string Note
    {
        get => _note;
        set
        {
            _note = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Formats Date with ToShortDateString, so the displayed text follows the current culture's
    /// short date pattern.
    /// </summary>
    public string StrDate => Date.ToShortDateString();
}
