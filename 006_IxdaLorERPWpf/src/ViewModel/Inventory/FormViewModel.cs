/*
 * A WPF view model for inventory records. It holds the form fields bound to a view, a grid of
 * inventory rows and a list of departments, and sends its load, create, edit, delete, set-default,
 * find and search requests through an ERPApp opened from ERPServices for each call. Selecting a
 * grid row fetches that record and copies it into the form, including its Id. A non-default Id
 * blocks Create and tells Edit which record to change. After each successful change, ClearAsync
 * empties the form and the selection, and any edit to SearchName queries the list again.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Inventory;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory;
public class FormViewModel : NotifyPropertyChanged
{
    #region Commands

    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand SetAsDefaultCommand { get; }

    #endregion


    #region Fields..

    /// <summary>
    /// Starts as an empty collection so Add, Remove and Replace have an instance to work on before
    /// LoadAsync runs.
    /// </summary>
    private ObservableCollection<InventoryGridRow> _InventoryGrid = [];
    private string _name = null!;
    private string _plaseId = null!;
    private float _area;
    private decimal _rentValue;
    private DateTime _startDate = DateTime.Now;
    private string _searchName = null!;
    private readonly ERPServices _services;
    private InventoryGridRow _selectedInventory = null!;
    /// <summary>
    /// Taken from the shared WPF user once; the CanX permission checks query it each time a command
    /// asks whether it can execute.
    /// </summary>
    private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private ObservableCollection<KeyValuePair> _departmentRows = [];
    private KeyValuePair _selectedDepartment = null!;
    #endregion

    #region Constractor

    public FormViewModel(IWindow window)
    {
        _services = new(window);

        // New can always run. Create and SetAsDefault share CanCreate, so both need the
        // ManageInventories permission.
        NewCommand = new(ClearAsync, () => true);
        // Create goes through SafeCreateAsync and the services' SafeExcuteAsync wrapper, while
        // Edit, Delete and SetAsDefault are bound directly and rely on their own try/catch.
        CreateCommand = new(SafeCreateAsync, CanCreate);
        EditCommand = new(EditAsync, CanEdit);
        DeleteCommand = new(DeleteAsync, CanDelete);
        SetAsDefaultCommand = new(SetAsDefaultAsync, CanCreate);
    }

    #endregion

    #region Propertys

    /// <summary>
    /// The private setter is used only by OnSelectedChange, which sets it, and ClearAsync, which
    /// resets it to default; default means the form holds no existing record.
    /// </summary>
    public Guid Id { get; private set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this, nameof(Name));
        }
    }

    public string PlaseId
    {
        get => _plaseId;
        set
        {
            _plaseId = value;
            OnPropertyChange(this, nameof(PlaseId));
        }
    }

    public float Area
    {
        get => _area;
        set
        {
            _area = value;
            OnPropertyChange(this, nameof(Area));
        }
    }

    public decimal RentValue
    {
        get => _rentValue;
        set
        {
            _rentValue = value;
            OnPropertyChange(this, nameof(RentValue));
        }
    }

    public string SearchName
    {
        get => _searchName;
        set
        {
            _searchName = value;
            OnPropertyChange(this, nameof(SearchName));
            // Every change starts a new search that this setter does not wait for, because
            // OnSearchNameChange is async void.
            OnSearchNameChange();
        }
    }

    public DateTime StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            OnPropertyChange(this, nameof(StartDate));
        }
    }

    public InventoryGridRow SelectedInventory
    {
        get => _selectedInventory;
        set
        {
            _selectedInventory = value;
            OnPropertyChange(this, nameof(SelectedInventory));

            // ClearAsync assigns null here, so without this check each clear would start a lookup
            // for a null row.
            if (SelectedInventory is not null)
                OnSelectedChange();
        }
    }

    public ObservableCollection<InventoryGridRow> InventoryGrids
    {
        get => _InventoryGrid;
        set
        {
            _InventoryGrid = value;
            OnPropertyChange(this, nameof(InventoryGrids));
        }
    }

    public ObservableCollection<KeyValuePair> DepartmentRows
    {
        get => _departmentRows;
        set
        {
            _departmentRows = value;
            OnPropertyChange(this, nameof(DepartmentRows));
        }
    }

    public KeyValuePair SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            _selectedDepartment = value;
            OnPropertyChange(this, nameof(SelectedDepartment));
        }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Called by the view to fill the grid and the departments. An invalid response shows its
    /// message and leaves both lists unchanged, while an exception is only logged. DepartmentRows
    /// must be filled here before a selected row can resolve its department.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            using ERPApp app = await _services.InitializeAsync(updateToken: false);

            var ressult = await app.Inventory.LoadAsync();

            if (!ressult.IsValid)
            {
                _services.DisplayMessage(ressult);
                return;
            }

            // The existing collections are updated through Replace instead of assigning new ones
            // through the property setters.
            InventoryGrids.Replace(ressult.Model!.Inventory.ToGridRows());
            DepartmentRows.Replace(ressult.Model!.Departments);
            // Resets the form and selection after a load.
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / LoadAsync ", " LoadAsync ", ex);
        }
    }


    private async Task SafeCreateAsync()
    {
        await _services.SafeExcuteAsync(CreateAsync);
    }


    private async Task CreateAsync()
    {
        // A non-default Id means the form shows a selected record, so create is refused until New
        // or another ClearAsync resets Id.
        if (Id != default)
        {
            _services.DisplayMessage(Messages.ClearForm);
            return;
        }
        // A department is required because its Key becomes the new record's DepartmentId.
        if (SelectedDepartment is null)
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectBranchBeforeContinuingMessage"]);
            return;
        }

        InputModel model = new()
        {
            Name = Name,
            Area = Area,
            PlaseId = PlaseId,
            RentValue = RentValue,
            StartDate = StartDate,
            DepartmentId = SelectedDepartment.Key
        };
        try
        {
            using ERPApp app = await _services.InitializeAsync(updateToken: false);
            var response = await app.Inventory.CreateAsync(model);

            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The created record is appended from the response instead of reloading the whole
            // list, then the form is cleared for the next entry.
            InventoryGrids.Add(response.Model!.ToGridRow());
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / CreatAsync ", model, ex);
        }
    }


    /// <summary>
    /// The model is built before the try so the catch can log it. The department check runs before
    /// the selection check, so with neither set the user sees the department message first.
    /// </summary>
    public async Task EditAsync()
    {
        if (SelectedDepartment is null)
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectBranchBeforeContinuingMessage"]);
            return;
        }
        InputModel model = new()
        {
            Name = Name,
            PlaseId = PlaseId,
            Area = Area,
            RentValue = RentValue,
            StartDate = StartDate,
            DepartmentId = SelectedDepartment.Key
        };
        try
        {
            if (SelectedInventory is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            using ERPApp app = await _services.InitializeAsync(updateToken: false);
            // Id comes from the last OnSelectedChange, not from SelectedInventory.Id.
            var response = await app.Inventory.EditAsync(Id, model);

            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The grid row is patched in place from the server's reply; only these five fields of
            // the row are updated.
            var inventory = response.Model!;
            SelectedInventory.Name = inventory.Name;
            SelectedInventory.Area = inventory.Area;
            SelectedInventory.RentValue = inventory.RentValue;
            SelectedInventory.StartDate = inventory.StartDate;
            SelectedInventory.PlaseId = inventory.PlaseId;
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / EditAsync ", model, ex);
        }
    }


    public async Task DeleteAsync()
    {
        try
        {
            if (SelectedInventory is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            // A declined confirmation returns before any request is sent.
            if (!_services.Confirm(Messages.ConfirmDelete))
                return;
            using ERPApp app = await _services.InitializeAsync(updateToken: false);
            var response = await app.Inventory.DeleteAsync(SelectedInventory.Id);
            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // The row must be removed before ClearAsync, because ClearAsync sets SelectedInventory
            // to null.
            InventoryGrids.Remove(SelectedInventory);
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / DeleteAsync ", SelectedInventory, ex);
        }
    }

    public async Task SetAsDefaultAsync()
    {
        if (SelectedInventory is null)
        {
            _services.DisplayMessage(Messages.SelectInventory);
            return;
        }

        try
        {
            // Declared outside the using block so the app is disposed before the message and the
            // grid updates run.
            Response<bool> response;

            using (var app = await _services.InitializeAsync(updateToken: false))
                response = await app.Inventory.SetAsDefaultAsync(SelectedInventory.Id);

            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            // 1. Unset the old default (if it exists)
            var old = InventoryGrids
                .Where(i => i.IsDefault)
                .FirstOrDefault();

            // Only the first row found with IsDefault is unset, so locally at most one row changes
            // to false. For example, with A as default and B selected, A becomes false and B
            // becomes true.
            if (old is not null)
                old.IsDefault = false;

            // 2. Set the new one
            SelectedInventory.IsDefault = true;
            // Clearing also drops the selection, so the form no longer shows B after it becomes
            // the default.
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / SetAsDefaultAsync ", SelectedInventory!, ex);
        }
    }

    /// <summary>
    /// async void because it runs from a property setter. Exceptions are caught and logged here,
    /// since nothing awaits this method. A fast change of selection can start two lookups; only
    /// the one for the row still selected fills the form.
    /// </summary>
    private async void OnSelectedChange()
    {
        try
        {
            var row = SelectedInventory;
            Response<OutputModel> response;

            using (var app = await _services.InitializeAsync(updateToken: false))
                response = await app.Inventory.FindAsync(row.Id);

            // A newer selection has started its own lookup; this result belongs to an older row.
            if (!ReferenceEquals(row, SelectedInventory))
                return;

            // A failed lookup shows its message and clears the form, which also sets the selection
            // to null.
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                await ClearAsync();
                return;
            }
            var department = response.Model!;
            // Storing the record's Id here is what later lets Edit target it and makes Create
            // refuse.
            Id = department.Id;
            Name = department.Name;
            PlaseId = department.PlaseId;
            Area = department.Area;
            RentValue = department.RentValue;
            StartDate = department.StartDate;
            // If the record's department is not in DepartmentRows, for instance before LoadAsync
            // ran, this yields null, and Create or Edit will then ask for a department.
            SelectedDepartment = DepartmentRows.FirstOrDefault(d => d.Key == department.DepartmentId)!;
        }
        catch (Exception ex)
        {
            _services.LogError($"Inventory / OnSelectedChange", SelectedInventory!, ex);
        }
    }


    /// <summary>
    /// SearchName is sent as the Name filter as it stands, including null or empty. The result
    /// replaces the grid, and the form and selection are cleared afterwards. As with
    /// OnSelectedChange, exceptions are caught and logged here because nothing awaits this method.
    /// </summary>
    public async void OnSearchNameChange()
    {
        var model = new FilterModel()
        {
            Name = SearchName
        };
        try
        {

            Response<IEnumerable<OutputModel>> response;
            using (var app = await _services.InitializeAsync(updateToken: false))
                response = await app.Inventory.IndexAsync(model);

            InventoryGrids.Replace(response.Model!.ToList().ToGridRows());
            await ClearAsync();

        }
        catch (Exception ex)
        {
            _services.LogError($" Inventory / OnSearchNameChange", model, ex);

        }
    }

    /// <summary>
    /// Its work is synchronous, and the Task return lets it serve as NewCommand's action and be
    /// awaited by the other methods. SelectedDepartment and DepartmentRows are not reset, so the
    /// chosen department carries over to the next entry.
    /// </summary>
    public async Task ClearAsync()
    {
        Id = default;
        // Setting null here does not start a lookup, because the SelectedInventory setter skips
        // OnSelectedChange for null.
        SelectedInventory = null!;
        Area = 0;
        Name = string.Empty;
        PlaseId = string.Empty;
        StartDate = DateTime.Now;
        RentValue = decimal.Zero;
        // Clears whatever errors the services currently hold, along with the form fields.
        _services.ClearErrors();
        await Task.CompletedTask;
    }


    /// <summary>
    /// Each check reads the current user's permissions at the time the command's CanExecute is
    /// queried.
    /// </summary>
    private bool CanCreate() => _currentUser.HasPermission(EnumPermission.ManageInventories);
    private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditInventories);
    private bool CanDelete() => _currentUser.HasPermission(EnumPermission.DeleteInventories);
    #endregion
}
