/*
 * Backs a user-maintenance form: a grid of users plus fields for name, number, password, email,
 * group and department. LoadAsync fills the group, department and user lists and a starting
 * number. Selecting a grid row copies its values into the fields through OnGridRowChange, and the
 * create, edit, delete and reset-password commands then act on those fields or on the selected
 * row. Each server call opens a new ERPApp from _services inside a using block, reports an invalid
 * Response through DisplayMessage, and logs exceptions through LogError. After a successful
 * create, edit or delete, ClearAsync empties the form and drops the selection.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.User;

public class FormViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
    private string _name;
    private string _passWord;
    private IxdaLor.ERP.Core.Shared.KeyValuePair _selectedGroup;
    private UserGridRow _selectedUser;
    private IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;
    private int _number;
    private IxdaLor.ERP.Core.Shared.KeyValuePair _selectedDepartment;
    private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _groupRows = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
    private System.Collections.ObjectModel.ObservableCollection<UserGridRow> _userGridRows = new System.Collections.ObjectModel.ObservableCollection<UserGridRow>();
    /// <summary>
    /// Source of the permission checks in CanCreate, CanEdit and CanDelete, which decide whether
    /// the matching commands can run.
    /// </summary>
    private readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = IxdaLor.ERP.Wpf.Service.WpfCurrentUser.Shared;
    private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _departmentRows = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();

    private string _email = string.Empty;

    public FormViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
    {
        // The window is handed to ERPServices, which this class then uses for every message,
        // confirmation, error log and ERPApp instance.
        _services = new IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices(window);
        NewCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(ClearAsync), new System.Func<bool>(() => true));
        // Create goes through SafeCreateAsync, which wraps the work in SafeExcuteAsync; edit and
        // delete call their methods directly.
        CreateCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(SafeCreateAsync), new System.Func<bool>(CanCreate));
        EditCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(EditAsync), new System.Func<bool>(CanEdit));
        DeleteCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(DeleteAsync), new System.Func<bool>(CanDelete));
        // Reset password uses the same CanEdit check as editing, so any user with EditUser
        // permission can also reset passwords.
        ResetPasswordCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(ResetPasswordAsync), new System.Func<bool>(CanEdit));
    }

    public TalroNex.MVVM.ViewModel.RelayCommand NewCommand { get; }

    public TalroNex.MVVM.ViewModel.RelayCommand CreateCommand { get; }

    public TalroNex.MVVM.ViewModel.RelayCommand EditCommand { get; }

    public TalroNex.MVVM.ViewModel.RelayCommand DeleteCommand { get; }

    public TalroNex.MVVM.ViewModel.RelayCommand ResetPasswordCommand { get; }

    /// <summary>
    /// Set from the selected row in OnGridRowChange and reset to Guid.Empty by ClearAsync;
    /// EditAsync and DeleteAsync send this value, not SelectedUser.UserId.
    /// </summary>
    public System.Guid UserId { get; private set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this, "Name");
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

    public string PassWord
    {
        get => _passWord;
        set
        {
            _passWord = value;
            OnPropertyChange(this, "PassWord");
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

    public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> GroupRows
    {
        get => _groupRows;
        set
        {
            _groupRows = value;
            OnPropertyChange(this, "GroupRows");
        }
    }

    public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedGroup
    {
        get => _selectedGroup;
        set
        {
            _selectedGroup = value;
            OnPropertyChange(this, "SelectedGroup");
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> DepartmentRows
    {
        get => _departmentRows;
        set
        {
            _departmentRows = value;
            OnPropertyChange(this, "DepartmentRows");
        }
    }

    public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            _selectedDepartment = value;
            OnPropertyChange(this, "SelectedDepartment");
        }
    }

    public UserGridRow SelectedUser
    {
        get => _selectedUser;
        set
        {
            _selectedUser = value;
            OnPropertyChange(this, "SelectedUser");
            // Only a non-null selection fills the fields; setting null, as ClearAsync does, leaves
            // the fields untouched and skips OnGridRowChange.
            if (SelectedUser != null)
            {
                OnGridRowChange();
            }
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<UserGridRow> UserGridRows
    {
        get => _userGridRows;
        set
        {
            _userGridRows = value;
            OnPropertyChange(this, "UserGridRows");
        }
    }

    /// <summary>
    /// One IndexAsync call returns groups, departments, users and MaxNumber together. The existing
    /// bound collections are passed to Replace instead of being reassigned, so the property setters
    /// and their change notifications are not used here.
    /// </summary>
    public async System.Threading.Tasks.Task LoadAsync()
    {
        try
        {
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.User.PreloadModel> response = await app.Users.IndexAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions.Replace(GroupRows, response.Model.Groups);
                IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions.Replace(DepartmentRows, response.Model.Departments);
                IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions.Replace(UserGridRows, IxdaLor.ERP.Wpf.Extentions.User.UserExtentions.ToGridRows(response.Model.Users));
                Number = response.Model.MaxNumber;
            }
        }
        catch (System.Exception exception)
        {
            // Failures here are only logged, with no extra context object, and the lists keep
            // whatever they held before.
            _services.LogError("User / LoadAsync ", null, exception);
        }
    }

    public async System.Threading.Tasks.Task GetMaxNumberAsync()
    {
        try
        {
            IxdaLor.ERP.Core.Shared.Response<int> response;
            // The response is kept past the using block, so the ERPApp is disposed before Number
            // is updated.
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                response = await app.Users.GetMaxNumberAsync();
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            Number = response.Model;
        }
        catch (System.Exception exception)
        {
            _services.LogError("User / GetMaxNumberAsync ", null, exception);
        }
    }

    private async System.Threading.Tasks.Task SafeCreateAsync()
    {
        await _services.SafeExcuteAsync(new System.Func<System.Threading.Tasks.Task>(CreateAsync));
    }

    private async System.Threading.Tasks.Task CreateAsync()
    {
        // A selected row means the fields hold an existing user, so create is refused until the
        // form is cleared, for example through NewCommand.
        if (SelectedUser != null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.ClearForm);
            return;
        }

        if (SelectedGroup == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectGroup);
            return;
        }

        if (SelectedDepartment == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SelectBranchBeforeContinuing"]);
            return;
        }

        // The model is built before the try so the catch can log its fields; the logged object
        // leaves out Password.
        IxdaLor.ERP.Core.Models.User.InputModel model = new IxdaLor.ERP.Core.Models.User.InputModel
        {
            Name = Name,
            Number = Number,
            Password = PassWord,
            Email = Email,
            GroupId = SelectedGroup.Key,
            DepartmentId = SelectedDepartment.Key
        };

        try
        {
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.User.OutputModel> response = await app.Users.CreateAsync(model);
                // The message is shown for both success and failure, unlike LoadAsync, which shows
                // it only on failure.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }

                // The new row is built from the server's returned model and appended at the end of
                // the grid, then the form is reset.
                UserGridRows.Add(IxdaLor.ERP.Wpf.Extentions.User.UserExtentions.ToGridRow(response.Model));
                await ClearAsync();
            }
        }
        catch (System.Exception exception)
        {
            _services.LogError("user / CreatAsync ", new { model.Name, model.Number, model.Email, model.GroupId, model.DepartmentId }, exception);
        }
    }

    private async System.Threading.Tasks.Task EditAsync()
    {
        if (SelectedUser == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectUser);
            return;
        }

        if (SelectedGroup == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectGroup);
            return;
        }

        if (SelectedDepartment == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SelectBranchBeforeContinuing"]);
            return;
        }

        IxdaLor.ERP.Core.Models.User.InputModel model = new IxdaLor.ERP.Core.Models.User.InputModel
        {
            Name = Name,
            Number = Number,
            Password = PassWord,
            Email = Email,
            GroupId = SelectedGroup.Key,
            DepartmentId = SelectedDepartment.Key
        };

        try
        {
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                // Sends the whole model, including PassWord, which OnGridRowChange blanks whenever
                // a row is selected.
                IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.User.OutputModel> response = await app.Users.EditAsync(UserId, model);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }

                IxdaLor.ERP.Core.Models.User.OutputModel user = response.Model;
                // The selected row is updated in place so the grid refreshes through change
                // notification.
                SelectedUser.UserName = user.Name;
                SelectedUser.Email = user.Email;
                SelectedUser.DepartmentId = user.DepartmentId;
                SelectedUser.Number = user.Number;
                SelectedUser.GroupName = user.GroupName;
                SelectedUser.GroupId = user.GroupId;
                SelectedUser.DepartmentName = user.DepartmentName;
                // The row is updated before ClearAsync, because ClearAsync sets SelectedUser to
                // null.
                await ClearAsync();
            }
        }
        catch (System.Exception exception)
        {
            _services.LogError("user / EditAsync ", new { model.Name, model.Number, model.Email, model.GroupId, model.DepartmentId }, exception);
        }
    }

    private async System.Threading.Tasks.Task DeleteAsync()
    {
        if (SelectedUser == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectUser);
            return;
        }

        // If the user declines the confirmation, nothing is sent and the selection stays.
        if (!_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ConfirmDelete))
        {
            return;
        }

        try
        {
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.User.OutputModel> response = (IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.User.OutputModel>)await app.Users.DeleteAsync(UserId);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }

                // The row is removed while SelectedUser still points to it; the ClearAsync that
                // follows nulls the selection.
                UserGridRows.Remove(SelectedUser);
                await ClearAsync();
            }
        }
        catch (System.Exception exception)
        {
            // The whole selected row is logged as context.
            _services.LogError("user / DeleteAsync ", SelectedUser, exception);
        }
    }

    /// <summary>
    /// After a Yes/No prompt naming the user, resolves IPasswordResetService from a new DI scope
    /// instead of going through ERPApp, and calls AdminResetAsync with the row's UserId and no
    /// cancellation token. On success, Model holds the temporary password, which is copied to the
    /// clipboard and shown with a note saying whether the copy worked. The form is not cleared
    /// afterwards, so the selection stays.
    /// </summary>
    private async System.Threading.Tasks.Task ResetPasswordAsync()
    {
        if (SelectedUser == null)
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectUser);
            return;
        }

        IxdaLor.ERP.Wpf.Localization.TranslationSource translations = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance;
        System.Windows.MessageBoxResult confirmation = System.Windows.MessageBox.Show(
            string.Format(translations["PasswordResetConfirmPrompt"], SelectedUser.UserName),
            translations["PasswordResetTitle"],
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Question);
        if (confirmation != System.Windows.MessageBoxResult.Yes)
        {
            return;
        }

        try
        {
            // The scope is disposed at the end of the block, along with any scoped services
            // resolved from it.
            using (Microsoft.Extensions.DependencyInjection.IServiceScope scope = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.CreateScope(IxdaLor.ERP.Wpf.Helpers.ServiceProviderHelper.ServiceProvider))
            {
                IxdaLor.ERP.Application.Contracts.Services.IPasswordResetService passwordResetService = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<IxdaLor.ERP.Application.Contracts.Services.IPasswordResetService>(scope.ServiceProvider);
                IxdaLor.ERP.Core.Shared.Response<string> response = await passwordResetService.AdminResetAsync(SelectedUser.UserId, default);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                string clipboardNote = TryCopyToClipboard(response.Model)
                    ? translations["PasswordCopiedToClipboard"]
                    : translations["PasswordClipboardCopyFailed"];
                System.Windows.MessageBox.Show(
                    string.Format(translations["TemporaryPasswordMessage"], SelectedUser.UserName, response.Model, clipboardNote),
                    translations["TemporaryPasswordTitle"],
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
            }
        }
        catch (System.Exception exception)
        {
            _services.LogError("user / ResetPasswordAsync ", SelectedUser, exception);
        }
    }

    /// <summary>
    /// Returns false at once for null or empty text, without touching the clipboard. Otherwise it
    /// tries SetDataObject at most two times, because clipboard access can throw while another
    /// process holds it. It sleeps 120 ms after each failure, including the last, so a double
    /// failure blocks the calling thread for about 240 ms. Passing true keeps the text on the
    /// clipboard after the application exits.
    /// </summary>
    private static bool TryCopyToClipboard(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        for (int attempt = 0; attempt < 2; attempt++)
        {
            try
            {
                System.Windows.Clipboard.SetDataObject(text, true);
                return true;
            }
            catch (System.Exception)
            {
                System.Threading.Thread.Sleep(120);
            }
        }

        return false;
    }

    private void OnGridRowChange()
    {
        try
        {
            // Keeps the row's Guid apart from the visible fields, because edit and delete send
            // UserId.
            UserId = SelectedUser.UserId;
            Name = SelectedUser.UserName;
            Number = SelectedUser.Number;
            // Yields null when the row's GroupId is not among the loaded groups, and CreateAsync
            // and EditAsync then ask for a group. The department is matched the same way.
            SelectedGroup = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(GroupRows, group => group.Key == SelectedUser.GroupId));
            SelectedDepartment = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(DepartmentRows, department => department.Key == SelectedUser.DepartmentId));
            // The password is never taken from the row; selecting a user always leaves this field
            // blank.
            PassWord = string.Empty;
            // A null email on the row becomes an empty string in the form.
            Email = SelectedUser.Email ?? string.Empty;
        }
        catch (System.Exception exception)
        {
            // The catch logs SelectedGroup, not the row, as context.
            _services.LogError("User / OnGridRowChange ", SelectedGroup, exception);
        }
    }

    /// <summary>
    /// Fields are reset first, then GetMaxNumberAsync is awaited to refill Number, and only then is
    /// the selection dropped. SelectedDepartment is not reset, so it keeps the last selected
    /// department. Because SelectedUser is set to null, OnGridRowChange does not run again.
    /// </summary>
    public async System.Threading.Tasks.Task ClearAsync()
    {
        UserId = default;
        Name = string.Empty;
        PassWord = string.Empty;
        Email = string.Empty;
        await GetMaxNumberAsync();
        SelectedUser = null;
        SelectedGroup = null;
        _services.ClearErrors();
    }

    /// <summary>
    /// Each Can method maps a command to one permission: CreateUser, EditUser or DeleteUser.
    /// </summary>
    private bool CanCreate()
    {
        return _currentUser.HasPermission(IxdaLor.ERP.Core.EnumPermission.CreateUser);
    }

    private bool CanEdit()
    {
        return _currentUser.HasPermission(IxdaLor.ERP.Core.EnumPermission.EditUser);
    }

    private bool CanDelete()
    {
        return _currentUser.HasPermission(IxdaLor.ERP.Core.EnumPermission.DeleteUser);
    }
}
