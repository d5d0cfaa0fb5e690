/*
 * A WPF view model for recording inventory adjustments. LoadAsync fills the inventory list, the
 * next number and the display mode. A search reads the filter inputs, calls one of two paged
 * service searches according to that mode, and maps the reply into the bound grid. The user picks
 * a detail row and edits its box and piece sizing. CreateAsync sends either a per-item or a
 * per-batch request, then ClearAsync resets the form and CreateComplete fires. Until LoadAsync
 * runs, the inventory list is empty and the mode stays at its PerBatch default.
 */
#region

using MediatR;
using InputModel = IxdaLor.ERP.Core.Models.ItemDamageDetils.InputModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Controls.Search;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;

#endregion

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments
{
    public class FormViewModelV3 : NotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// Every operation opens its own application scope from this object with InitializeAsync
        /// inside a using block, so nothing from one call is held for the next.
        /// </summary>
        private ERPServices _services;
        private readonly IMediator _mediator;
        /// <summary>
        /// The permission checks in CanCreate and IsTogglable, and the UserId sent on create, all
        /// read this shared user.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        public FormViewModelV3(IWindow window, IMediator mediator)
        {
            _services = new ERPServices(window);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            // Create goes through SafeCreateAsync so the IdempotentId current at click time
            // travels with the call.
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            // This command and SearchCommand run the search at once instead of scheduling it, and
            // both need the InventoryAdjustmentNew permission.
            GetInventoryDetails = new RelayCommand(() => Search.RunNowAsync(), CanCreate);
            RemoveItemCommand = new RelayCommand(RemoveItemFromList, CanCreate);
            SearchCommand = new RelayCommand(() => Search.RunNowAsync(), CanCreate);
            ClearSearchCommand = new RelayCommand(ClearSearch, () => true);
            ToggleDisplayModeCommand = new RelayCommand(ToggleDisplayModeAsync, CanToggleDisplayMode);
            // Pagination receives GetInventoryDetailsById, the same fetch the searches use, so a
            // page load it triggers passes the same version check.
            Pagination = new PaginationState(GetInventoryDetailsById);
            // Search wraps SearchItemAsync, so every search started through Schedule or
            // RunNowAsync restarts at page 1.
            Search = new DebouncedSearchState(SearchItemAsync, 300);
            IdempotentId = Guid.NewGuid();
            _mediator = mediator;
        }
        #endregion

        #region Commands
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand GetInventoryDetails { get; }
        public RelayCommand RemoveItemCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        public RelayCommand ToggleDisplayModeCommand { get; }
        /// <summary>
        /// ClearAsync replaces this id after a successful create, so a CreateAsync call that
        /// carries the previous id returns without doing anything.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        #endregion

        /// <summary>
        /// Search and pagination sub-states.
        /// </summary>
        public PaginationState Pagination { get; }
        public DebouncedSearchState Search { get; }

        /// <summary>
        /// Starting with an empty handler lets OnCreateComplete invoke the event without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event Action CreateComplete = () => { };
        /// <summary>
        /// A non-default Id makes CreateAsync stop with the ClearForm message; nothing in this
        /// class assigns it.
        /// </summary>
        public Guid Id { get; set; }
        #region Properites
        private DateTime _dateTime = DateTime.Now.Date;
        private ObservableCollection<InventoryDetailGridRowV3> _inventoryDetailGridRows = new ObservableCollection<InventoryDetailGridRowV3>();
        private ObservableCollection<KeyValuePair> _inventoryRows = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// Holds the last fetched page after mapping; the bound grid collection is filled from it,
        /// and it is reset when the inventory changes or the form clears.
        /// </summary>
        private IEnumerable<InventoryDetailGridRowV3> InventoryDetailRows = new List<InventoryDetailGridRowV3>();
        private int _number;
        /// <summary>
        /// Stays "PerBatch" until LoadAsync or a toggle reads the stored mode; IsPerItemMode
        /// compares it case-insensitively with "PerItem", so any other value counts as per-batch.
        /// </summary>
        private string _displayMode = "PerBatch";
        public ObservableCollection<InventoryDetailGridRowV3> InventoryDetailGridRows
        {
            get { return _inventoryDetailGridRows; }
            set
            {
                _inventoryDetailGridRows = value;
                OnPropertyChange();
            }
        }
        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get { return _inventoryRows; }
            set
            {
                _inventoryRows = value;
                OnPropertyChange();
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange();
            }
        }
        private bool _showFinishedQuntity;
        public bool ShowFinishedQuntity
        {
            get
            {
                return _showFinishedQuntity;
            }
            set
            {
                _showFinishedQuntity = value;
                OnPropertyChange();
                // Each change starts an immediate search from page 1; the task is not awaited, so
                // the setter returns before the grid reloads. ShowEditItem and ShowNotEditItem
                // behave the same way.
                Search.RunNowAsync().GetAwaiter();
            }
        }
        private bool _showEditItem;
        public bool ShowEditItem
        {
            get
            {
                return _showEditItem;
            }
            set
            {
                _showEditItem = value;
                OnPropertyChange();
                Search.RunNowAsync().GetAwaiter();
            }
        }
        private bool _showNotEditItem;
        public bool ShowNotEditItem
        {
            get
            {
                return _showNotEditItem;
            }
            set
            {
                _showNotEditItem = value;
                OnPropertyChange();
                Search.RunNowAsync().GetAwaiter();
            }
        }
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
                OnPropertyChange();
            }
        }
        private string note;
        public string Note
        {
            get { return note; }
            set
            {
                note = value;
                OnPropertyChange();
            }
        }
        private bool _isPrint;
        private KeyValuePair _inventorySelectRow;
        public KeyValuePair InventorySelectRow
        {
            get { return _inventorySelectRow; }
            set
            {
                _inventorySelectRow = value;
                OnPropertyChange();
                // Picking another inventory empties the grid and the cached rows, and puts paging
                // back at page 1 with a total of 0. It fetches nothing, so the grid stays empty
                // until a search runs.
                InventoryDetailGridRows.Clear();
                InventoryDetailRows = new List<InventoryDetailGridRowV3>();
                Search?.Invalidate();
                Pagination?.ResetToFirstPage();
                Pagination?.UpdateTotal(0);
            }
        }
        private ObservableCollection<ItemDamageDetailGridRow> _inventoryAdjustmentDetailGridRows = new ObservableCollection<ItemDamageDetailGridRow>();
        public ObservableCollection<ItemDamageDetailGridRow> InventoryAdjustmentDetailGridRows
        {
            get { return _inventoryAdjustmentDetailGridRows; }
            set
            {
                _inventoryAdjustmentDetailGridRows = value;
                OnPropertyChange();
            }
        }
        public bool IsPrint
        {
            get { return _isPrint; }
            set
            {
                _isPrint = value;
                OnPropertyChange();
            }
        }
        private InventoryDetailGridRowV3 _inventoryDetailSelectedRow;
        public InventoryDetailGridRowV3 InventoryDetailSelectedRow
        {
            get { return _inventoryDetailSelectedRow; }
            set
            {
                _inventoryDetailSelectedRow = value;
                OnPropertyChange();
                // A selected row copies its box and piece sizing into the edit fields that
                // CreateAsync sends, e.g. a row with SizingBox 2 and SizingPiece 5 gives
                // EditSizingBox 2 and EditSizingPiece 5. A null selection leaves the edit fields
                // and IsOneSize as they were.
                if (InventoryDetailSelectedRow != null)
                {
                    EditSizingBox = InventoryDetailSelectedRow.SizingBox;
                    EditSizingPiece = InventoryDetailSelectedRow.SizingPiece;
                    // A row with exactly one measure unit sets IsOneSize to true. Any other count
                    // sets it to false.
                    if (InventoryDetailSelectedRow.MeasureUnits.Count() == 1)
                    {
                        IsOneSize = true;
                        return;
                    }
                    IsOneSize = false;
                }
            }
        }
        private ItemDamageDetailGridRow _inventoryAdjustmentDetailSelectedRow;
        public ItemDamageDetailGridRow InventoryAdjustmentDetailSelectedRow
        {
            get { return _inventoryAdjustmentDetailSelectedRow; }
            set
            {
                _inventoryAdjustmentDetailSelectedRow = value;
                OnPropertyChange();
                // IsOneSize is announced before it is reassigned, and again by its own setter when
                // the row below changes it.
                OnPropertyChange("IsOneSize");
                if (InventoryAdjustmentDetailSelectedRow != null)
                {
                    if (InventoryAdjustmentDetailSelectedRow.IsOneSize)
                    {
                        IsOneSize = true;
                        return;
                    }
                    IsOneSize = false;
                }
            }
        }
        private decimal _editSizingPiece;
        public decimal EditSizingPiece
        {
            get { return _editSizingPiece; }
            set
            {
                _editSizingPiece = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Starts at 1 for a fresh form, but ClearAsync sets it to 0.
        /// </summary>
        private decimal _editSizingBox = 1;
        public decimal EditSizingBox
        {
            get { return _editSizingBox; }
            set
            {
                _editSizingBox = value;
                OnPropertyChange();
            }
        }
        private string _itemName;
        private bool _isExpiration;
        private bool _isOneSize;
        public bool IsOneSize
        {
            get { return _isOneSize; }
            set
            {
                _isOneSize = value;
                OnPropertyChange();
                // IsTwoSize is computed as the negation of IsOneSize, so it is announced here
                // whenever IsOneSize changes.
                OnPropertyChange("IsTwoSize");
            }
        }
        private bool _isTwoSize;
        public bool IsTwoSize
        {
            get { return !IsOneSize; }
            set
            {
                _isTwoSize = value;
                OnPropertyChange();
            }
        }
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                OnPropertyChange();
                // Debounced live search.
                if (!string.IsNullOrWhiteSpace(ItemName))
                {
                    Search.Schedule();
                }
            }
        }
        public bool IsExpiration
        {
            get { return _isExpiration; }
            set
            {
                _isExpiration = value;
                OnPropertyChange();
            }
        }
        private ObservableCollection<KeyValuePair> _lockerRows = new ObservableCollection<KeyValuePair>();
        public ObservableCollection<KeyValuePair> LockerRows
        {
            get
            {
                return _lockerRows;
            }
            set
            {
                _lockerRows = value;
                OnPropertyChange();
            }
        }
        private KeyValuePair _lockerSelectedRow;
        public KeyValuePair LockerSelectedRow
        {
            get { return _lockerSelectedRow; }
            set
            {
                _lockerSelectedRow = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// CreateAsync sets this false while it runs and its finally block sets it back, early
        /// returns included.
        /// </summary>
        private bool _canExcute = true;
        public bool CanExcute
        {
            get { return _canExcute; }
            set
            {
                _canExcute = value;
                OnPropertyChange();
            }
        }
        private string _LockerSeacrchValue;
        public string LockerSeacrchValue
        {
            get { return _LockerSeacrchValue; }
            set
            {
                // Assigning the same text again does nothing. A locker filter runs only for
                // non-blank text that differs from the selected locker's Value; with no locker
                // selected, the comparison is against null, so it always runs.
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange();
                    if (!string.IsNullOrWhiteSpace(LockerSeacrchValue))
                    {
                        if (LockerSelectedRow?.Value != value)
                            FilterLockerAsync().GetAwaiter();
                    }
                }
            }
        }
        #endregion

        protected virtual void OnCreateComplete()
        {
            CreateComplete();
        }

        #region Methods-Features
        public async Task LoadAsync()
        {
            try
            {
                // A single scope serves both the preload and the display-mode read; an invalid
                // preload shows its message and skips both the selection and the mode update.
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.InventoryAdjustment.PreloadAsync();
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    InventoryRows.Replace(response.Model.Inventorys);
                    // The entry whose Key is Guid.Empty is preselected, or null if none exists;
                    // either way the InventorySelectRow setter clears the grid and paging.
                    InventorySelectRow = InventoryRows.Where(i => i.Key == Guid.Empty).FirstOrDefault();
                    Number = response.Model.Namber;
                    // Fetch the current display mode (PerBatch / PerItem).
                    _displayMode = app.InventoryAdjustment.GetDisplayMode();
                    // The three mode properties are computed and have no setters, so they are
                    // announced by hand after _displayMode changes.
                    OnPropertyChange(nameof(IsPerItemMode));
                    OnPropertyChange(nameof(DisplayModeLabel));
                    OnPropertyChange(nameof(IsTogglable));
                }
            }
            catch (System.Exception e)
            {
                _services.LogError("InventoryAdjustments / FormViewModel / LoadAsync ", null, e);
            }
        }

        /// <summary>
        /// True when the active display mode is "PerItem".
        /// </summary>
        public bool IsPerItemMode => string.Equals(_displayMode, "PerItem", System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Label of the active display mode.
        /// </summary>
        public string DisplayModeLabel => IsPerItemMode
            ? TranslationSource.Instance["AdjustmentPerItemModeLabel"]
            : TranslationSource.Instance["AdjustmentPerBatchModeLabel"];

        /// <summary>
        /// Toggle button visibility gate.
        /// </summary>
        public bool IsTogglable => _currentUser.HasPermission(EnumPermission.InventoryAdjustmentDetailConsole);

        /// <summary>
        /// Uses the InventoryAdjustmentDetailConsole permission, which is separate from
        /// InventoryAdjustmentNew used by CanCreate.
        /// </summary>
        public bool CanToggleDisplayMode() => IsTogglable;

        /// <summary>
        /// Confirm-and-flip the display mode, then re-fetch the grid in the new
        /// mode and show a summary of the resulting row count.
        /// </summary>
        private async Task ToggleDisplayModeAsync()
        {
            try
            {
                // The prompt names the mode being switched to: in PerItem mode it shows the
                // per-batch label, and the other way round.
                var otherModeLabel = IsPerItemMode
                    ? TranslationSource.Instance["AdjustmentPerBatchModeLabel"]
                    : TranslationSource.Instance["AdjustmentPerItemModeLabel"];
                var prompt = string.Format(
                    TranslationSource.Instance["AdjustmentModeSwitchConfirmLine1"], otherModeLabel)
                    + "\n"
                    + TranslationSource.Instance["AdjustmentModeSwitchConfirmLine2"];
                var title = TranslationSource.Instance["AdjustmentModeSwitchConfirmTitle"];
                var result = System.Windows.MessageBox.Show(
                    prompt,
                    title,
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Warning);
                // Any answer but Yes, including closing the box, returns before any service call;
                // the finally block still raises the mode notifications.
                if (result != System.Windows.MessageBoxResult.Yes) return;

                using (var app = await _services.InitializeAsync())
                {
                    // The switch is made by the application service, and the mode is then read
                    // back from it rather than flipped locally, so the local flag follows what the
                    // service stored.
                    var switchResp = await app.InventoryAdjustment.ToggleDisplayModeAsync();
                    if (!switchResp.IsValid)
                    {
                        _services.DisplayMessage(switchResp);
                        return;
                    }
                    // Refresh the local DisplayMode + label flags.
                    _displayMode = app.InventoryAdjustment.GetDisplayMode();
                    // Reset to page 1 and reload the grid in the new mode.
                    Pagination.ResetToFirstPage();
                    // The fetch is awaited so that Pagination.TotalRows holds the count for the
                    // new mode before the summary is built.
                    InventoryDetailGridRows.Clear();
                    await GetInventoryDetailsById();
                    // The summary text depends on the new mode, e.g. after switching to PerItem
                    // with 42 rows it uses the unique-items format with the per-item label and 42.
                    var summary = IsPerItemMode
                        ? string.Format(
                            TranslationSource.Instance["AdjustmentSwitchedUniqueItemsSummary"],
                            DisplayModeLabel, Pagination.TotalRows)
                        : string.Format(
                            TranslationSource.Instance["AdjustmentSwitchedBatchesSummary"],
                            DisplayModeLabel, Pagination.TotalRows);
                    System.Windows.MessageBox.Show(
                        summary,
                        TranslationSource.Instance["AdjustmentSwitchedTitle"],
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                }
            }
            catch (System.Exception e)
            {
                _services.LogError("InventoryAdjustment / ToggleDisplayModeAsync ", null, e);
            }
            finally
            {
                // Runs on every path, including a declined prompt and an exception, so the mode
                // label and flag always match _displayMode afterwards.
                OnPropertyChange(nameof(IsPerItemMode));
                OnPropertyChange(nameof(DisplayModeLabel));
            }
        }
        private async Task GetInventoryDetailsById()
        {
            // The version is taken before any await; after the service replies, IsCurrent decides
            // whether this call's result may still be shown.
            var version = Search.BeginRequest();
            try
            {
                // Built from the current inputs: with no locker selected LockerId is null, and
                // with no inventory selected InventoryId falls back to Guid.Empty.
                var filter = new FilterModelV3
                {
                    LockerId = LockerSelectedRow?.Key,
                    InventoryId = InventorySelectRow?.Key ?? Guid.Empty,

                    Number = Number,
                    SearchItem = ItemName?.ToLower(),
                    ShowFinishedQuntity = ShowFinishedQuntity,
                    ShowEditItem = ShowEditItem,
                    ShowNotEditItem = ShowNotEditItem,
                    CurrentPage = Pagination.CurrentPage,
                    PageSize = Pagination.PageSize,
                };

                using (var app = await _services.InitializeAsync())
                {
                    // Route the scan by display mode.
                    Response<PaginationModel<CustomDamageModelV3>> response;
                    // Both searches return the same paged model type, so the mapping and total
                    // update below serve either mode.
                    if (IsPerItemMode)
                    {
                        response = await app.InventoryAdjustment.SearchItemAggregatedV3Async(filter);
                    }
                    else
                    {
                        response = await app.InventoryAdjustment.SearchItemV3Async(filter);
                    }
                    if (!Search.IsCurrent(version)) return; // Drop stale response
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    var rows = response.Model;
                    // The mapped rows are kept in InventoryDetailRows and copied into the bound
                    // collection, and the total from the reply goes to Pagination.
                    InventoryDetailRows = rows.Data.ToGridRowsV3();
                    InventoryDetailGridRows.Replace(InventoryDetailRows);
                    Pagination.UpdateTotal(rows.Total);
                }
            }
            catch (System.Exception e)
            {
                // The selected inventory is logged with the error as context.
                _services.LogError("InventoryAdjustment / GetInventoryDetailsById ", InventorySelectRow, e);
            }
        }
        /// <summary>
        /// The id is read before SafeExcuteAsync runs CreateAsync; if ClearAsync replaces
        /// IdempotentId in between, CreateAsync sees the mismatch and returns.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            Guid idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }
        private async Task CreateAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId) return;
            try
            {
                // The button state drops before validation; the checks then run in order: form
                // already has an Id, no inventory selected, no detail row selected. Each shows its
                // message and stops.
                CanExcute = false;
                if (Id != default)
                {
                    _services.DisplayMessage(Messages.ClearForm);
                    return;
                }
                if (InventorySelectRow == null)
                {
                    _services.DisplayMessage(Messages.SelectFromInventory);
                    return;
                }
                if (InventoryDetailSelectedRow == null)
                {
                    _services.DisplayMessage(Messages.TheDamagingWasEmpty);
                    return;
                }
                using (var app = await _services.InitializeAsync())
                {
                    // Branch on display mode before dispatching.
                    Response response;
                    // PerItem sends the item and inventory with the new quantities and no
                    // InventoryDetailId. PerBatch nests an InventoryDetailId so that one batch row
                    // is targeted. Both take the quantities from EditSizingBox and
                    // EditSizingPiece.
                    if (IsPerItemMode)
                    {
                        var model = new InputModelV4
                        {
                            UserId = _currentUser.Id,
                            Note = Note,
                            Number = Number,
                            ItemId = InventoryDetailSelectedRow.Item.Item.Key,
                            InventoryId = InventoryDetailSelectedRow.Inventory.Key,
                            NewSizingPieceQuantity = EditSizingPiece,
                            NewSizingBoxQuantity = EditSizingBox,
                        };
                        response = await app.InventoryAdjustment.CreateV4Async(model);
                    }
                    else
                    {
                        InputModelV2 model = new InputModelV2
                        {
                            UserId = _currentUser.Id,
                            Note = Note,
                            Number = Number,
                            ItemDamageDetil = new InputModel
                            {
                                ItemId = InventoryDetailSelectedRow.Item.Item.Key,
                                InventoryId = InventoryDetailSelectedRow.Inventory.Key,
                                InventoryDetailId = InventoryDetailSelectedRow.InventoryDetailId,
                                SizingBoxQuantity = EditSizingBox,
                                SizingPieceQuantity = EditSizingPiece,
                            }
                        };
                        response = await app.InventoryAdjustment.CreateV2Async(model);
                    }
                    // The reply is shown whether it succeeded or not; on failure the form keeps
                    // its inputs, is not cleared and CreateComplete is not raised.
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                        return;
                    if (IsPrint)
                    {
                        // The report receives this view model and is opened before ClearAsync
                        // resets the form.
                        new InventoryAdjustmentReport(this).Show();
                    }
                    await ClearAsync();
                }
                // Reached only after a successful create; the early returns inside the try skip
                // this notification.
                OnCreateComplete();
            }
            catch (System.Exception e)
            {
                _services.LogError("InventoryAdjustment / CreatAsync ", null, e);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// Runs for both scheduled and immediate searches; the page reset comes first so that a new
        /// filter is never fetched at a later page.
        /// </summary>
        public async Task SearchItemAsync()
        {
            Pagination.ResetToFirstPage();
            await GetInventoryDetailsById();
        }

        private async Task FilterLockerAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    // The raw search text is sent; the results replace LockerRows and leave the
                    // current locker selection unchanged.
                    var response = await app.Item.FilterLockerAsync(LockerSeacrchValue);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    LockerRows.Replace(response.Model);
                }
            }
            catch (System.Exception e)
            {
                _services.LogError("Item / FilterLockerAsync ", null, e);
            }
        }
        public async Task ClearSearch()
        {
            // Cancel any pending pagination request and clear all searched inputs.
            Search.Invalidate();
            // Setting ItemName and LockerSeacrchValue to null avoids new work, because both
            // setters ignore blank values. The inventory, the show flags and the edit sizes are
            // kept.
            ItemName = null;
            IsExpiration = false;
            LockerSeacrchValue = null;
            LockerSelectedRow = null;
            Pagination.ResetToFirstPage();
            Pagination.UpdateTotal(0);
            // The grid is emptied without a fetch, so it stays empty until the next search.
            InventoryDetailGridRows.Clear();
            await Task.CompletedTask;
        }

        private async Task RemoveItemFromList()
        {
            if (InventoryAdjustmentDetailSelectedRow != null)
            {
                // Only the local adjustment-detail list changes; no service is called.
                InventoryAdjustmentDetailGridRows.Remove(InventoryAdjustmentDetailSelectedRow);
            }
            else
            {
                _services.DisplayMessage(Messages.SelectItem);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Used after a successful create and by NewCommand. It renews IdempotentId, resets the
        /// date to today and both edit sizes to 0, and then reloads the current page with the
        /// filters unchanged. Note, Number and the inventory selection are not reset.
        /// </summary>
        public async Task ClearAsync()
        {
            Search.Invalidate();
            IdempotentId = Guid.NewGuid();
            DateTime = DateTime.Now.Date;
            InventoryDetailRows = new List<InventoryDetailGridRowV3>();
            EditSizingBox = 0;
            EditSizingPiece = 0;
            await GetInventoryDetailsById();
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        private async Task GetLastItemDamageNumberAsync()
        {
            try
            {
                // Number is replaced only on a valid reply; a failed reply is shown and the number
                // is left as it was.
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.InventoryAdjustment.GetLastInventoryAdjustmentNumberAsync();
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    Number = response.Model;
                }
            }
            catch (System.Exception e)
            {
                _services.LogError("InventoryAdjustment / GetLastItemDamageNumberAsync ", null, e);
            }
        }
        /// <summary>
        /// Gates the create, detail fetch, search and remove commands.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.InventoryAdjustmentNew);
        public async Task UpdateExpirationDateAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    // The form's DateTime is used as the new expiration date for the selected
                    // detail row. With no row selected, the dereference throws and the catch only
                    // logs it.
                    var response = await app.Inventory.UpdateExpirationDateAsync(InventoryDetailSelectedRow.InventoryDetailId, DateTime);
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                    {
                        return;
                    }
                    // The row is updated locally only after the service accepts the change, so the
                    // grid keeps the old date when the reply is invalid.
                    InventoryDetailSelectedRow.ExpirationDate = DateTime;
                }
            }
            catch (System.Exception e)
            {
                _services.LogError("Inventory / UpdateExpirationDateAsync ", null, e);
            }
        }
        #endregion
    }
}
