/*
 * Drives an item-group management screen. It lists groups in ItemGroupRows, loads a picked row
 * into editable fields, and builds a pending list of items to attach to the loaded group. Each
 * server call opens an ERPApp from _services and checks Response.IsValid. It reports results
 * through _services and updates the bound collections only on success, and exceptions go to
 * _services.LogError. Selecting a row starts two lookups without awaiting them: one fills the form
 * fields and Id, the other fills ItemsInGroupRow. Attach and detach then target that Id. Items are
 * found by barcode or by a text search that feeds a drop-down, and the picked ItemSelectedRow is
 * what gets added to Items.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Application.Contracts;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Wpf.Extentions.ItemGroups;
using IxdaLor.ERP.Core.Models.ItemGroups;
using System.Linq;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Extension;
namespace IxdaLor.ERP.Wpf.ViewModel.ItemGroups
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// The Can* predicates at the end of the class query this shared current-user instance.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #region Command
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand SaveCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand AddItemToListCommand { get; }
        public RelayCommand RemoveItemToListCommand { get; }
        public RelayCommand ViewItemGroupCommand { get; }
        public RelayCommand RemoveItemFromItemGroupCommand { get; }
        #endregion Command

        /// <summary>
        /// Id of the group loaded into the form, where Guid.Empty means none is loaded. CreateAsync
        /// refuses while it is set, and CreateItemGroupAsync and RemoveItemFromItemGroup send it to
        /// the server.
        /// </summary>
        public Guid Id { get; private set; }
        private bool _isOneLevel;

        /// <summary>
        /// SelectedSizelevel sets this true for every level except Onelevel. OnRowChange sets it
        /// true only when the loaded group is also editable.
        /// </summary>
        public bool IsOneLevel
        {
            get => _isOneLevel;
            set
            {
                _isOneLevel = value;
                OnPropertyChange();
            }
        }

        private decimal _quantity = 1m;

        /// <summary>
        /// Starts at 1. The getter returns the stored value passed through TrimDecimal.
        /// </summary>
        public decimal Quantity
        {
            get => _quantity.TrimDecimal();
            set
            {
                _quantity = value;
                OnPropertyChange();

            }
        }

        private SizeLevel _selectedSizelevel = SizeLevel.Onelevel;

        /// <summary>
        /// Choosing Onelevel forces Quantity back to 1 and IsOneLevel to false; any other level
        /// sets IsOneLevel true and leaves Quantity alone. For example, switching a form holding
        /// Quantity 6 to Onelevel leaves Quantity 1.
        /// </summary>
        public SizeLevel SelectedSizelevel
        {
            get => _selectedSizelevel;
            set
            {
                _selectedSizelevel = value;
                OnPropertyChange();
                if (SelectedSizelevel == SizeLevel.Onelevel)
                {
                    Quantity = 1;
                    IsOneLevel = false;
                    return;
                }

                IsOneLevel = true;

            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Grid of all groups, filled by LoadAsync and kept in step locally by create, edit and
        /// delete.
        /// </summary>
        private ObservableCollection<ItemGroupGridRow> _itemGroupRows = new();

        public ObservableCollection<ItemGroupGridRow> ItemGroupRows
        {
            get => _itemGroupRows;
            set
            {
                _itemGroupRows = value;
                OnPropertyChange();
            }
        }
        private ItemGroupGridRow _selectedRow;

        /// <summary>
        /// A non-null row starts ViewItemGroupCommand and OnRowChange without awaiting either, so
        /// both lookups run concurrently and the form fields arrive later, while DisplayName
        /// updates at once. Setting null, as ClearAsync does, only blanks DisplayName.
        /// </summary>
        public ItemGroupGridRow SelectedRow
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                OnPropertyChange();
                if (SelectedRow is not null)
                {
                    ViewItemGroupCommand.ExecuteAsync();
                    OnRowChange();
                    this.DisplayName = this.SelectedRow.Name;
                }
                else
                {
                    this.DisplayName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Backing field for ItemSeacrchValue, whose property is declared in the drop down region.
        /// </summary>
        private string _itemSeacrchValue;


        private string _itemBarcode;

        public string ItemBarcode
        {
            get => _itemBarcode;
            set
            {
                _itemBarcode = value;
                OnPropertyChange();
            }
        }
        private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;

        /// <summary>
        /// Switching mode clears both the search text and the barcode, then shows only the input
        /// for the chosen mode through the two visibility flags. Setting ItemSeacrchValue to null
        /// also empties ItemRows and closes the drop-down through that setter.
        /// </summary>
        public ProductSearch SelectedProductSearch
        {
            get => _selectedProductSearch;
            set
            {
                _selectedProductSearch = value;
                ItemSeacrchValue = null; ItemBarcode = null;

                if (SelectedProductSearch == ProductSearch.ByBarcode)
                {
                    this.CmbBarcodeVisibility = true;
                    this.CmbNameVisibility = false;

                }
                else
                {

                    this.CmbNameVisibility = true;
                    this.CmbBarcodeVisibility = false;

                }
            }
        }

        private bool _cmbBarcodeVisibility = true;
        public bool CmbBarcodeVisibility
        {
            get => _cmbBarcodeVisibility;
            set
            {
                _cmbBarcodeVisibility = value; OnPropertyChange();
            }
        }

        private bool _cmbNameVisibility;
        public bool CmbNameVisibility
        {
            get => _cmbNameVisibility;
            set
            {
                _cmbNameVisibility = value; OnPropertyChange();
            }
        }

        /// <summary>
        /// Pending items to attach to the loaded group, filled by AddItemToList and sent whole by
        /// CreateItemGroupAsync.
        /// </summary>
        private ObservableCollection<KeyValuePair> _items = new();

        public ObservableCollection<KeyValuePair> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Entry selected in the pending Items list, which RemoveItemToList removes.
        /// </summary>
        private KeyValuePair _itemSelect;

        public KeyValuePair ItemSelect
        {
            get => _itemSelect;
            set
            {
                _itemSelect = value;
                OnPropertyChange();

            }
        }

        /// <summary>
        /// Items already attached to the selected group, as returned by GetItemsByItemGroupId.
        /// ClearAsync and DeleteAsync empty it.
        /// </summary>
        private ObservableCollection<KeyValuePair> _itemsInGroupRow = new();

        public ObservableCollection<KeyValuePair> ItemsInGroupRow
        {
            get => _itemsInGroupRow;
            set
            {
                _itemsInGroupRow = value;
                OnPropertyChange();

            }
        }
        /// <summary>
        /// Entry chosen in ItemsInGroupRow for RemoveItemFromItemGroup to detach.
        /// </summary>
        private KeyValuePair _itemInGroupSelect;

        public KeyValuePair ItemInGroupSelect
        {
            get => _itemInGroupSelect;
            set
            {
                _itemInGroupSelect = value;
                OnPropertyChange();

            }
        }

        private string _displayName;
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Builds the service helper from the owning window and wires each command to its handler.
        /// NewCommand is always available, and EditCommand and DeleteCommand use their own
        /// permissions. Every other command is gated by the create permission, including Save, the
        /// list edits and viewing a group's items.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new(window);
            NewCommand = new(ClearAsync, () => true);
            CreateCommand = new(SafeCreateAsync, CanCreate);
            SaveCommand = new(SafeCreateItemGroupAsync, CanCreate);
            EditCommand = new(EditAsync, CanEdit);
            DeleteCommand = new(DeleteAsync, CanDelete);
            AddItemToListCommand = new(AddItemToList, CanCreate);
            RemoveItemToListCommand = new(RemoveItemToList, CanCreate);
            RemoveItemFromItemGroupCommand = new(RemoveItemFromItemGroup, CanCreate);
            ViewItemGroupCommand = new(OnItemGroupRowChange, CanCreate);

        }

        #region Load

        /// <summary>
        /// Fetches the group list and passes the mapped grid rows to ItemGroupRows.Replace. An
        /// invalid response is shown and the form is reset. On an exception, the log receives
        /// whatever response had been obtained, which is still default if the call itself threw.
        /// </summary>
        public async Task LoadAsync()
        {
            Response<List<OutputModel>> response = default;
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                response = await app.ItemGroup.IndexAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    await ClearAsync();
                    return;
                }

                ItemGroupRows.Replace(response.Model.ToGrid());
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / LoadAsync ", response, ex);
            }
        }

        #endregion Load

        #region Create / Edit / Delete

        private async Task SafeCreateAsync()
        {
            await _services.SafeExcuteAsync(CreateAsync);
        }
        /// <summary>
        /// Creates a new group from Name, SelectedSizelevel and Quantity. A loaded group (Id set)
        /// must be cleared first, and any level other than Onelevel needs Quantity above 1. For
        /// example, a multi-level group with Quantity 1 is rejected with MoreThanOneInQuantity,
        /// while Quantity 2 passes. The response message is shown either way, and only success
        /// appends the row and resets the form.
        /// </summary>
        private async Task CreateAsync()
        {
            if (Id != Guid.Empty)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;

            }

            if (SelectedSizelevel != SizeLevel.Onelevel)

            {
                if (Quantity <= 1)
                {
                    _services.DisplayMessage(Messages.MoreThanOneInQuantity);
                    return;
                }

            }
            InputModel model = new()
            {
                Name = Name,
                Sizelevel = SelectedSizelevel,
                Quantity = Quantity,

            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                Response<OutputModel> response = await app.ItemGroup.CreateAsync(model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                ItemGroupRows.Add(response.Model.Grid());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / CreatAsync ", model, ex);
            }
        }

        private async Task SafeCreateItemGroupAsync()
        {
            await _services.SafeExcuteAsync(CreateItemGroupAsync);
        }
        /// <summary>
        /// Attaches the pending Items to the loaded group, which requires Id to be set and at least
        /// one pending item. The list is copied with ToList into the request. Only a valid response
        /// empties Items, so a failed save keeps the list for another try.
        /// </summary>
        private async Task CreateItemGroupAsync()
        {
            if (Id == Guid.Empty)
            {
                _services.DisplayMessage(Messages.SelectItemGroup);
                return;
            }



            if (Items.Count < 1)
            {
                _services.DisplayMessage(Messages.EmptyGroupItemList);
                return;

            }
            ItemGroupInputModel model = new()
            {
                ItemGroupId = Id,
                Items = Items.ToList(),
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                Response response = await app.ItemGroup.CreateItemGroupAsync(model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                Items.Clear();
            }
            catch (Exception ex)
            {
                _services.LogError($"CreateItemGroupAsync / CreatAsync ", model, ex);
            }
        }


        /// <summary>
        /// Sends the form values as an edit of the selected group, keyed by SelectedRow.Id rather
        /// than Id. On success the row is updated in place from the returned model, and the row's
        /// change notifications refresh the grid without a reload. The form is then reset.
        /// </summary>
        private async Task EditAsync()
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItemGroup);
                return;
            }

            InputModel model = new()
            {
                Name = Name,
                Sizelevel = SelectedSizelevel,
                Quantity = Quantity,
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                Response<OutputModel> response = await app.ItemGroup.EditAsync(SelectedRow.Id, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                SelectedRow.Name = response.Model.Name;
                SelectedRow.Sizelevel = response.Model.Sizelevel;
                SelectedRow.Quantity = response.Model.Quantity;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / EditAsync ", model, ex);
            }
        }

        /// <summary>
        /// Deletes the selected group after the user confirms. On success the row leaves
        /// ItemGroupRows and the attached-item list is emptied. ClearAsync then also sets
        /// SelectedRow to null.
        /// </summary>
        private async Task DeleteAsync()
        {
            try
            {
                if (SelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectItemGroup);
                    return;
                }
                else if (_services.Confirm(Messages.ConfirmDelete) == false)
                {
                    return;
                }

                using ERPApp app = await _services.InitializeAsync(false);
                Response response = await app.ItemGroup.DeleteAsync(SelectedRow.Id);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                ItemGroupRows.Remove(SelectedRow);
                ItemsInGroupRow.Clear();
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / DeleteAsync ", SelectedRow, ex);
            }
        }
        #region Selected change event

        /// <summary>
        /// Loads the selected group's details into the form fields. As async void it is started,
        /// not awaited, by the SelectedRow setter, so its exceptions must be caught here.
        /// </summary>
        private async void OnRowChange()
        {
            try
            {
                ItemGroupGridRow row = SelectedRow;
                Response<OutputModel> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.ItemGroup.FindAsync(row.Id);
                }
                // A newer selection has started its own lookup; this result belongs to an older row.
                if (!ReferenceEquals(row, SelectedRow))
                {
                    return;
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response.Message);
                    await ClearAsync();
                    return;
                }

                Id = response.Model.Id;
                Name = response.Model.Name;
                // Order matters: this setter resets Quantity to 1 for Onelevel and sets
                // IsOneLevel, so Quantity and IsOneLevel are assigned after it. A multi-level
                // group the server marks as not editable therefore ends with IsOneLevel false.
                SelectedSizelevel = response.Model.Sizelevel;
                Quantity = response.Model.Quantity;
                IsOneLevel = response.Model.Sizelevel != SizeLevel.Onelevel && response.Model.IsEditable;
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / OnRowChange ", SelectedRow, ex);
            }

        }
        /// <summary>
        /// Fetches the items attached to the selected group into ItemsInGroupRow. It runs alongside
        /// OnRowChange when a row is selected, and on an invalid response it resets the whole form.
        /// </summary>
        private async Task OnItemGroupRowChange()
        {
            try
            {

                if (SelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectItemGroup);
                    return;
                }
                Response<List<KeyValuePair>> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.ItemGroup.GetItemsByItemGroupId(SelectedRow.Id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response.Message);
                    await ClearAsync();
                    return;
                }


                ItemsInGroupRow.Replace(response.Model);

            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / OnItemGroupRowChange ", SelectedRow, ex);
            }

        }

        /// <summary>
        /// Detaches ItemInGroupSelect from the group held in Id after confirmation, and the
        /// response message is always shown. Failure resets the whole form, while success drops
        /// only that entry from ItemsInGroupRow.
        /// </summary>
        private async Task RemoveItemFromItemGroup()
        {
            try
            {
                if (ItemInGroupSelect == null)
                {
                    _services.DisplayMessage(Messages.SelectItem);
                    return;
                }

                if (_services.Confirm(Messages.ConfirmDelete) == false)
                {
                    return;
                }

                Response response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.ItemGroup.DeleteItemFromItemGroupAsync(ItemInGroupSelect.Key, Id);
                }
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    await ClearAsync();
                    return;
                }

                ItemsInGroupRow.Remove(ItemInGroupSelect);

            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / OnItemGroupRowChange ", SelectedRow, ex);
            }

        }

        #endregion Selected change event

        #endregion Create / Edit / Delete

        #region ClearForm

        /// <summary>
        /// Resets the loaded group: Id, Name, the selection and the attached-item list. Clearing
        /// SelectedRow also blanks DisplayName. SelectedSizelevel, Quantity and the pending Items
        /// are left as they are.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = Guid.Empty;
            Name = string.Empty;
            SelectedRow = null;
            ItemsInGroupRow.Clear();
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        /// <summary>
        /// Resets only the item search inputs and the picked item, leaving the group form and
        /// pending Items intact. The add and remove list handlers call it after each change.
        /// </summary>
        private async Task ClearFormAsync()
        {
            ItemSeacrchValue = string.Empty;
            ItemBarcode = string.Empty;
            ItemSelectedRow = null;
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        #endregion ClearForm
        #region drop down


        /// <summary>
        /// Looks up a single item by ItemBarcode and makes it the picked item, and setting
        /// ItemSelectedRow also closes the drop-down. An invalid response is shown and the current
        /// pick is left unchanged.
        /// </summary>
        public async Task GetItemByBarCodeAsync()
        {
            try
            {

                Response<ItemGroupItemModel> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.ItemGroup.GetItemByBarCodeAsync(this.ItemBarcode);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);

                    return;
                }
                ItemSelectedRow = response.Model;
                IsSearchEnabled = true;
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / FormViewModel / GetItemByBarCodeAsync ", this.ItemBarcode, ex);
            }
        }
        /// <summary>
        /// Searches items by ItemSeacrchValue. It clears the current pick first, so a stale item
        /// cannot be added while results are pending. It then fills ItemRows and opens the
        /// drop-down only when at least one match came back.
        /// </summary>
        private async Task FilterItemAsync()
        {
            try
            {
                ItemSelectedRow = null;
                using ERPApp app = await _services.InitializeAsync(false);
                var response = await app.ItemGroup.FilterItemAsync(ItemSeacrchValue);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                ItemRows.Replace(response.Model);
                if (response.Model.Count > 0)
                {
                    IsDropDown = true;
                    return;
                }

                IsDropDown = false;
            }
            catch (Exception ex)
            {
                _services.LogError($"ItemGroup / FilterItemAsync ", null, ex);
            }
        }
        /// <summary>
        /// Adds the picked item to Items unless an entry with the same Key is already there. For
        /// example, picking an item whose Key is already listed shows ItemIsExist and clears the
        /// search without adding. With Items empty the loop body never runs and the item is added
        /// directly.
        /// </summary>
        private async Task AddItemToList()
        {
            if (ItemSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            foreach (var item in Items)
            {
                if (Items.Any(i => i.Key == ItemSelectedRow.Item.Key))
                {
                    _services.DisplayMessage(Messages.ItemIsExist);
                    await ClearFormAsync();
                    return;
                }
            }

            Items.Add(ItemSelectedRow.Item);
            await ClearFormAsync();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Removes the selected pending entry and then clears the search inputs.
        /// </summary>
        private async Task RemoveItemToList()
        {
            if (ItemSelect == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            Items.Remove(ItemSelect);
            await ClearFormAsync();
            await Task.CompletedTask;
        }
        /// <summary>
        /// Search results from FilterItemAsync, shown in the drop-down.
        /// </summary>
        private ObservableCollection<ItemGroupItemModel> _itemRows = new();

        public ObservableCollection<ItemGroupItemModel> ItemRows
        {
            get => _itemRows;
            set
            {
                _itemRows = value;
                OnPropertyChange();
            }
        }

        private ItemGroupItemModel _itemSelectedRow;

        /// <summary>
        /// The item picked from a search or barcode lookup, whose Item pair is what AddItemToList
        /// adds. Picking a non-null item closes the drop-down.
        /// </summary>
        public ItemGroupItemModel ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                _itemSelectedRow = value;
                OnPropertyChange();
                if (ItemSelectedRow is not null)
                {
                    IsDropDown = false;
                }
            }
        }

        /// <summary>
        /// Only a changed value does anything. Non-blank text starts FilterItemAsync unless it
        /// equals the picked item's Value, so writing the chosen item's name into the box neither
        /// searches again nor clears the pick. Blank or null text empties ItemRows and closes the
        /// drop-down instead.
        /// </summary>
        public string ItemSeacrchValue
        {
            get => _itemSeacrchValue;
            set
            {

                if (ItemSeacrchValue != value)
                {
                    _itemSeacrchValue = value;


                    OnPropertyChange();
                    if (!string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        if (this.ItemSelectedRow?.Item.Value != value)
                        {
                            // The search is not awaited, and its errors are handled inside
                            // FilterItemAsync's own catch.
                            _ = FilterItemAsync().GetAwaiter();

                        }
                    }
                    if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        ItemRows.Clear();
                        IsDropDown = false;

                    }
                }
            }
        }
        /// <summary>
        /// Drop-down open state: FilterItemAsync opens it when matches exist, and picking an item
        /// or blanking the search closes it.
        /// </summary>
        private bool _isDropDown;

        public bool IsDropDown
        {
            get => _isDropDown;
            set
            {
                _isDropDown = value;
                OnPropertyChange();
            }
        }

        private bool _isSearchEnabled = true;

        /// <summary>
        /// Starts true, and GetItemByBarCodeAsync sets it true again after a successful lookup.
        /// </summary>
        public bool IsSearchEnabled
        {
            get => _isSearchEnabled;
            set
            {
                _isSearchEnabled = value;
                OnPropertyChange();

            }
        }

        #endregion drop down
        #region Security

        /// <summary>
        /// The create permission gates most commands, including save, the pending-list edits and
        /// viewing a group's items.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.ItemGroupsCreate);

        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.ItemGroupsEdit);

        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.ItemGroupsDelete);

        private bool CanView() => _currentUser.HasPermission(EnumPermission.ItemGroupsView);

        #endregion Security

    }

}
