/*
 * Backs a form that moves stock from one inventory to another. The user picks a source and a
 * destination, and the source's stock rows load into a searchable grid. Selecting a source row
 * copies it into the destination grid, where its quantities can be lowered or the row removed.
 * Each inventory list hides whichever inventory is selected on the other side, so a choice on one
 * side is not offered on the other. Both lists and the number stay empty until LoadAsync runs.
 * Saving is keyed by a guid that ClearAsync renews, and clearing also restores hidden inventories
 * and refreshes the number.
 */
using MahApps.Metro.Controls;
using PreloadModel = IxdaLor.ERP.Core.Models.InventoryMovements.PreloadModel;
using OutputModel = IxdaLor.ERP.Core.Models.InventoryMovements.OutputModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.InventoryMovementDetails;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using System.Collections.ObjectModel;
using System.Windows;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryMovements
{
    public class FormViewModel :TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// Created for the window in the constructor. Every server call opens a fresh ERPApp from
        /// it inside a using block, and it also shows messages and logs errors.
        /// </summary>
        private ERPServices _services;
        /// <summary>
        /// Supplies the user id saved with each movement and the permission that CanCreate checks.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Selections in the two inventory lists. Each setter keeps the chosen inventory out of the
        /// opposite list.
        /// </summary>
        private KeyValuePair? _fromInventorySelectRow;
        private KeyValuePair? _toInventorySelectRow;
        /// <summary>
        /// Defaults to today with no time part, and ClearAsync resets it the same way.
        /// </summary>
        private DateTime _date = DateTime.Now.Date;
        private ObservableCollection<KeyValuePair> _fromInventoryRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _toInventoryRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<InventoryMovementDetailGridRow> _fromInventoryMovementDetailRows = new ObservableCollection<InventoryMovementDetailGridRow>();
        private ObservableCollection<InventoryMovementDetailGridRow> _toInventoryMovementDetailRows = new ObservableCollection<InventoryMovementDetailGridRow>();
        /// <summary>
        /// Unfiltered rows of the selected source inventory. SearchItem filters from it and
        /// ChangeItemQuantity reads the available quantities from it. It is replaced on each load
        /// and emptied by ClearAsync.
        /// </summary>
        private IEnumerable<InventoryMovementDetailGridRow> _fromInventoryMovementDetailRowsAll = new List<InventoryMovementDetailGridRow>();
        private string _note;
        private InventoryMovementDetailGridRow? _fromInventoryMovementDetailSelected;
        private InventoryMovementDetailGridRow? _toInventoryMovementDetailSelected;
        /// <summary>
        /// Quantities typed for the selected destination row. They take effect only when
        /// ChangeItemQuantity accepts them.
        /// </summary>
        private decimal _editSizingPiece;
        private decimal _editSizingBox;
        private bool _isPrint;
        private int _number;
        private string _itemName;

        /// <summary>
        /// Raised after a row is copied into the destination grid, with null event args. It starts
        /// with an empty handler, so it always has a subscriber.
        /// </summary>
        public event EventHandler OnItemAdded = (a, b) => { };
        private bool _hasTwoSizes = true;

        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            // NewCommand runs ClearAsync and is always enabled. The other three commands depend on
            // CanCreate.
            NewCommand = new TalroNex.MVVM.ViewModel.RelayCommand(ClearAsync, () => true);
            CreateCommand = new TalroNex.MVVM.ViewModel.RelayCommand(SafeCreateAsync, CanCreate);
            GetInventoryDetails = new TalroNex.MVVM.ViewModel.RelayCommand(GetInventoryDetailsById, CanCreate);
            RemoveItemCommand = new TalroNex.MVVM.ViewModel.RelayCommand(RemoveItemFromList, CanCreate);
            // Key for the first save. CreateAsync only proceeds while the key it was started with
            // is still current.
            IdempotentId = Guid.NewGuid();
        }

        #region Properties  
        public TalroNex.MVVM.ViewModel.RelayCommand NewCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand CreateCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand GetInventoryDetails { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand RemoveItemCommand { get; }

        public Guid IdempotentId { get; private set; }

        /// <summary>
        /// Any non-default value makes CreateAsync refuse to save and ask for the form to be
        /// cleared.
        /// </summary>
        public Guid Id { get; set; }

        public KeyValuePair? FromInventorySelectRow
        {
            get
            {
                return _fromInventorySelectRow;
            }
            set
            {
                _fromInventorySelectRow = value;
                OnPropertyChange(this, nameof(FromInventorySelectRow));
                // A new source invalidates both grids before its details arrive, including rows
                // already chosen for the destination.
                FromInventoryMovementDetailRows.Clear();
                ToInventoryMovementDetailRows.Clear();

                if (FromInventorySelectRow != null)
                {
                    // Each list hides at most the one inventory selected on the other side. The
                    // single entry in FromInventoryRows but not in ToInventoryRows is therefore
                    // the previous source, and it is put back before the new source is hidden. For
                    // example, with {A,B,C}, choosing A leaves To as {B,C}; switching to B re-adds
                    // A, then removes B, giving {C,A}.
                    var filter = FromInventoryRows.Except(ToInventoryRows).SingleOrDefault();
                    if (filter != null)
                    {
                        ToInventoryRows.Add(filter);
                    }

                    if (FromInventorySelectRow != null) { ToInventoryRows.Remove(FromInventorySelectRow); }
                    else { ToInventoryRows.Add(FromInventorySelectRow); }

                    // Started without awaiting, so the setter returns before the details arrive.
                    // GetInventoryDetailsById drops its result if the source changes again
                    // meanwhile.
                    GetInventoryDetailsById().GetAwaiter();
                }
            }
        }

        public KeyValuePair? ToInventorySelectRow
        {
            get
            {
                return _toInventorySelectRow;
            }
            set
            {
                _toInventorySelectRow = value;
                OnPropertyChange(this, nameof(ToInventorySelectRow));

                if (ToInventorySelectRow != null)
                {
                    // Mirrors the source setter: it restores the previous destination to
                    // FromInventoryRows and hides the new one. Unlike the source, choosing a
                    // destination leaves both grids untouched.
                    var filter = ToInventoryRows.Except(FromInventoryRows).SingleOrDefault();
                    if (filter != null)
                    {
                        FromInventoryRows.Add(filter);
                    }

                    if (ToInventorySelectRow != null) { FromInventoryRows.Remove(ToInventorySelectRow); }
                    else { FromInventoryRows.Add(ToInventorySelectRow); }
                }
            }
        }

        public ObservableCollection<KeyValuePair> FromInventoryRows
        {
            get
            {
                return _fromInventoryRows;
            }
            set
            {
                _fromInventoryRows = value;
                OnPropertyChange(this, nameof(FromInventoryRows));
            }
        }

        public ObservableCollection<KeyValuePair> ToInventoryRows
        {
            get
            {
                return _toInventoryRows;
            }
            set
            {
                _toInventoryRows = value;
                OnPropertyChange(this, nameof(ToInventoryRows));
            }
        }

        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
                OnPropertyChange(this, nameof(Date));
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                OnPropertyChange(this, nameof(Note));
            }
        }

        public bool IsPrint
        {
            get
            {
                return _isPrint;
            }
            set
            {
                _isPrint = value;
                OnPropertyChange(this, nameof(IsPrint));
            }
        }

        public ObservableCollection<InventoryMovementDetailGridRow> FromInventoryMovementDetailRows
        {
            get
            {
                return _fromInventoryMovementDetailRows;
            }
            set
            {
                _fromInventoryMovementDetailRows = value;
                OnPropertyChange(this, nameof(FromInventoryMovementDetailRows));
            }
        }

        /// <summary>
        /// Item Name of search text box
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value; OnPropertyChange(this, nameof(ItemName));
                // Each change of the search text refilters the source grid at once.
                SearchItem();
            }
        }

        public InventoryMovementDetailGridRow? FromInventoryMovementDetailSelected
        {
            get
            {
                return _fromInventoryMovementDetailSelected;
            }
            set
            {
                _fromInventoryMovementDetailSelected = value;
                OnPropertyChange(this, nameof(FromInventoryMovementDetailSelected));

                if (FromInventoryMovementDetailSelected != null)
                {
                    // AddItemsToInventory has no pending await, so it runs to completion inside
                    // this setter.
                    AddItemsToInventory().GetAwaiter();
                }
            }
        }
        public ObservableCollection<InventoryMovementDetailGridRow> ToInventoryMovementDetailRows
        {
            get
            {
                return _toInventoryMovementDetailRows;
            }
            set
            {
                _toInventoryMovementDetailRows = value;
                OnPropertyChange(this, nameof(ToInventoryMovementDetailRows));
            }
        }

        public InventoryMovementDetailGridRow? ToInventoryMovementDetailSelected
        {
            get
            {
                return _toInventoryMovementDetailSelected;
            }
            set
            {
                _toInventoryMovementDetailSelected = value;
                OnPropertyChange(this, nameof(ToInventoryMovementDetailSelected));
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

        public bool HasTwoSizes
        {
            get { return _hasTwoSizes; }
            set { _hasTwoSizes = value; OnPropertyChange(this, nameof(HasTwoSizes)); }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }
        #endregion
        #region Methods
        public async Task LoadAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync()!)
                {
                    Response<PreloadModel> response = await app.InventoryMovement.PreloadAsync();
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    // Both lists start from the same preload result, and the selection setters
                    // then hide entries from each.
                    FromInventoryRows.Replace(response.Model.Inventorys);
                    ToInventoryRows.Replace(response.Model.Inventorys);
                    // ClearAsync later refreshes Number through
                    // GetLastInventoryMovementNumberAsync.
                    Number = response.Model.Namber;
                }
            }
            catch (Exception e) { _services.LogError("InventoryMovement / LoadAsync ", " LoadAsync ", e); }
        }
        #endregion

        #region method
        private async Task SafeCreateAsync()
        {
            // The key is captured before the call, so a save started under an old key can be
            // recognised after ClearAsync has renewed it.
            Guid ledgerIdempotentId = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, ledgerIdempotentId);
        }

        private async Task CreateAsync(Guid idempotentId)
        {
            // A key that no longer matches means the form was cleared since this call started, so
            // nothing is sent again.
            if (idempotentId != IdempotentId) return;
            if (Id != default)
            {
                _services.DisplayMessage(Core.Resources.Messages.ClearForm);
                return;
            }

            #region check Error
            if (FromInventorySelectRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectFromInventory);
                return;
            }

            if (ToInventorySelectRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectToInventory);
                return;
            }

            // Only destination rows are sent, and an empty destination grid blocks the save.
            if (ToInventoryMovementDetailRows.Count() < 1)
            {
                _services.DisplayMessage(Core.Resources.Messages.TheMovementWasEmpty);
                return;
            }
            #endregion

            // Inventory ids come from the selected keys and the user from the shared current user.
            // The details come from the destination rows, including any edited quantities.
            InputModel model = new InputModel()
            {
                FromInventoryId = FromInventorySelectRow.Key,
                ToInventoryId = ToInventorySelectRow.Key,
                UserId = _currentUser.Id,
                Date = Date,
                Note = Note,
                Number = Number,
                InventoryMovementDetails = ToInventoryMovementDetailRows.ToModelInvoces()
            };
            try
            {
                using (ERPApp app = await _services.InitializeAsync()!)
                {
                    Response<OutputModel> response = await app.InventoryMovement.CreateAsync(model);
                    // The response is shown whether or not it is valid. Only a valid one goes on
                    // to printing and clearing.
                    _services.DisplayMessage(response);
                    if (!response.IsValid) { return; }

                    if (IsPrint)
                    {
                        // The report receives this view model itself.
                        var window = new InventoryMovementReport(this);
                        window.Show();
                    }

                    // Clearing renews IdempotentId, so a repeated save carrying the old key stops
                    // at the first check.
                    await ClearAsync();
                }
            }
            catch (Exception exp) { _services.LogError("InventoryMovement / CreatAsync ", model, exp); }
        }

        public async Task ClearAsync()
        {
            // A new key marks a new document, and any save still holding the previous key is
            // ignored by CreateAsync.
            IdempotentId = Guid.NewGuid();

            // Setting the source to null clears both grids through its setter but skips restoring
            // the lists; that is done below.
            FromInventorySelectRow = null;
            ToInventorySelectRow = null;
            Date = DateTime.Now.Date;
            FromInventoryMovementDetailRows.Clear();
            ToInventoryMovementDetailRows.Clear();
            // Emptied so SearchItem returns early and does not refill the source grid with
            // the old warehouse's items while ItemName is reset.
            _fromInventoryMovementDetailRowsAll = new List<InventoryMovementDetailGridRow>();
            ItemName = null;
            Note = null;

            // Puts back the inventories hidden by the two selection setters: the previous source
            // into ToInventoryRows and the previous destination into FromInventoryRows.
            var rightList = FromInventoryRows.Except(ToInventoryRows).SingleOrDefault();
            if (rightList != null)
            {
                ToInventoryRows.Add(rightList);
            }

            var leftList = ToInventoryRows.Except(FromInventoryRows).SingleOrDefault();
            if (leftList != null)
            {
                FromInventoryRows.Add(leftList);
            }

            await GetLastInventoryMovementNumberAsync();

            _services.ClearErrors();
            await Task.CompletedTask;
        }

        private async Task GetInventoryDetailsById()
        {
            // The GetInventoryDetails command can reach this method with no source chosen.
            if (FromInventorySelectRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectInventory);
                return;
            }

            try
            {
                using (ERPApp app = await _services.InitializeAsync()!)
                {
                    var selectedInventory = FromInventorySelectRow;
                    Response<IEnumerable<CustomOutputModel>> result = await app.InventoryMovement.GetInventoryDetailsByInventoryId(selectedInventory.Key);
                    // The source may change while the request is in flight. If the selected object
                    // is no longer the one captured above, the result belongs to an old selection
                    // and is dropped, so it cannot overwrite the newer grid.
                    if (!ReferenceEquals(selectedInventory, FromInventorySelectRow)) { return; }
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        return;
                    }
                    // Keeps the full list for searching and shows it as well; SearchItem then
                    // applies any search text already typed.
                    var rows = result.Model.ToGridRows();
                    _fromInventoryMovementDetailRowsAll = rows;
                    FromInventoryMovementDetailRows.Replace(rows);
                    SearchItem();
                }
            }
            catch (Exception ex)
            {
                // The log records the selection current at the time of failure.
                _services.LogError("InventoryMovement / GetInventoryDetailsById ", FromInventorySelectRow, ex);
            }
        }

        private void SearchItem()
        {
            // With no loaded rows there is nothing to filter, and the grid is left unchanged.
            if (_fromInventoryMovementDetailRowsAll == null || !_fromInventoryMovementDetailRowsAll.Any()) { return; }
            if (string.IsNullOrWhiteSpace(ItemName))
            {
                FromInventoryMovementDetailRows.Replace(_fromInventoryMovementDetailRowsAll);
                return;
            }
            // Matching is trimmed and case-insensitive, on the item name or on any non-blank unit
            // barcode. For example, " cab " becomes "cab" and matches an item named "Cable" or a
            // barcode "XCAB01".
            var lowerCaseItemName = ItemName.Trim().ToLower();
            var r = _fromInventoryMovementDetailRowsAll.Where(i => i.Item?.Value?.Trim().ToLower().Contains(lowerCaseItemName) == true || i.MeasureUnits.Any(u => !string.IsNullOrWhiteSpace(u.Barcode) && u.Barcode.Trim().ToLower().Contains(lowerCaseItemName))).ToList();
            FromInventoryMovementDetailRows.Replace(r);

        }

        private async Task AddItemsToInventory()
        {
            // A source row can be added only once. A destination row with the same item key and
            // inventory detail id counts as a duplicate.
            foreach (var ToInventoryRows in ToInventoryMovementDetailRows)
            {
                if (ToInventoryRows.Item!.Key == FromInventoryMovementDetailSelected.Item!.Key && ToInventoryRows.InventoryDetailId == FromInventoryMovementDetailSelected.InventoryDetailId)
                {
                    _services.DisplayMessage(Core.Resources.Messages.ItemIsExist);
                    return;
                }
            }

            // A new row object is built, so later quantity edits on the destination leave the
            // source row alone. It starts with the source's full quantities, and Item and
            // MeasureUnits are assigned as they are, not rebuilt.
            var added = new InventoryMovementDetailGridRow()
            {
                Id = FromInventoryMovementDetailSelected.Id,
                Item = FromInventoryMovementDetailSelected.Item,
                MeasureUnits = FromInventoryMovementDetailSelected!.MeasureUnits,
                SizingBox = FromInventoryMovementDetailSelected.SizingBox,
                SizingPiece = FromInventoryMovementDetailSelected.SizingPiece,
                InventoryDetailId = FromInventoryMovementDetailSelected.InventoryDetailId
            };
            ToInventoryMovementDetailRows.Add(added);

            // Selecting the new row makes it the target of ChangeItemQuantity and
            // RemoveItemFromList.
            ToInventoryMovementDetailSelected = added;
            OnItemAdded?.Invoke(this, null);

            await Task.CompletedTask;
        }

        private async Task GetLastInventoryMovementNumberAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync()!)
                {
                    Response<int> response = await app.InventoryMovement.GetLastInventoryMovementNumberAsync();
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    // Number changes only on a valid response. Failures leave the previous value
                    // in place.
                    Number = response.Model;
                }
            }
            catch (Exception e)
            {
                _services.LogError("InventoryMovements / GetLastInventoryMovementNumberAsync ", null, e);
            }
        }

        /// <summary>
        /// Applies EditSizingPiece and EditSizingBox to the selected destination row and returns
        /// true only when both are accepted. On any rejection it shows a message, returns false and
        /// leaves the row unchanged.
        /// </summary>
        public async Task<bool> ChangeItemQuantity()
        {
            if (ToInventoryMovementDetailSelected == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectItem);
                return false;
            }
            // Limits come from the unfiltered source rows matched by inventory detail id, so the
            // search filter does not affect them. If the source was reloaded and the row is gone,
            // the edit is refused.
            var inventoryMovementDetailGridRows = _fromInventoryMovementDetailRowsAll.FirstOrDefault(id => id.InventoryDetailId == ToInventoryMovementDetailSelected.InventoryDetailId);
            if (inventoryMovementDetailGridRows == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectItem);
                return false;
            }


            var SizingPiece = inventoryMovementDetailGridRows.SizingPiece;

            var SizingBox = inventoryMovementDetailGridRows.SizingBox;


            // Each quantity is capped by the source stock. With SizingPiece 10 and SizingBox 2,
            // pieces 12 is refused, while pieces 0 with boxes 1 passes every check.
            if (EditSizingPiece > SizingPiece)
            {
                _services.DisplayMessage(Core.Resources.Messages.EditSizingPieceShouldLessThanMovementQuantity);
                return false;
            }

            if (EditSizingBox > SizingBox)
            {
                _services.DisplayMessage(Core.Resources.Messages.EditSizingBoxShouldLessThanMovementQuantity);
                return false;
            }

            // At least one of the two quantities must be above zero.
            if (EditSizingPiece <= 0 && EditSizingBox <= 0)
            {
                _services.DisplayMessage(Core.Resources.Messages.OneOfEditQuantityMostBeMoreThanZero);
                return false;
            }
            ToInventoryMovementDetailSelected.SizingPiece = EditSizingPiece;
            // The box count is truncated toward zero, so 1.9 is stored as 1.
            ToInventoryMovementDetailSelected.SizingBox = (int)EditSizingBox;

            await Task.CompletedTask;
            return true;
        }

        private async Task RemoveItemFromList()
        {
            if (ToInventoryMovementDetailSelected != null)
            {
                // This only drops the destination row. The source grid still holds the item, so it
                // can be added again.
                ToInventoryMovementDetailRows.Remove(ToInventoryMovementDetailSelected);
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectItem);
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Gates the Create, GetInventoryDetails and RemoveItem commands on the current user's
        /// inventory movement permission.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.FormInventoryMovement);
        }
        #endregion
    }
}
