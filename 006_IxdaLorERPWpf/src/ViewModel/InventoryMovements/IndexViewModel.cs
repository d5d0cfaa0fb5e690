/*
 * Lists inventory movements in a master grid, with a detail grid for the selected movement.
 * LoadAsync fills the master rows without a filter. SearchAsync filters by number, date range and
 * the department chosen in DepartmentFilter. Selecting a row through InventoryMovementSelectedRow
 * fetches that movement's detail lines into the second grid. A successful search and a reset both
 * empty the detail grid before the master rows change. Each service call opens an app scope from
 * ERPServices that stays open until the method returns.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.InventoryMovementDetails;
using IxdaLor.ERP.Wpf.Extentions.InventoryMovements;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;

public class IndexViewModel : NotifyPropertyChanged
{
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private ERPServices _services;
    private int _searchNumber;
    /// <summary>
    /// Both bounds default to today's date with the time part dropped, and ClearSearchAsync resets
    /// them to the same value.
    /// </summary>
    private DateTime _searchDateFrom = DateTime.Now.Date;
    private DateTime _searchDateTo = DateTime.Now.Date;

    private ObservableCollection<InventoryMovementGridRow> _inventoryMovementGridRows = new();
    private InventoryMovementGridRow _inventoryMovementSelectedRow;
    private ObservableCollection<InventoryMovementDetailGridRow> _inventoryMovementDetailGridRows = new();

    public IndexViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        DepartmentFilter = new Shared.DepartmentFilterContext(_currentUser, _services);
        // Department data loads in the background and the returned task is discarded, so the
        // constructor does not wait, and a search issued before it finishes uses whatever
        // DepartmentFilter holds at that moment.
        _ = DepartmentFilter.LoadAsync();
        SearchCommand = new RelayCommand(SearchAsync, CanView);
        // Both commands are enabled only when the current user holds the Inventory108 permission.
        ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
    }

    public Shared.DepartmentFilterContext DepartmentFilter { get; }
    public RelayCommand ClearSearchCommand { get; }
    public RelayCommand SearchCommand { get; }

    public ObservableCollection<InventoryMovementGridRow> InventoryMovementGridRows
    {
        get => _inventoryMovementGridRows;
        set
        {
            _inventoryMovementGridRows = value;
            OnPropertyChange();
        }
    }

    public InventoryMovementGridRow InventoryMovementSelectedRow
    {
        get => _inventoryMovementSelectedRow;
        set
        {
            _inventoryMovementSelectedRow = value;
            OnPropertyChange();

            // A non-null row starts the detail fetch without awaiting it; setting null only raises
            // the change notification.
            if (InventoryMovementSelectedRow != null)
            {
                _ = GetInventoryMovementDetailsById();
            }
        }
    }

    public ObservableCollection<InventoryMovementDetailGridRow> InventoryMovementDetailGridRows
    {
        get => _inventoryMovementDetailGridRows;
        set
        {
            _inventoryMovementDetailGridRows = value;
            OnPropertyChange();
        }
    }

    public int SearchNumber
    {
        get => _searchNumber;
        set
        {
            _searchNumber = value;
            OnPropertyChange();
        }
    }

    public DateTime SearchDateFrom
    {
        get => _searchDateFrom;
        set
        {
            _searchDateFrom = value;
            OnPropertyChange();
        }
    }

    public DateTime SearchDateTo
    {
        get => _searchDateTo;
        set
        {
            _searchDateTo = value;
            OnPropertyChange();
        }
    }

    public async Task LoadAsync()
    {
        try
        {
            // The using declaration keeps the app scope open until the method ends, including
            // while the rows are replaced.
            using var app = await _services.InitializeAsync(false);

            var response = await app.InventoryMovement.IndexAsync();
            
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            
            InventoryMovementGridRows.Replace(response.Model.ToGrid());
        }
        catch (Exception ex)
        {
            _services.LogError("InventoryMovements / IndexViewModel / LoadAsync ", null, ex);
        }
    }

    public async Task SearchAsync()
    {
        var inventoryMovementFilterModel = new FilterModel
        {
            Number = SearchNumber,
            DateFrom = SearchDateFrom,
            DateTo = SearchDateTo,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
        };

        try
        {
            using var app = await _services.InitializeAsync(false);

            var response = await app.InventoryMovement.IndexAsync(inventoryMovementFilterModel);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // An empty result shows NoResultFound and clears the master grid; the detail grid is
            // left as it was.
            if (response.Model.Count < 1)
            {
                _services.DisplayMessage(Messages.NoResultFound);
                InventoryMovementGridRows.Clear();
                return;
            }


            // Details are cleared before the master rows are replaced, since any earlier selection
            // belongs to the old list.
            InventoryMovementDetailGridRows.Clear();
            InventoryMovementGridRows.Replace(response.Model.ToGrid());
        }
        catch (Exception ex)
        {
            _services.LogError("InventoryMovements / IndexViewModel / SearchAsync ", inventoryMovementFilterModel, ex);
        }
    }

    private async Task GetInventoryMovementDetailsById()
    {
        if (InventoryMovementSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectInventoryMovement);
        }

        try
        {
            using var app = await _services.InitializeAsync(false);

            // Reads Id from the selected row at call time; the setter only starts this method when
            // that row is non-null.
            var response =
                await app.InventoryMovement.GetInventoryMovementDetailsById(InventoryMovementSelectedRow.Id);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            InventoryMovementDetailGridRows.Replace(response.Model.ToOutputModel());
        }
        catch (Exception ex)
        {
            // The selected row is passed as context so the log records which movement the failed
            // request was for.
            _services.LogError("InventoryMovementDetail / GetInventoryMovementById ", InventoryMovementSelectedRow, ex);
        }
    }

    public async Task ClearSearchAsync()
    {
        SearchNumber = 0;
        SearchDateFrom = DateTime.Now.Date;
        SearchDateTo = DateTime.Now.Date;
        InventoryMovementDetailGridRows.Clear();

        // The reset ends with an ordinary search, so the server is queried again with number 0 and
        // today's date as both bounds.
        await SearchAsync();
    }

    private bool CanView()
    {
        return _currentUser.HasPermission(EnumPermission.Inventory108);
    }
}
