/*
 * Drives a screen that lists manufacturing processes and shows the detail lines of the selected
 * process. LoadAsync fills the inventory and user filter lists, then runs SearchAsync. SearchAsync
 * turns the filter properties into a FilterModel, asks app.Manufacturing.IndexAsync for the
 * matching processes and maps them into ManufacturingGridRow objects. Setting
 * ManufacturingSelectedRow starts GetProcessDetailsById, which fetches that process and fills
 * ProcessDetailGridRows. Each server call opens its own app scope from _services and disposes it.
 * Failures are shown through DisplayMessage or logged, and none is rethrown.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums;
using ManufacturingProcess = IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using Response = IxdaLor.ERP.Core.Shared.Response;

namespace IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built per window in the constructor; every call below goes through it for app scopes,
        /// messages and error logging.
        /// </summary>
        private ERPServices _services;
        /// <summary>
        /// Taken from the shared WpfCurrentUser instance; used for the permission check and handed
        /// to the department filter.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            // The department filter gets the same user and services. Its LoadAsync is started here
            // and not awaited, so the constructor returns before the filter finishes loading.
            DepartmentFilter = new ViewModel.Shared.DepartmentFilterContext(_currentUser, _services);
            DepartmentFilter.LoadAsync();
            // Both commands share CanView as their can-execute check, so they are enabled or
            // disabled together.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
        }

        public ViewModel.Shared.DepartmentFilterContext DepartmentFilter { get; }

        public RelayCommand SearchCommand { get; }

        public RelayCommand ClearSearchCommand { get; }

        private ObservableCollection<ManufacturingGridRow> _manufacturingGridRows = new();
        public ObservableCollection<ManufacturingGridRow> ManufacturingGridRows
        {
            get => _manufacturingGridRows;
            set
            {
                _manufacturingGridRows = value;
                OnPropertyChange();
            }
        }

        private ManufacturingGridRow? _manufacturingSelectedRow;
        public ManufacturingGridRow? ManufacturingSelectedRow
        {
            get => _manufacturingSelectedRow;
            set
            {
                _manufacturingSelectedRow = value;
                OnPropertyChange();

                // Picking a row loads its details; the call is discarded rather than awaited, so
                // the setter returns at once and GetProcessDetailsById fills the grid later.
                // Clearing the selection empties the detail grid right away.
                if (ManufacturingSelectedRow != null)
                    _ = GetProcessDetailsById();
                else
                    ProcessDetailGridRows.Clear();
            }
        }


        private ObservableCollection<ManufacturingDetailGridRow> _processDetailGridRows = new();
        public ObservableCollection<ManufacturingDetailGridRow> ProcessDetailGridRows
        {
            get => _processDetailGridRows;
            set
            {
                _processDetailGridRows = value;
                OnPropertyChange();
            }
        }


        /// <summary>
        /// Both dates start at today's date with the time at midnight, and ClearSearchAsync resets
        /// them to the same value.
        /// </summary>
        private DateTime _dateFrom = DateTime.Now.Date;
        public DateTime DateFrom
        {
            get => _dateFrom;
            set
            {
                _dateFrom = value;
                OnPropertyChange();
            }
        }


        private DateTime _dateTo = DateTime.Now.Date;
        public DateTime DateTo
        {
            get => _dateTo;
            set
            {
                _dateTo = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Holds the chosen inventory; only its Key goes into the filter, and null means no
        /// inventory filter.
        /// </summary>
        private KeyValuePair? _inventoryFilter;
        public KeyValuePair? InventoryFilter
        {
            get => _inventoryFilter;
            set
            {
                _inventoryFilter = value;
                OnPropertyChange();
            }
        }
        private ObservableCollection<KeyValuePair> _inventoryFilterRows = new();
        public ObservableCollection<KeyValuePair> InventoryFilterRows
        {
            get => _inventoryFilterRows;
            set
            {
                _inventoryFilterRows = value;
                OnPropertyChange();
            }
        }
        private int? _searchNumber;
        public int? SearchNumber
        {
            get => _searchNumber;
            set
            {
                _searchNumber = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Null leaves status out of the filter; status is also dropped whenever SearchNumber is
        /// positive.
        /// </summary>
        private ManufacturingProcess.ProcessStatus? _searchStatus;
        public ManufacturingProcess.ProcessStatus? SearchStatus
        {
            get => _searchStatus;
            set
            {
                _searchStatus = value;
                OnPropertyChange();
            }
        }

        private KeyValuePair? _searchUserId;
        public KeyValuePair? SearchUserId
        {
            get => _searchUserId;
            set
            {
                _searchUserId = value;
                OnPropertyChange();
            }
        }

        private ObservableCollection<KeyValuePair> _searchUserRows = new();
        public ObservableCollection<KeyValuePair> SearchUserRows
        {
            get => _searchUserRows;
            set
            {
                _searchUserRows = value;
                OnPropertyChange();
            }
        }


        /// <summary>
        /// Runs three steps in order: inventories, then users, then a first search. An exception
        /// from the preload call skips the user load and the search, because all three share one
        /// try block. GetUsersAsync and SearchAsync catch their own errors.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(read: false))
                {
                    var preloadModel = await app.Manufacturing.LoadAsync();
                    // An invalid preload response leaves the inventory list unchanged and shows no
                    // message.
                    if (preloadModel.IsValid)
                        InventoryFilterRows.Replace(preloadModel.Model!.Inventories);
                }

                await GetUsersAsync();

                await SearchAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Manufacturing / IndexViewModel / LoadAsync ", null, e);
            }
        }


        /// <summary>
        /// Called by SearchCommand, by LoadAsync and by ClearSearchAsync.
        /// </summary>
        public async Task SearchAsync()
        {
            try
            {
                // This is a lifted comparison, so null, zero or a negative number all give false.
                // With SearchNumber = 42, the dates, status and user are sent as null so the
                // number alone narrows the result, while inventory and department still apply.
                var isSeriarNumberSearch = SearchNumber > 0;
                var filterModel = new FilterModel
                {
                    Number = SearchNumber,
                    DateFrom = isSeriarNumberSearch ? null : DateFrom,
                    DateTo = isSeriarNumberSearch ? null : DateTo,
                    InventoryId = InventoryFilter?.Key,
                    Status = isSeriarNumberSearch ? null : SearchStatus,
                    UserId = isSeriarNumberSearch ? null : SearchUserId?.Key,
                    // Department filter
                    DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                    IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
                };

                using var app = await _services.InitializeAsync(read: false);
                var response = await app.Manufacturing.IndexAsync(filterModel);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // A valid but empty result shows the no-result message and empties the process
                // grid; the detail grid is left as it was.
                if (response.Model != null && !response.Model.Any())
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    ManufacturingGridRows.Clear();
                    return;
                }

                // Null text fields become empty strings so every grid cell binds to a value.
                List<ManufacturingGridRow> list = response.Model!.Select(p => new ManufacturingGridRow
                {
                    Id = p.Id,
                    Number = p.Number,
                    Date = p.Date,
                    Note = p.Note ?? "",
                    Status = p.Status,
                    StatusName = p.StatusName ?? "",
                    InventoryName = p.InventoryName ?? "",
                    UserName = p.UserName ?? "",
                    RawMaterialsCount = p.RawMaterialsCount,
                    FinishedProductsCount = p.FinishedProductsCount
                }).ToList();
                ManufacturingGridRows.Replace(list);
                // The process rows were replaced, so details from the earlier selection are
                // cleared.
                ProcessDetailGridRows.Clear();
            }
            catch (Exception e)
            {
                _services.LogError("Manufacturing / IndexViewModel / SearchAsync ", null, e);
            }
        }

        /// <summary>
        /// Resets every search field except the department filter, then searches again at once.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            SearchNumber = null;
            InventoryFilter = null;
            SearchStatus = null;
            SearchUserId = null;
            DateFrom = DateTime.Now.Date;
            DateTo = DateTime.Now.Date;
            await SearchAsync();
        }

        /// <summary>
        /// Fills the choices for SearchUserId; an invalid response leaves the list as it was.
        /// </summary>
        public async Task GetUsersAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(read: false);
                var response = await app.Manufacturing.GetUsersAsync();
                if (response.IsValid)
                    SearchUserRows.Replace(response.Model!);
            }
            catch (Exception e)
            {
                _services.LogError("Manufacturing / IndexViewModel / GetUsersAsync ", null, e);
            }
        }
        /// <summary>
        /// Fetches one process by Id and shows its detail lines; started by the
        /// ManufacturingSelectedRow setter.
        /// </summary>
        private async Task GetProcessDetailsById()
        {
            // Captures the selection before any await so the result can be matched to the row that
            // asked for it.
            var selectedRow = ManufacturingSelectedRow;
            if (selectedRow == null) return;

            try
            {
                using var app = await _services.InitializeAsync(read: false);
                var response = await app.Manufacturing.GetByIdAsync(selectedRow.Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // رکوردهای جزئیات خطوط فعلی از پایگاه داده بازیابی می شوند
                List<ManufacturingDetailGridRow> detailRows = response.Model!.ProcessDetails.Select(d => new ManufacturingDetailGridRow
                {
                    Id = d.Id,
                    Item = new KeyValuePair { Key = d.ItemId, Value = d.ItemName ?? "" },
                    MeasureUnit = new KeyValuePair { Key = d.ItemMeasureUnitId, Value = d.MeasureUnitName ?? "" },
                    Quantity = d.Quantity,
                    DetailType = d.DetailType,
                    SourceInventoryDetailId = d.SourceInventoryDetailId
                }).ToList();

                // The user may pick another row while the request runs. If the response for row A
                // arrives after row B was selected, the selection no longer equals A, so A's
                // details are dropped instead of overwriting B's.
                if (!ReferenceEquals(selectedRow, ManufacturingSelectedRow)) return;
                ProcessDetailGridRows.Replace(detailRows);
            }
            catch (Exception e)
            {
                _services.LogError("Manufacturing / GetProcessDetailsById ", ManufacturingSelectedRow.Id, e);
            }
        }
        /// <summary>
        /// Checks the manufacturing-process view permission each time a command's can-execute state
        /// is queried.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.ManufacturingProcessView);
        }
    }

}
