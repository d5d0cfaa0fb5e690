/*
 * Holds one bindable row in the user grid. Its five display values raise change notifications, so
 * FormViewModel.EditAsync can update a selected row in place and the grid shows the change. The
 * three Guid ids are plain auto-properties without notification. FormViewModel reads them to match
 * groups and departments and to send reset calls.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.User;

public class UserGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
    private string _groupName;
    private string _departmentName;
    private string _email;
    private string _userName;
    private int _number;

    public System.Guid UserId { get; set; }

    public System.Guid GroupId { get; set; }

    public System.Guid DepartmentId { get; set; }

    public string GroupName
    {
        get => _groupName;
        set
        {
            _groupName = value;
            OnPropertyChange(this, "GroupName");
        }
    }

    public string DepartmentName
    {
        get => _departmentName;
        set
        {
            _departmentName = value;
            OnPropertyChange(this, "DepartmentName");
        }
    }

    public string Email
    {
        get => _email;
        set
        {
            _email = value;
            OnPropertyChange(this, "Email");
        }
    }

    public string UserName
    {
        get => _userName;
        set
        {
            _userName = value;
            OnPropertyChange(this, "UserName");
        }
    }

    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange(this, "Number");
        }
    }
}
