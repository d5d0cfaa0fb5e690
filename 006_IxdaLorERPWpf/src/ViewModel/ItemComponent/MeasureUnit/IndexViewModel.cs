/*
 * Drives a measure-unit maintenance screen: LoadAsync fills a grid of key/value rows, and
 * selecting a row fetches that unit and copies its Id and Name into the form. Create, edit and
 * delete send the form to the MeasureUnit service, show the returned message, update the grid rows
 * locally on success and then clear the form. Id serves as the form's mode: a non-default Id means
 * an existing unit is loaded, and Create refuses to run until New clears it. Each command except
 * New is enabled by a permission of the shared current user.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.MeasureUnit;

public class IndexViewModel : NotifyPropertyChanged
{
    public IndexViewModel(IWindow window)
    {
        _services = new(window);

        // New is always enabled. Create runs through SafeExcuteAsync, while Edit and Delete call
        // their methods directly.
        NewCommand = new RelayCommand(ClearAsync ,() => true);
        CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        EditCommand = new RelayCommand(EditAsync, CanEdit);
        DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
    }
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    #region fields

    private ERPServices _services;
    private ObservableCollection<KeyValuePair> _gridRows = [];
    private string _name;
    private KeyValuePair _selectedRow;

    #endregion

    #region Properties

    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }

    public Guid Id { get; private set; }

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChange();
        }
    }

    public ObservableCollection<KeyValuePair> GridRows
    {
        get => _gridRows;
        set
        {
            _gridRows = value;
            OnPropertyChange();
        }
    }
    public KeyValuePair SelectedRow
    {
        get => _selectedRow;
        set
        {
            _selectedRow = value;
            OnPropertyChange();

            // A non-null selection starts OnRowChange without awaiting it. ClearAsync sets the
            // selection to null, which is skipped here, so clearing never triggers a fetch.
            if(SelectedRow != null)
                OnRowChange();
        }
    }
    #endregion

    #region Methodes
    public async Task LoadAsync()
    {
        // Initialized before the try so the catch block can log it even when InitializeAsync
        // throws; in that case null is logged.
        Response<List<KeyValuePair>> response = default!;
        try
        {
            using ERPApp app = await _services.InitializeAsync();

            response = await app.MeasureUnit.IndexAsync();

            // On failure the service message is shown and the form is cleared, but the grid keeps
            // its previous rows.
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                await ClearAsync();
                return;
            }

            GridRows.Replace(response.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("MeasureUnit / LoadAsync ", response, ex);
        }
    }

    private async Task SafeCreateAsync()
    {
        await _services.SafeExcuteAsync(CreateAsync);
    }
    private async Task CreateAsync()
    {
        // Id is set only by OnRowChange and reset by ClearAsync. For example, after a row is
        // selected Id holds that unit's Guid, so Create shows the ClearForm message instead of
        // creating a duplicate.
        if (Id != default!)
        {
            _services.DisplayMessage(Messages.ClearForm);
            return;
        }

        InputModel model = new() { Name = Name };

        try
        {
            using ERPApp app = await _services.InitializeAsync();

            Response<OutputModel> response = await app.MeasureUnit.CreateAsync(model);

            // The response message is shown whether the call succeeded or not.
            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The new unit is appended locally from the returned model instead of reloading the
            // whole grid.
            GridRows.Add(response.Model.KeyValuePair());
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("MeasureUnit / CreatAsync ", model, ex);
        }
    }
    private async Task EditAsync()
    {
        if (SelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectMeasurUnit);
            return;
        }
        InputModel model = new() { Name = Name };

        try
        {
            using ERPApp app = await _services.InitializeAsync();

            // The service is addressed by the selected row's key, not by Id, so an edit needs a
            // live selection.
            Response<KeyValuePair> response = await app.MeasureUnit.EditAsync(SelectedRow.Key, model);

            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The existing row object is updated in place, so it keeps its position in the grid.
            SelectedRow.Value = response.Model.Value;
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("MeasureUnit / EditAsync ", model, ex);
        }
    }
    private async Task DeleteAsync()
    {
        try
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectMeasurUnit);
                return;
            }

            // The user must confirm before any session is opened or any service call is made.
            if (!_services.Confirm(Messages.ConfirmDelete))
                return;

            using ERPApp app = await _services.InitializeAsync();

            Response response = await app.MeasureUnit.DeleteAsync(SelectedRow.Key);

            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The row must be removed before ClearAsync, because ClearAsync sets SelectedRow to
            // null.
            GridRows.Remove(SelectedRow);

            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("MeasureUnit / DeleteAsync ", SelectedRow, ex);
        }
    }
    /// <summary>
    /// Declared async void because the SelectedRow setter calls it. It catches its own exceptions,
    /// since the caller cannot observe them. The session is disposed before the response is
    /// inspected.
    /// </summary>
    private async void OnRowChange()
    {
        try
        {
            Response<OutputModel> response;
            using (ERPApp app = await _services.InitializeAsync())
            {
                response = await app.MeasureUnit.FindAsync(SelectedRow.Key);
            }
            if (!response.IsValid)
            {
                // A fixed not-found message is shown instead of the service's message, and the
                // form is reset.
                _services.DisplayMessage(Messages.Measureunitnotfound);
                await ClearAsync();
                return;
            }

            Id = response.Model.Id;
            Name = response.Model.Name;
        }
        catch (Exception ex)
        {
            _services.LogError("MeasureUnit / OnRowChange ", SelectedRow, ex);
        }
    }
    /// <summary>
    /// Resets the form to create mode and clears any errors shown by the services. Nulling
    /// SelectedRow notifies the view without starting a fetch.
    /// </summary>
    private async Task ClearAsync()
    {
        Id = default!;
        Name = string.Empty;
        SelectedRow = null!;

        _services.ClearErrors();

        await Task.CompletedTask;
    }


    /// <summary>
    /// Each permission check runs whenever the command system asks whether the command can execute.
    /// </summary>
    private bool CanCreate()
        => _currentUser.HasPermission(EnumPermission.MeasureUnitAdd);
    private bool CanEdit()
        => _currentUser.HasPermission(EnumPermission.MeasureUnitEdit);
    private bool CanDelete()
        => _currentUser.HasPermission(EnumPermission.MeasureUnitDelete);
    private bool CanView()
        => _currentUser.HasPermission(EnumPermission.MeasureUnitGet);


    #endregion

}
