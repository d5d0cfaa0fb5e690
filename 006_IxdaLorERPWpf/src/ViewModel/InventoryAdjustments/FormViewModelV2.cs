/*
 * Backs a WPF form that records one inventory adjustment for a single stock row. LoadAsync fills
 * the inventory list, adds an "all" entry keyed by Guid.Empty, selects it and sets the starting
 * number. GetInventoryDetails loads stock rows for the chosen locker and inventory into a cached
 * list and the shown grid. ItemName then filters that cache locally, and selecting a row copies
 * its box and piece quantities into editable fields. Create sends those fields with the note and
 * number, and IdempotentId ties each create request to one form state until ClearAsync replaces
 * it.
 */
using IxdaLor.ERP.Application.Contracts;
using InputModel = IxdaLor.ERP.Core.Models.ItemDamageDetils.InputModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Wpf.Localization.TranslationSource;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments
{
    public class FormViewModelV2 : NotifyPropertyChanged
    {
        #region Readonly and private

        /// <summary>
        /// Built from the window in the constructor; each operation opens its own disposable ERPApp
        /// through it.
        /// </summary>
        private ERPServices _services;
        private int _number;
        private string? note;
        private bool _isPrint;
        /// <summary>
        /// Starts as today at midnight, with no time part; ClearAsync resets it the same way.
        /// </summary>
        private DateTime _date = DateTime.Now.Date;
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private KeyValuePair _inventorySelectRow;
        private ObservableCollection<KeyValuePair> _inventoryRows = new();
        private ObservableCollection<InventoryDetailGridRowV2> _inventoryDetailGridRows = new();
        /// <summary>
        /// Unfiltered result of the last detail load. SearchInGrid filters this list, and
        /// InventoryDetailGridRows shows either all of it or a filtered subset.
        /// </summary>
        private IEnumerable<InventoryDetailGridRowV2> InventoryDetailRows = new List<InventoryDetailGridRowV2>();
        private ObservableCollection<ItemDamageDetailGridRow> _inventoryAdjustmentDetailGridRows = new ObservableCollection<ItemDamageDetailGridRow>();
        private InventoryDetailGridRowV2 _inventoryDetailSelectedRow;
        private ItemDamageDetailGridRow _inventoryAdjustmentDetailSelectedRow;
        private decimal _editSizingPiece;
        /// <summary>
        /// Starts at 1 here, but ClearAsync sets it to 0, and selecting a stock row overwrites it.
        /// </summary>
        private decimal _editSizingBox = 1;
        private string _itemName;
        private bool _isExpiration;
        private bool _isOneSize;
        private ObservableCollection<KeyValuePair> _lockerRows = new();
        private string? _LockerSeacrchValue;
        private KeyValuePair? _lockerSelectedRow;
        private bool _canExcute = true;


        #endregion Readonly and private

        #region Constructor

        /// <summary>
        /// Every command except New and ClearSearch uses CanCreate as its can-execute check, so a
        /// user without the CreateItemDamage permission can only reset the form.
        /// </summary>
        public FormViewModelV2(IWindow window)
        {
            _services = new ERPServices(window);

            NewCommand = new RelayCommand(async () => await ClearAsync(), () => true);
            CreateCommand = new RelayCommand(async () => await SafeCreateAsync(), CanCreate);
            GetInventoryDetails = new RelayCommand(async () => await GetInventoryDetailsById(), CanCreate);
            RemoveItemCommand = new RelayCommand(async () => await RemoveItemFromList(), CanCreate);
            SearchCommand = new RelayCommand(async () => await SearchInGrid(), CanCreate);
            ClearSearchCommand = new RelayCommand(async () => await ClearSearch(), () => true);
            // Gives the first create request a token; ClearAsync issues a new one after every
            // successful save.
            IdempotentId = Guid.NewGuid();
        }

        #endregion Constructor

        #region Command

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand GetInventoryDetails { get; }
        public RelayCommand RemoveItemCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        #endregion Command

        #region Method Public
        /// <summary>
        /// Must run before the form is used, because it supplies the inventory list and the number
        /// that later loads and creates send to the service. An invalid result is shown to the user
        /// and leaves both unchanged. Any exception is only logged.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync())
                {
                    var model = await app.InventoryAdjustment.PreloadAsync();
                    if (!model.IsValid)
                    {
                        _services.DisplayMessage(model);
                        return;
                    }

                    // The extra entry goes after the service's inventories, so it appears last in
                    // the list.
                    InventoryRows.Replace(model.Model.Inventorys);
                    InventoryRows.Add(new KeyValuePair
                    {
                        Key = Guid.Empty,
                        Value = Instance["FilterAllOption"]
                    });

                    // Selecting through the property also runs its setter, which empties the grid
                    // and the cached rows.
                    InventorySelectRow = InventoryRows.Where(i => i.Key == Guid.Empty).FirstOrDefault();
                    Number = model.Model.Namber;

                }
            }
            catch (Exception ex)
            {
                _services.LogError("InventoryAdjustments / FormViewModel / LoadAsync ", null, ex);
            }
        }

        #endregion Method Public

        #region Method Private

        /// <summary>
        /// Sends the selected locker key, the selected inventory key and the current Number, and
        /// either key may be null. On success the cache and the shown grid are both replaced, which
        /// drops any active name filter.
        /// </summary>
        private async Task GetInventoryDetailsById()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync())
                {
                    var model = await app.InventoryAdjustment.GetInventoryDetailsByInventoryIdV2(LockerSelectedRow?.Key, InventorySelectRow?.Key, Number, true);
                    if (!model.IsValid)
                    {
                        _services.DisplayMessage(model);
                        return;
                    }

                    InventoryDetailRows = model.Model.ToGridRowsV2();
                    InventoryDetailGridRows.Replace(InventoryDetailRows);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("InventoryAdjustment / GetInventoryDetailsById ", InventorySelectRow, ex);
            }
        }

        /// <summary>
        /// The token is read before the call, so the request keeps the value that was current when
        /// Create was pressed.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            var idempotentId = IdempotentId;

            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }

        /// <summary>
        /// If IdempotentId has changed since the request was queued, for example because ClearAsync
        /// ran, the request does nothing. Only InventoryDetailSelectedRow and the two edit fields
        /// go into the detail, so rows in InventoryAdjustmentDetailGridRows are not sent.
        /// </summary>
        private async Task CreateAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId)
            {
                return;

            }

            var model = new InputModelV2();
            try
            {
                // Cleared here and restored in finally, so every return path below, including the
                // early ones, sets it back to true.
                CanExcute = false;

                // A non-default Id means the form is already bound to a saved record, and the user
                // is told to clear the form first.
                if (Id != default)
                {
                    _services.DisplayMessage(Core.Resources.Messages.ClearForm);
                    return;
                }

                if (InventorySelectRow == null)
                {
                    _services.DisplayMessage(Core.Resources.Messages.SelectFromInventory);
                    return;
                }

                if (InventoryDetailSelectedRow == null)
                {
                    _services.DisplayMessage(Core.Resources.Messages.TheDamagingWasEmpty);
                    return;
                }

                model.UserId = _currentUser.Id;
                model.Note = Note;
                model.Number = Number;
                model.ItemDamageDetil = new InputModel()
                {
                    ItemId = InventoryDetailSelectedRow.Item.Item.Key,
                    InventoryId = InventoryDetailSelectedRow.Inventory.Key,
                    InventoryDetailId = InventoryDetailSelectedRow.InventoryDetailId,
                    SizingBoxQuantity = EditSizingBox,
                    SizingPieceQuantity = EditSizingPiece
                };

                using (ERPApp app = await _services.InitializeAsync())
                {
                    var result = await app.InventoryAdjustment.CreateV2Async(model);
                    // The result message is shown whether or not the save succeeded.
                    _services.DisplayMessage(result);
                    if (!result.IsValid) { return; }

                    if (IsPrint)
                    {
                        // The report gets this view model, so it reads the form's values before
                        // ClearAsync resets them.
                        new View.Item.Report.InventoryAdjustmentReport(this).Show();
                    }

                    // Issues a new IdempotentId and reloads the details, so the quantities just
                    // saved are not submitted again.
                    await ClearAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("InventoryAdjustment / CreatAsync ", model, ex);
                return;
            }
            finally { CanExcute = true; }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower on both sides. For example, "ab" matches an
        /// item named "CAB Box", any of its barcodes containing "ab", or an OrigenNumber containing
        /// it. Rows without Item are skipped. When the cache is empty the message is shown and the
        /// filter still runs on the empty list. A blank ItemName restores the full cache.
        /// </summary>
        public async Task SearchInGrid()
        {
            if (InventoryDetailRows.Count() < 1)
            {
                _services.DisplayMessage(Core.Resources.Messages.NoDataToSearch);
            }

            if (!string.IsNullOrWhiteSpace(ItemName))
            {
                var lowerCaseItemName = ItemName.ToLower();
                var filterdRows = InventoryDetailRows.Where(i =>
                {
                    return i.Item != null && ((i.Item.Item?.Value?.ToLower().Contains(lowerCaseItemName) == true)
                         || (i.Item.Barcodes?.Any(c => c?.ToLower().Contains(lowerCaseItemName) == true) == true)
                         || (i.Item.OrigenNumber?.ToLower().Contains(lowerCaseItemName) == true));
                });

                InventoryDetailGridRows.Replace(filterdRows);
                return;
            }

            InventoryDetailGridRows.Replace(InventoryDetailRows);
            // The method has nothing to await before here, so it finishes synchronously when
            // called from the ItemName setter.
            await Task.CompletedTask;
        }
        /// <summary>
        /// Replaces LockerRows with the lockers matching LockerSeacrchValue. Called from that
        /// property's setter without being awaited, so failures appear only through the message or
        /// the log.
        /// </summary>
        private async Task FilterLockerAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync())
                {
                    var model = await app.Item.FilterLockerAsync(LockerSeacrchValue);
                    if (!model.IsValid)
                    {
                        _services.DisplayMessage(model);
                        return;
                    }

                    LockerRows.Replace(model.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / FilterLockerAsync ", null, ex);
            }
        }

        /// <summary>
        /// Empties the shown grid but keeps InventoryDetailRows, so a later search with a blank
        /// name shows the cached rows again.
        /// </summary>
        public async Task ClearSearch()
        {
            ItemName = null;
            IsExpiration = false;
            LockerSeacrchValue = null;
            LockerSelectedRow = null;
            InventoryDetailGridRows.Clear();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Acts only on the local adjustment detail grid and makes no service call.
        /// </summary>
        private async Task RemoveItemFromList()
        {
            if (InventoryAdjustmentDetailSelectedRow != null)
            {
                InventoryAdjustmentDetailGridRows.Remove(InventoryAdjustmentDetailSelectedRow);
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectItem);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Does not change Number, Note, the inventory selection or the locker selection, so the
        /// reload uses the same filters as before.
        /// </summary>
        public async Task ClearAsync()
        {
            IdempotentId = Guid.NewGuid();
            Date = DateTime.Now.Date;
            InventoryDetailRows = new List<InventoryDetailGridRowV2>();
            EditSizingBox = 0;
            EditSizingPiece = 0;
            ItemName = null;
            await GetInventoryDetailsById();
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Sets Number to the value returned by the service. An invalid result leaves Number
        /// unchanged and shows the message.
        /// </summary>
        private async Task GetLastItemDamageNumberAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync())
                {
                    var model = await app.InventoryAdjustment.GetLastInventoryAdjustmentNumberAsync();

                    if (!model.IsValid)
                    {
                        _services.DisplayMessage(model);
                        return;
                    }

                    Number = model.Model;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("InventoryAdjustment / GetLastItemDamageNumberAsync ", null, ex);
            }
        }
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.CreateItemDamage);
        }
        /// <summary>
        /// Only this class replaces the value, in the constructor and in ClearAsync, so a create
        /// request queued before a reset is ignored.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        #endregion Method Private

        #region binding

        /// <summary>
        /// Default Guid means a new, unsaved form, and CreateAsync refuses to run for any other
        /// value.
        /// </summary>
        public Guid Id { get; set; }

        public ObservableCollection<InventoryDetailGridRowV2> InventoryDetailGridRows
        {
            get => _inventoryDetailGridRows;
            set
            {
                _inventoryDetailGridRows = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get => _inventoryRows;
            set
            {
                _inventoryRows = value;
                OnPropertyChange();
            }
        }

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange();
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange();
            }
        }

        public string? Note
        {
            get => note;
            set
            {
                note = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Changing the inventory empties both the shown grid and the cache, so rows from the
        /// previous inventory cannot be searched or selected. This happens even when the same value
        /// is set again.
        /// </summary>
        public KeyValuePair InventorySelectRow
        {
            get => _inventorySelectRow;
            set
            {
                _inventorySelectRow = value;
                OnPropertyChange();
                InventoryDetailGridRows.Clear();
                InventoryDetailRows = new List<InventoryDetailGridRowV2>();
            }
        }

        public ObservableCollection<ItemDamageDetailGridRow> InventoryAdjustmentDetailGridRows
        {
            get => _inventoryAdjustmentDetailGridRows;
            set
            {
                _inventoryAdjustmentDetailGridRows = value;
                OnPropertyChange();
            }
        }

        public bool IsPrint
        {
            get => _isPrint;
            set
            {
                _isPrint = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Copies the row's SizingBox and SizingPiece into the edit fields that CreateAsync sends.
        /// Setting null leaves the edit fields and IsOneSize as they were.
        /// </summary>
        public InventoryDetailGridRowV2 InventoryDetailSelectedRow
        {
            get => _inventoryDetailSelectedRow;
            set
            {
                _inventoryDetailSelectedRow = value;
                OnPropertyChange();
                if (InventoryDetailSelectedRow is not null)
                {
                    EditSizingBox = InventoryDetailSelectedRow.SizingBox;
                    EditSizingPiece = InventoryDetailSelectedRow.SizingPiece;
                    // A row with exactly one measure unit sets IsOneSize to true, and any other
                    // count sets it to false.
                    if (InventoryDetailSelectedRow.MeasureUnits.Count() == 1)
                    {
                        IsOneSize = true;
                        return;
                    }

                    IsOneSize = false;
                }
            }
        }

        /// <summary>
        /// Copies the row's IsOneSize flag to the form. Setting null leaves IsOneSize as it was.
        /// </summary>
        public ItemDamageDetailGridRow InventoryAdjustmentDetailSelectedRow
        {
            get => _inventoryAdjustmentDetailSelectedRow;
            set
            {
                _inventoryAdjustmentDetailSelectedRow = value;
                OnPropertyChange();

                if (InventoryAdjustmentDetailSelectedRow is not null)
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

        public decimal EditSizingPiece
        {
            get => _editSizingPiece;
            set
            {
                _editSizingPiece = value;
                OnPropertyChange();
            }
        }

        public decimal EditSizingBox
        {
            get => _editSizingBox;
            set
            {
                _editSizingBox = value;
                OnPropertyChange();
            }
        }

        public bool IsOneSize
        {
            get => _isOneSize;
            set
            {
                _isOneSize = value;
                OnPropertyChange();
            }
        }


        /// <summary>
        /// Every non-blank change filters the grid at once. Clearing the text does not re-run the
        /// search, so the grid stays filtered until Search is run or the details are reloaded.
        /// </summary>
        public string ItemName
        {
            get => _itemName;
            set
            {
                _itemName = value;
                OnPropertyChange();
                if (!string.IsNullOrWhiteSpace(ItemName))
                {
                    SearchInGrid().GetAwaiter();
                }
            }
        }

        public bool IsExpiration
        {
            get => _isExpiration;
            set
            {
                _isExpiration = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<KeyValuePair> LockerRows
        {
            get => _lockerRows;
            set
            {
                _lockerRows = value;
                OnPropertyChange();
            }
        }

        public KeyValuePair LockerSelectedRow
        {
            get => _lockerSelectedRow;
            set
            {
                _lockerSelectedRow = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// False while CreateAsync is running. The flag is only exposed for binding, and the
        /// commands' can-execute checks do not read it.
        /// </summary>
        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Setting the same value again does nothing. A non-blank new value queries lockers unless
        /// it equals the selected locker's Value, so writing the chosen locker's text back does not
        /// trigger another query.
        /// </summary>
        public string LockerSeacrchValue
        {
            get => _LockerSeacrchValue;
            set
            {
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange();
                    if (!string.IsNullOrWhiteSpace(LockerSeacrchValue))
                    {
                        if (LockerSelectedRow?.Value != value)
                        {
                            FilterLockerAsync().GetAwaiter();
                        }
                    }
                }
            }
        }
        #endregion binding
    }
}
