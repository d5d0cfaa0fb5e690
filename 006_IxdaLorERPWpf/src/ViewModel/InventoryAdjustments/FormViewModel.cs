/*
 * Drives a WPF form that records an inventory adjustment as a list of stock rows with corrected
 * quantities. LoadAsync fills the inventory picker and the starting number. Loading details for
 * the chosen inventory and locker keeps the full result in InventoryDetailRows, and the grid shows
 * a copy of it, filtered by ItemName. Selecting a stock row appends it to
 * InventoryAdjustmentDetailGridRows, where ChangeItemQuantity edits its quantities. Create sends
 * the rows as an ItemDamages input model, guarded by IdempotentId, then ClearAsync resets the form
 * and rotates that token. Each server call opens its own app scope from _services and disposes it
 * when the call ends.
 */
using IxdaLor.ERP.Core;
using Item = IxdaLor.ERP.Core.Entities.ItemComponent.Item;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.Extentions.ItemDamageDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments
{
    /// <summary>
    /// State is shared across commands and property setters, so several setters trigger work:
    /// selecting rows adds to the adjustment list, and typing in ItemName or LockerSeacrchValue
    /// runs searches.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built from the window and used for every app scope, message box, error log and error
        /// reset in this class.
        /// </summary>
        private ERPServices _services;

        /// <summary>
        /// Supplies the UserId stamped on created adjustments and the permission checked by
        /// CanCreate.
        /// </summary>
        public readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;

        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            NewCommand = new RelayCommand(() => ClearAsync(), () =>
            {
                return true;
            });
            // These four commands share CanCreate, so they are enabled only for users with the
            // InventoryAdjustment permission, while NewCommand and ClearSearchCommand are always
            // enabled.
            CreateCommand = new RelayCommand(() => SafeCreateAsync(), () => CanCreate());
            GetInventoryDetails = new RelayCommand(() => GetInventoryDetailsById(), () => CanCreate());
            RemoveItemCommand = new RelayCommand(() => RemoveItemFromList(), () => CanCreate());
            SearchCommand = new RelayCommand(() => SearchInGrid(), () => CanCreate());
            ClearSearchCommand = new RelayCommand(() => ClearSearch(), () => true);
            // First token for a create; ClearAsync replaces it after each successful create or new
            // form.
            IdempotentId = Guid.NewGuid();
        }

        public RelayCommand NewCommand { get; }

        public RelayCommand CreateCommand { get; }

        public RelayCommand GetInventoryDetails { get; }

        public RelayCommand RemoveItemCommand { get; }

        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }

        public Guid IdempotentId { get; private set; }

        /// <summary>
        /// CreateAsync refuses to run while this holds a non-default value; nothing in this class
        /// assigns it.
        /// </summary>
        public Guid Id { get; set; }

        #region Fields

        /// <summary>
        /// Starts at today's date with the time set to midnight; ClearAsync resets it the same way.
        /// </summary>
        private DateTime _date = DateTime.Now.Date;

        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _inventoryRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();

        private ObservableCollection<IxdaLor.ERP.Wpf.ViewModel.ItemDamages.InventoryDetailGridRow> _inventoryDetailGridRows = new();

        /// <summary>
        /// Unfiltered copy of the last loaded stock rows; SearchInGrid always filters from this
        /// list, never from the grid.
        /// </summary>
        private IEnumerable<InventoryDetailGridRow> InventoryDetailRows = new List<InventoryDetailGridRow>();

        private ObservableCollection<IxdaLor.ERP.Wpf.ViewModel.ItemDamages.ItemDamageDetailGridRow> _inventoryAdjustmentDetailGridRows = new();

        private ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _lockerRows = new ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();

        private int _number;

        private string note;

        /// <summary>
        /// Starts true; CreateAsync holds it false while a create is running.
        /// </summary>
        private bool _canExcute = true;

        private bool _isPrint;

        private IxdaLor.ERP.Core.Shared.KeyValuePair _inventorySelectRow;

        private InventoryDetailGridRow _inventoryDetailSelectedRow;

        private ItemDamageDetailGridRow _inventoryAdjustmentDetailSelectedRow;

        private decimal _editSizingPiece;

        private decimal _editSizingBox;

        private string _itemName;

        private bool _isExpiration;

        private bool _isOneSize;

        private string _LockerSeacrchValue;

        private IxdaLor.ERP.Core.Shared.KeyValuePair _lockerSelectedRow;

        #endregion Fields

        #region Properties

        public ObservableCollection<InventoryDetailGridRow> InventoryDetailGridRows
        {
            get { return _inventoryDetailGridRows; }
            set { _inventoryDetailGridRows = value; OnPropertyChange(this, nameof(InventoryDetailGridRows)); }
        }

        public ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> InventoryRows
        {
            get { return _inventoryRows; }
            set { _inventoryRows = value; OnPropertyChange(this, nameof(InventoryRows)); }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; OnPropertyChange(this, nameof(Number)); }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChange(this, nameof(Date)); }
        }

        public string Note
        {
            get { return note; }
            set { note = value; OnPropertyChange(this, nameof(Note)); }
        }

        public IxdaLor.ERP.Core.Shared.KeyValuePair InventorySelectRow
        {
            get { return _inventorySelectRow; }
            // Changing the inventory empties both the shown rows and the cached set, so no stock
            // from the previous inventory stays listed until details are fetched again.
            set { _inventorySelectRow = value; OnPropertyChange(this, nameof(InventorySelectRow)); InventoryDetailGridRows.Clear(); InventoryDetailRows = new List<InventoryDetailGridRow>(); }
        }

        public ObservableCollection<ItemDamageDetailGridRow> InventoryAdjustmentDetailGridRows
        {
            get { return _inventoryAdjustmentDetailGridRows; }
            set { _inventoryAdjustmentDetailGridRows = value; OnPropertyChange(this, nameof(InventoryAdjustmentDetailGridRows)); }
        }

        public bool IsPrint
        {
            get { return _isPrint; }
            set { _isPrint = value; OnPropertyChange(this, nameof(IsPrint)); }
        }

        public InventoryDetailGridRow InventoryDetailSelectedRow
        {
            get { return _inventoryDetailSelectedRow; }
            set
            {
                _inventoryDetailSelectedRow = value;
                OnPropertyChange(this, nameof(InventoryDetailSelectedRow));
                if (InventoryDetailSelectedRow != null)
                {
                    // The returned task is not awaited; AddItemsToDamage does its work before its
                    // only await, so the row is added before the setter returns.
                    AddItemsToDamage().GetAwaiter();
                }
            }
        }

        public ItemDamageDetailGridRow InventoryAdjustmentDetailSelectedRow
        {
            get { return _inventoryAdjustmentDetailSelectedRow; }
            set
            {
                _inventoryAdjustmentDetailSelectedRow = value; OnPropertyChange(this, nameof(InventoryAdjustmentDetailSelectedRow));
                if (InventoryAdjustmentDetailSelectedRow != null)
                {
                    // Copies the selected adjustment row's flag into the form; when the selection
                    // becomes null, IsOneSize keeps its last value.
                    if (InventoryAdjustmentDetailSelectedRow.IsOneSize)
                    {
                        IsOneSize = true;
                    }
                    else IsOneSize = false;
                }
            }
        }

        public decimal EditSizingPiece
        {
            get { return _editSizingPiece; }
            set { _editSizingPiece = value; OnPropertyChange(this, nameof(EditSizingPiece)); }
        }

        public decimal EditSizingBox
        {
            get { return _editSizingBox; }
            set { _editSizingBox = value; OnPropertyChange(this, nameof(EditSizingBox)); }
        }

        public bool IsOneSize
        {
            get { return _isOneSize; }
            set { _isOneSize = value; OnPropertyChange(this, nameof(IsOneSize)); }
        }

        public string ItemName
        {
            get { return _itemName; }
            // Every change re-filters the grid at once, and setting null or whitespace restores
            // the full cached set.
            set { _itemName = value; OnPropertyChange(this, nameof(ItemName)); SearchInGrid().GetAwaiter(); }
        }

        public bool IsExpiration
        {
            get { return _isExpiration; }
            set { _isExpiration = value; OnPropertyChange(this, nameof(IsExpiration)); }
        }

        public ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> LockerRows
        {
            get { return _lockerRows; }
            set { _lockerRows = value; OnPropertyChange(this, nameof(LockerRows)); }
        }

        public IxdaLor.ERP.Core.Shared.KeyValuePair LockerSelectedRow
        {
            get { return _lockerSelectedRow; }
            set { _lockerSelectedRow = value; OnPropertyChange(this, nameof(LockerSelectedRow)); }
        }

        public bool CanExcute
        {
            get { return _canExcute; }
            set { _canExcute = value; OnPropertyChange(this, nameof(CanExcute)); }
        }

        public string LockerSeacrchValue
        {
            get { return _LockerSeacrchValue; }
            set
            {
                // Only real changes are handled. The server filter runs only for non-blank text
                // that differs from the selected locker's Value, so putting a chosen locker's text
                // in the box does not query again. Blank text is stored, but LockerRows is left as
                // it was.
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value; OnPropertyChange(this, nameof(LockerSeacrchValue));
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

        #endregion Properties

        #region Methods

        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.InventoryAdjustment.PreloadAsync(false);

                    if (!result.IsValid) { _services.DisplayMessage(result); return; }

                    // Server inventories come first, then an extra "all" entry keyed Guid.Empty is
                    // appended.
                    InventoryRows.Replace(result.Model.Inventorys);

                    InventoryRows.Add(new IxdaLor.ERP.Core.Shared.KeyValuePair { Key = Guid.Empty, Value = TranslationSource.Instance["InventoryFilterAll"] });

                    // The Guid.Empty key locates the appended entry, and selecting it through the
                    // setter also clears any loaded detail rows.
                    InventorySelectRow = InventoryRows
                        .Where(i => i.Key == Guid.Empty)
                        .FirstOrDefault();

                    // Preload supplies the starting adjustment number together with the
                    // inventories.
                    Number = result.Model.Namber;
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"{nameof(InventoryAdjustments)} / {nameof(FormViewModel)} / {nameof(LoadAsync)} ", null, ex);
            }
        }

        private async Task GetInventoryDetailsById()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    // Either key is null when nothing is selected in that picker, and it is passed
                    // on as null.
                    var result = await app.InventoryAdjustment.GetInventoryDetailsByInventoryId(LockerSelectedRow?.Key, InventorySelectRow?.Key);

                    if (!result.IsValid) { _services.DisplayMessage(result); return; }

                    // The full result is cached for searching, and the grid shows it unfiltered,
                    // so any text already in ItemName is not reapplied until ItemName changes.
                    InventoryDetailRows = result.Model.ToGridRows();

                    InventoryDetailGridRows.Replace(InventoryDetailRows);
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"{nameof(InventoryAdjustments)} / {nameof(GetInventoryDetailsById)} ", InventorySelectRow, ex);
            }
        }

        private async Task SafeCreateAsync()
        {
            // The token is read at click time and handed through SafeExcuteAsync to CreateAsync.
            var idempotentId = IdempotentId;

            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }

        private async Task CreateAsync(Guid idempotentId)

        {
            // If the form was cleared after the click, the token no longer matches and the stale
            // create is dropped.
            if (idempotentId != IdempotentId) return;

            var model = new Core.Models.ItemDamages.InputModel();

            try
            {
                // The finally block sets this back to true on every exit, including the early
                // returns for validation.
                CanExcute = false;

                // Checks run in order: a form showing an existing record, then a missing
                // inventory, then an empty adjustment list; only the first failure is reported.
                if (Id != default) { _services.DisplayMessage(Messages.ClearForm); return; }

                if (InventorySelectRow == null){ _services.DisplayMessage(Messages.SelectFromInventory); return; }

                if (InventoryAdjustmentDetailGridRows.Count() < 1) { _services.DisplayMessage(Messages.TheDamagingWasEmpty); return; }

                model.UserId = _currentUser.Id;
                model.Date = Date;
                model.Note = Note;
                model.Number = Number;
                // Each adjustment grid row is converted to a detail of the ItemDamages input
                // model.
                model.ItemDamageDetils = InventoryAdjustmentDetailGridRows.ToModelItemDamages();

                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.InventoryAdjustment.CreateAsync(model);

                    // The result message is shown for success and for failure alike.
                    _services.DisplayMessage(result);

                    if (!result.IsValid) return;

                    if (IsPrint)
                    {
                        // The report receives this view model itself, and ClearAsync runs as soon
                        // as Show returns.
                        new InventoryAdjustmentReport(this).Show();
                    }

                    // Clearing rotates IdempotentId, so a second create carrying the old token
                    // stops at the check above.
                    await ClearAsync();

                }
            }
            catch (Exception ex)
            {
                // The model is logged with whatever fields were filled before the failure.
                _services.LogError($"{nameof(InventoryAdjustments)} / CreatAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        private async Task AddItemsToDamage()
        {
            foreach (var row in InventoryAdjustmentDetailGridRows)
            {
                // A duplicate is the same item key on the same inventory detail row, so the same
                // item from a different InventoryDetailId is added as a separate line.
                if (row.Item.Key == InventoryDetailSelectedRow.Item.Key && row.InventoryDetailId == InventoryDetailSelectedRow.InventoryDetailId)
                {
                    _services.DisplayMessage(Messages.ItemIsExist); return;
                }
            }

            // The new line starts with the stock row's current box and piece quantities, which the
            // user then edits.
            InventoryAdjustmentDetailGridRows.Add
                (new ItemDamageDetailGridRow
                {
                    Item = InventoryDetailSelectedRow.Item,
                    MeasureUnits = InventoryDetailSelectedRow.MeasureUnits,
                    SizingBox = InventoryDetailSelectedRow.SizingBox,
                    SizingPiece = InventoryDetailSelectedRow.SizingPiece,
                    Inventory = InventoryDetailSelectedRow.Inventory,
                    InventoryDetailId = InventoryDetailSelectedRow.InventoryDetailId,
                    IsOneSize = InventoryDetailSelectedRow.MeasureUnits.Count() == 1,
                });
            await Task.CompletedTask;
        }

        private async Task RemoveItemFromList()
        {
            if (InventoryAdjustmentDetailSelectedRow != null)
            {
                InventoryAdjustmentDetailGridRows.Remove(InventoryAdjustmentDetailSelectedRow);
            }
            else
            {
                _services.DisplayMessage(Messages.SelectItem);
            }
            await Task.CompletedTask;
        }

        public async Task<bool> ChangeItemQuantity()
        {
            // Without a selected adjustment row nothing is changed, and false tells the caller the
            // edit failed.
            if (InventoryAdjustmentDetailSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return false;
            }
            var rowsSizingPiece = InventoryDetailGridRows
                .Where(id => id.InventoryDetailId == InventoryAdjustmentDetailSelectedRow.InventoryDetailId)
                .FirstOrDefault()
                ?.SizingPiece;

            var rowsSizingBox = InventoryDetailGridRows
                .Where(id => id.InventoryDetailId == InventoryAdjustmentDetailSelectedRow.InventoryDetailId)
                .FirstOrDefault()
                ?.SizingBox;

            // Rejected when either quantity is negative; zero in both is a valid count that sets
            // the stock to zero.
            if (EditSizingPiece < 0 || EditSizingBox < 0)
            {
                _services.DisplayMessage(Messages.OneOfEditQuantityMostBeMoreThanZero); return false;
            }

            // Both quantities are written straight to the selected row, which is the same object
            // held in InventoryAdjustmentDetailGridRows.
            InventoryAdjustmentDetailSelectedRow.SizingPiece = EditSizingPiece;
            InventoryAdjustmentDetailSelectedRow.SizingBox = EditSizingBox;

            await Task.CompletedTask;

            return true;
        }

        public async Task SearchInGrid()
        {
            // The message is shown, but the method carries on, so an empty cache still leaves the
            // grid empty.
            if (InventoryDetailRows.Count() < 1)
            {
                _services.DisplayMessage(Messages.NoDataToSearch);
            }

            if (!string.IsNullOrWhiteSpace(ItemName))
            {
                // The match is a case-insensitive substring test: "mil" matches an item named
                // "Milk Powder".
                var itemNameRows = InventoryDetailRows.Where(i => i.Item.Value.ToLower().Contains(ItemName.ToLower())).ToList();

                InventoryDetailGridRows.Replace(itemNameRows);
            }
            else
            {
                InventoryDetailGridRows.Replace(InventoryDetailRows);
            }

            await Task.CompletedTask;
        }

        private async Task FilterLockerAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    // The server filters lockers by the typed text, and the result replaces the
                    // whole LockerRows list.
                    var result = await app.Item.FilterLockerAsync(LockerSeacrchValue);
                    if (!result.IsValid) { _services.DisplayMessage(result); return; }

                    LockerRows.Replace(result.Model);
                }
            }
            catch (Exception ex)
            {
                // Item here is the type alias declared at the top, so the log prefix reads "Item".
                _services.LogError($"{nameof(Item)} / {nameof(FilterLockerAsync)} ", null, ex);
            }
        }

        public async Task ClearSearch()
        {
            // Setting ItemName to null first refills the grid from the cache, and the final Clear
            // then empties it. The cached rows and the chosen inventory are kept, so a later
            // search shows rows again without a reload.
            ItemName = null; IsExpiration = false; LockerSeacrchValue = null; LockerSelectedRow = null; InventoryDetailGridRows.Clear();
            await Task.CompletedTask;
        }

        public async Task ClearAsync()
        {
            // A fresh token comes first, so any create still queued with the old token is ignored.
            IdempotentId = Guid.NewGuid();
            Date = DateTime.Now.Date;
            InventoryDetailGridRows.Clear();
            InventoryAdjustmentDetailGridRows.Clear();
            InventoryDetailRows = new List<InventoryDetailGridRow>();
            Note = null;
            _services.ClearErrors();
            // The next number comes from the server. If that call fails, a message is shown and
            // Number keeps its previous value.
            await GetLastItemDamageNumberAsync();
            await Task.CompletedTask;
        }

        private async Task GetLastItemDamageNumberAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.InventoryAdjustment.GetLastInventoryAdjustmentNumberAsync();
                    if (!result.IsValid) { _services.DisplayMessage(result); return; }

                    Number = result.Model;
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"{nameof(InventoryAdjustments)} / {nameof(GetLastItemDamageNumberAsync)} ", null, ex);
            }
        }
        /// <summary>
        /// This permission check decides whether the create, load-details, remove and search
        /// commands can run.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.InventoryAdjustment);

        #endregion Methods
    }
}
