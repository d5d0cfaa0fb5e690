/*
 * Drives a WPF screen for fast menus: a grid of menus, a name form, and a search area for picking
 * items to attach to a menu. Each operation opens a session through _services.InitializeAsync,
 * calls app.FastMenu, shows the Response, and touches bound collections only when it is valid.
 * Selecting a grid row loads that menu's items into ItemsInGroupRow and its Id and Name into the
 * form. Id then decides the path: Create needs it empty and Save needs it set. Picked items
 * collect in Items until SaveCommand sends them.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.FastMenus;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.FastMenus;
public class IndexViewModel: NotifyPropertyChanged
{
    /// <summary>
    /// Built from the window in the constructor; every operation gets a fresh disposable session
    /// from it and reports messages and errors through it.
    /// </summary>
    private ERPServices _services;
    private ObservableCollection<FastMenuGridRow> _fastMenuRows = new();
    private string _name;
    private FastMenuGridRow _selectedRow;
    /// <summary>
    /// Permission source for the CanCreate, CanEdit and CanDelete checks that gate the commands.
    /// </summary>
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private bool _isSearchEnabled = true;
    private string? _itemSeacrchValue;
    private string? _itemBarcode;
    /// <summary>
    /// Barcode search is the default, which matches the initial values of the two visibility flags
    /// below.
    /// </summary>
    private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
    private bool _cmbBarcodeVisibility = true;
    private bool _cmbNameVisibility;
    private ObservableCollection<FastMenuItemModel> _itemRows = new();
    private bool _isDropDown;
    private FastMenuItemModel? _itemSelectedRow;
    private ObservableCollection<KeyValuePair> _items = new();
    private KeyValuePair? _itemSelect;
    private ObservableCollection<KeyValuePair> _itemsInGroupRow = new();
    private KeyValuePair? _itemInGroupSelect;
    private string _displayName;
    public IndexViewModel(IWindow window)
    {
        _services = new(window);
        // Several commands that remove or view data, not only create, are gated by the
        // Create_FastMenu permission through CanCreate.
        NewCommand = new RelayCommand( ClearAsync, () => true);
        CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        SaveCommand = new RelayCommand(SafeCreateFastMenuAsync, CanCreate);
        EditCommand = new RelayCommand(EditAsync, CanEdit);
        DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
        AddItemToListCommand = new RelayCommand(AddItemToList, CanCreate);
        RemoveItemToListCommand = new RelayCommand(RemoveItemToList, CanCreate);
        RemoveItemFromFastMenuCommand = new RelayCommand(RemoveItemFromFastMenu, CanCreate);
        ViewFastMenuCommand = new RelayCommand(OnFastMenuRowChange, CanCreate);
    }
    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand SaveCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand AddItemToListCommand { get; }
    public RelayCommand RemoveItemToListCommand { get; }
    public RelayCommand ViewFastMenuCommand { get; }
    public RelayCommand RemoveItemFromFastMenuCommand { get; }
    /// <summary>
    /// Set only by OnRowChange from the server's reply and reset to Guid.Empty by ClearAsync.
    /// CreateAsync and CreateFastMenuAsync treat it as "a menu is loaded".
    /// </summary>
    public Guid Id { get; private set; }
    public string? Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(nameof(Name));
        }
    }
    public ObservableCollection<FastMenuGridRow> FastMenuRows
    {
        get => _fastMenuRows;
        set
        {
            _fastMenuRows = value;
            OnPropertyChange(nameof(FastMenuRows));
        }
    }
    public FastMenuGridRow SelectedRow
    {
        get { return _selectedRow; }
        set
        {
            _selectedRow = value;
            OnPropertyChange(nameof(SelectedRow));
            // Both loads start without being awaited here, so DisplayName is filled at once while
            // ItemsInGroupRow, Id and Name arrive later. Setting null, as ClearAsync does, only
            // blanks DisplayName.
            if (SelectedRow is not null)
            {
                ViewFastMenuCommand.ExecuteAsync();
                OnRowChange();
                DisplayName = SelectedRow.Name;
            }
            else
            {
                DisplayName = string.Empty;
            }
        }
    }
    public string? ItemBarcode
    {
        get => _itemBarcode;
        set
        {
            _itemBarcode = value;
            OnPropertyChange(nameof(ItemBarcode));
        }
    }
    public ProductSearch SelectedProductSearch
    {
        get { return _selectedProductSearch; }
        set
        {
            _selectedProductSearch = value;
            // Setting the search text to null empties the drop-down list and closes it, through
            // the ItemSeacrchValue setter, whenever the old text was different.
            ItemSeacrchValue = null;
            ItemBarcode = null;
            if (SelectedProductSearch == ProductSearch.ByBarcode)
            {
                CmbBarcodeVisibility = true;
                CmbNameVisibility = false;
            }
            else
            {
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
            }
        }
    }
    public bool CmbBarcodeVisibility
    {
        get => _cmbBarcodeVisibility;
        set
        {
            _cmbBarcodeVisibility = value;
            OnPropertyChange(nameof(CmbBarcodeVisibility));
        }
    }
    public bool CmbNameVisibility
    {
        get => _cmbNameVisibility;
        set
        {
            _cmbNameVisibility = value;
            OnPropertyChange(nameof(CmbNameVisibility));
        }
    }
    public ObservableCollection<KeyValuePair> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChange(nameof(Items));
        }
    }
    public KeyValuePair? ItemSelect
    {
        get => _itemSelect;
        set
        {
            _itemSelect = value;
            OnPropertyChange(nameof(ItemSelect));
        }
    }
    public ObservableCollection<KeyValuePair> ItemsInGroupRow
    {
        get => _itemsInGroupRow;
        set
        {
            _itemsInGroupRow = value;
            OnPropertyChange(nameof(ItemsInGroupRow));
        }
    }
    public KeyValuePair? ItemInGroupSelect
    {
        get => _itemInGroupSelect;
        set
        {
            _itemInGroupSelect = value;
            OnPropertyChange(nameof(ItemInGroupSelect));
        }
    }
    public string DisplayName
    {
        get => _displayName;
        set
        {
            _displayName = value;
            OnPropertyChange(nameof(DisplayName));
        }
    }
    public string? ItemSeacrchValue
    {
        get => _itemSeacrchValue;
        set
        {
            // Assigning the same value again does nothing, which avoids a repeat server search.
            if (ItemSeacrchValue != value)
            {
                _itemSeacrchValue = value;
                OnPropertyChange(nameof(ItemSeacrchValue));
                // Text equal to the selected item's Value is not searched again. For example, with
                // the selected item's Value "Tea", typing "Tea" starts no filter, but "Te" does.
                // The filter task is started and not awaited, so the setter returns before results
                // arrive.
                if (!string.IsNullOrWhiteSpace(ItemSeacrchValue) && ItemSelectedRow?.Item.Value != value)
                {
                    FilterItemAsync().GetAwaiter();
                }

                if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    ItemRows.Clear();
                    IsDropDown = false;
                }
            }
        }
    }
    public FastMenuItemModel? ItemSelectedRow
    {
        get => _itemSelectedRow;
        set
        {
            _itemSelectedRow = value;
            OnPropertyChange(nameof(ItemSelectedRow));
            // Closes the drop-down once a pick is made. Clearing the pick leaves the drop-down
            // state unchanged.
            if (ItemSelectedRow is not null)
            {
                IsDropDown = false;
            }
        }
    }
    public ObservableCollection<FastMenuItemModel> ItemRows
    {
        get => _itemRows;
        set
        {
            _itemRows = value;
            OnPropertyChange(nameof(ItemRows));
        }
    }
    public bool IsDropDown
    {
        get => _isDropDown;
        set
        {
            _isDropDown = value;
            OnPropertyChange(nameof(IsDropDown));
        }
    }
    public bool IsSearchEnabled
    {
        get => _isSearchEnabled;
        set
        {
            _isSearchEnabled = value;
            OnPropertyChange(nameof(IsSearchEnabled));
        }
    }
    public async Task LoadAsync()
    {
        // Declared outside the try so the catch can pass whatever was received to LogError. If the
        // failure happens before the call returns, it is still default.
        Response<List<OutputModel>> response = default;
        try
        {
            using var app = await _services.InitializeAsync();
            response = await app.FastMenu.IndexAsync();
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                await ClearAsync();
                return;
            }
            // The grid rows are replaced in place rather than swapped for a new collection.
            FastMenuRows.Replace(response.Model!.ToGrid());
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / LoadAsync ", response, ex);
        }
    }
    private async Task SafeCreateAsync()
    {
        await _services.SafeExcuteAsync(CreateAsync);
    }
    private async Task CreateAsync()
    {
        // A non-empty Id means an existing menu is loaded in the form. The user must clear it
        // first, or the create would look like an edit of that menu.
        if(Id != default(Guid))
        {
            _services.DisplayMessage(Messages.ClearForm);
            return;
        }
        var model = new InputModel
        {
            Name = Name
        };
        try
        {
            using var app = await _services.InitializeAsync();
            var response = await app.FastMenu.CreateAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // The new menu is appended to the grid from the server's reply without reloading the
            // list, and the form is then reset.
            FastMenuRows.Add(response.Model!.Grid());
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / CreatAsync ", model, ex);
        }
    }
    private async Task SafeCreateFastMenuAsync()
    {
        await _services.SafeExcuteAsync(CreateFastMenuAsync);
    }
    private async Task CreateFastMenuAsync()
    {
        // Saving items needs a loaded menu, with Id set by OnRowChange, and at least one pending
        // item. Either failure only shows a message.
        if (Id == default(Guid))
        {
            _services.DisplayMessage(Messages.SelectFastMenu);
            return;
        }
        if (Items.Count < 1)
        {
            _services.DisplayMessage(Messages.EmptyGroupItemList);
            return;
        }
        var model = new IxdaLor.ERP.Core.Models.FastMenuItems.InputModel
        {
            FastMenuId = Id,
            Items = Items.ToList()
        };
        try
        {
            using var app = await _services.InitializeAsync();
            var response = await app.FastMenu.CreateFastMenuAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // Only the pending list is emptied on success. Id stays set, so further items can be
            // saved to the same menu.
            Items.Clear();            
        }
        catch (Exception ex)
        {
            _services.LogError("CreateFastMenuAsync / CreatAsync ", model, ex);
        }
    }
    private async Task EditAsync()
    {
        // The edit targets SelectedRow.Id, not Id, and sends the name currently typed in the form.
        if (SelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectFastMenu);
            return;
        }
        var model = new InputModel
        {
            Name = Name            
        };
        try
        {
            using var app = await _services.InitializeAsync();
            var response = await app.FastMenu.EditAsync(SelectedRow.Id, model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }

            // The grid row takes the name the server returned, not the typed one. ClearAsync then
            // deselects the row, which blanks DisplayName.
            SelectedRow.Name = response.Model!.Name;
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / EditAsync ", model, ex);
        }
    }
    private async Task DeleteAsync()
    {
        try
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectFastMenu);
                return;
            }
            // Nothing is sent unless the user confirms in the dialog.
            if (!_services.Confirm(Messages.ConfirmDelete))
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            var response = await app.FastMenu.DeleteAsync(SelectedRow.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {

                return;
            }
            // The row is removed only after a valid reply. Its item list is then emptied and the
            // form reset.
            FastMenuRows.Remove(SelectedRow);
            ItemsInGroupRow.Clear();
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / DeleteAsync ", SelectedRow, ex);
        }
    }
    /// <summary>
    /// Declared async void so the SelectedRow setter can start it without waiting. Exceptions
    /// therefore have to be caught inside, as the catch below does.
    /// </summary>
    private async void OnRowChange()
    {
        try
        {            
            // The row is captured before the await, so the comparison after the lookup can tell
            // whether the selection changed meanwhile.
            var row = SelectedRow;
            Response<OutputModel> response;
            using (var app = await _services.InitializeAsync())
            {
                // The null-forgiving operator relies on the caller: the SelectedRow setter calls
                // this only when the row is not null.
                response = await app.FastMenu.FindAsync(row!.Id);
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
            Id = response.Model!.Id;
            Name = response.Model.Name;
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / OnRowChange ", SelectedRow, ex);
        }
    }
    private async Task OnFastMenuRowChange()
    {
        try
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectFastMenu);
                return;
            }
            Response<List<KeyValuePair>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.FastMenu.GetItemsByFastMenuId(SelectedRow.Id);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response.Message);
                // A failed lookup resets the form. That deselects the row through ClearAsync,
                // which also empties ItemsInGroupRow.
                await ClearAsync();
                return;
            }
            ItemsInGroupRow.Replace(response.Model!);
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / OnFastMenuRowChange ", SelectedRow, ex);
        }
    }
    private async Task RemoveItemFromFastMenu()
    {
        try
        {
            if (ItemInGroupSelect == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            if (!_services.Confirm(Messages.ConfirmDelete))
            {
                return;
            }
            Response response;
            using (var app = await _services.InitializeAsync())
            {
                // The server call uses the selected item's Key together with Id, the menu loaded
                // by OnRowChange, rather than SelectedRow.
                response = await app.FastMenu.DeleteItemFromFastMenuAsync(ItemInGroupSelect.Key, Id);
            }
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                await ClearAsync();
                return;
            }
            // Only the local list entry is removed on success; the list is not reloaded from the
            // server.
            ItemsInGroupRow.Remove(ItemInGroupSelect);            
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / OnFastMenuRowChange ", SelectedRow, ex);
        }
    }
    /// <summary>
    /// Resets the menu form and its item list but leaves the pending Items list and the search
    /// inputs alone. Setting SelectedRow to null runs its setter, which blanks DisplayName.
    /// </summary>
    private async Task ClearAsync()
    {
        Id = default;
        Name = string.Empty;
        SelectedRow = null;
        ItemsInGroupRow.Clear();
        _services.ClearErrors();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Resets only the search inputs and the current pick, so pending Items survive between picks.
    /// </summary>
    private async Task ClearFormAsync()
    {
        ItemSeacrchValue = string.Empty;
        ItemBarcode = string.Empty;
        ItemSelectedRow = null;
        _services.ClearErrors();
        await Task.CompletedTask;
    }
    private async Task FilterItemAsync()
    {
        try
        {
            // The previous pick is dropped before searching, so a stale pick never sits beside new
            // results.
            ItemSelectedRow = null;
            using var app = await _services.InitializeAsync();

            var response = await app.FastMenu.FilterItemAsync(ItemSeacrchValue);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            ItemRows.Replace(response.Model!);
            // The drop-down opens only when at least one match came back. For example, 3 matches
            // open it and 0 closes it.
            if (response.Model!.Count > 0)
            {
                IsDropDown = true;
            }
            else
            {
                IsDropDown = false;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / FilterItemAsync ", null, ex);
        }
    }
    public async Task GetItemByBarCodeAsync()
    {
        try
        {
            Response<FastMenuItemModel> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.FastMenu.GetItemByBarCodeAsync(ItemBarcode);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            // The barcode lookup sets the pick directly without the drop-down;
            // AddItemToListCommand then adds it to Items.
            ItemSelectedRow = response.Model;            
            IsSearchEnabled = true;
        }
        catch (Exception ex)
        {
            _services.LogError("FastMenu / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
        }
    }
    private async Task AddItemToList()
    {
        if(ItemSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        // Duplicates are detected by item Key. With an empty Items list the loop body never runs,
        // so the first pick is always added. If Items already holds Key 5, picking Key 5 shows
        // ItemIsExist and clears the search form instead.
        foreach(var item in Items)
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
    private async Task RemoveItemToList()
    {
        if (ItemSelect == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        // Removes the entry chosen in the pending list; nothing is sent to the server until Save.
        Items.Remove(ItemSelect);
        await ClearFormAsync();
        await Task.CompletedTask;
    }
    private bool CanCreate()
    {
        return _currentUser.HasPermission(EnumPermission.Create_FastMenu);
    }
    private bool CanEdit()
    {
        return _currentUser.HasPermission(EnumPermission.Update_FastMenu);
    }
    private bool CanDelete()
    {
        return _currentUser.HasPermission(EnumPermission.Destroy_FastMenu);
    }
    /// <summary>
    /// Checks the View_FastMenu permission for the current user in the same way as the other Can
    /// methods.
    /// </summary>
    private bool CanView()
    {
        return _currentUser.HasPermission(EnumPermission.View_FastMenu);
    }
}
