/*
 * Runs a form and grid for maintaining lockers, with commands to clear, create, edit and delete.
 * The form's state is the Id and Name of the locker being edited, together with SelectedRow in
 * GridRows. Choosing a row starts OnRowChange, which fetches the locker and fills Id and Name.
 * Create refuses while an Id is loaded, so the user must press New (ClearAsync) first. Every
 * server call opens a short-lived app through ERPServices, shows the response's messages and then
 * updates GridRows locally instead of reloading it. Whether each command can run depends only on
 * the current user's permissions.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Wpf.Extentions.Lockers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using IxdaLor.ERP.Core.Shared;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Wpf.ViewModel.Lockers;
public class IndexViewModel : NotifyPropertyChanged
{
    private ERPServices _services;
    /// <summary>
    /// The shared current user is read here to check locker permissions for the command can-execute
    /// predicates.
    /// </summary>
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }
    
    /// <summary>
    /// A non-default Id means an existing locker is loaded into the form, which blocks CreateAsync.
    /// </summary>
    public Guid Id { get; private set; }

    private string _name = null!;
    public string Name
    {
        get => _name; 
        set
        {
            _name = value; OnPropertyChange();
        }
    }

    private ObservableCollection<KeyValuePair> _gridRows = new();
    public ObservableCollection<KeyValuePair> GridRows
    {
        get => _gridRows;
        set
        {
            _gridRows = value; OnPropertyChange();
        }
    }

    private KeyValuePair? _selectedRow;
    public KeyValuePair? SelectedRow
    {
        get => _selectedRow;
        set
        {
            _selectedRow = value; 
            OnPropertyChange();
            // A null assignment, such as the one made by ClearAsync, skips the fetch, so clearing
            // the form does not trigger a lookup.
            if(SelectedRow != null)
            {
                OnRowChange();
            }
        }
    }

    public IndexViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        // New can always run, while the other commands are gated by permissions and not by whether
        // a row is selected.
        NewCommand = new(ClearAsync, () => true);
        CreateCommand = new(SafeCreateAsync, CanCreate);
        EditCommand = new(EditAsync, CanEdit);
        DeleteCommand = new(DeleteAsync, CanDelete);
    }   
 
    public async Task LoadAsync()
    {
        // The response is declared outside the try so the catch block can log whatever came back
        // before the failure.
        Response<List<KeyValuePair>> response = default;
        try
        {
            using var app = await _services.InitializeAsync();

            response = await app.Locker.IndexAsync();
            if (!response.IsValid)
            {
               _services.DisplayMessage(response);

                // After an invalid load the form is cleared, but GridRows keeps its previous rows.
                await ClearAsync();
                return;
            }
            GridRows.Replace(response.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("Locker / LoadAsync ", response, ex);
        }
    }   
    private async Task SafeCreateAsync()
    {
        // Create goes through SafeExcuteAsync, while Edit and Delete call their handlers directly.
        await _services.SafeExcuteAsync(CreateAsync);
      
    }
    private async Task CreateAsync()
    {
        // For example, after selecting a row, Id holds that locker's id, and pressing Create shows
        // ClearForm instead of creating a duplicate.
        if(Id != default)
        {
            _services.DisplayMessage(ClearForm);
            return;
        }
        var model = new InputModel()
        {
            Name = Name
        };
      
        try
        {
            using var app = await _services.InitializeAsync();
            var result = await app.Locker.CreateAsync(model);
            _services.DisplayMessage(result);
            if (!result.IsValid)
            {
                return;
            }
            
            // Only the newly created locker is appended to GridRows, and the rows already there
            // are not refetched.
            GridRows.Add(result.Model.KeyValuePair());
            await ClearAsync();

        }
        catch (Exception ex)
        {
            _services.LogError("Locker / CreatAsync ", model, ex);
        }

    }

    private async Task EditAsync()
    { 
        if(SelectedRow == null)
        {
            _services.DisplayMessage(SelectMeasurUnit);
            return;
        }
        var model = new InputModel()
        {
            Name = Name
        };
       
        try
        {
            using var app = await _services.InitializeAsync();
            // The edit is keyed by the selected row's Key, not by the Id field filled by
            // OnRowChange.
            var result = await app.Locker.EditAsync(SelectedRow.Key, model);
            _services.DisplayMessage(result);
            if (!result.IsValid)
            {
                return;
            }

            // The returned name is written onto the selected row object, so the entry already in
            // GridRows changes without being replaced.
            SelectedRow!.Value = result.Model.Value;

            await ClearAsync();

        }
        catch (Exception ex)
        {
            _services.LogError("Locker / EditAsync ", model, ex);
        }
    }

    private async Task DeleteAsync()
    {
        try
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(SelectMeasurUnit);
                return;
            }
            var confirm = _services.Confirm(ConfirmDelete);
            if (!confirm)
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            var result = await app.Locker.DeleteAsync(SelectedRow.Key);
            _services.DisplayMessage(result);
            if (!result.IsValid)
            {
                return;
            }
       
            // The row must be removed before ClearAsync runs, because ClearAsync sets SelectedRow
            // to null.
            GridRows.Remove(SelectedRow);
            await ClearAsync();

        }
        catch (Exception ex)
        {
            _services.LogError("Locker / DeleteAsync ", SelectedRow, ex);
        }
    }
    /// <summary>
    /// This method is async void because it is started from the SelectedRow setter. The setter
    /// returns before Id and Name are filled, and exceptions must be caught here because no caller
    /// can observe them.
    /// </summary>
    private async void OnRowChange()
    {
        try
        {
            Response<OutputModel> result;
            // The app is disposed as soon as the lookup returns, before the result is handled.
            using (var app = await _services.InitializeAsync())
            {
                result = await app.Locker.FindAsync(SelectedRow!.Key);
            }
            if (!result.IsValid)
            {

                // A fixed not-found message is shown here instead of the response's own messages,
                // and the form is then reset.
                _services.DisplayMessage(Lockernotfound);
                await ClearAsync();
                return;
            }
            Id = result.Model.Id;
            Name = result.Model.Name;
        }
        catch (Exception ex)
        {
            _services.LogError("Locker / OnRowChange ", SelectedRow, ex);
        }
    }
    private async Task ClearAsync()
    {
        Id = default;
        Name = string.Empty;
        // Setting SelectedRow to null goes through the property setter, which raises a change
        // notification but skips OnRowChange.
        SelectedRow = null!;
        _services.ClearErrors();
        await Task.CompletedTask;
    }
    private bool CanCreate()
    {
        return _currentUser.HasPermission(Core.EnumPermission.CreateLocker);

    }
    private bool CanEdit()
    {
        return _currentUser.HasPermission(Core.EnumPermission.UpdateLocker);
    }

    private bool CanDelete()
    {
        return _currentUser.HasPermission(Core.EnumPermission.DeleteLocker);
    }
    private bool CanView()
    {
        return _currentUser.HasPermission(Core.EnumPermission.ViewLocker);
    }
}
