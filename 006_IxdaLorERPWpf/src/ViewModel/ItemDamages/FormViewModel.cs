/*
 * Backs the form for recording a new item damage: it loads the inventories and the next number,
 * fetches the stock rows of the chosen inventory, and lets the user pick rows into a damage list,
 * edit their quantities and save. Stock rows are held twice: InventoryDetailRows is the unfiltered
 * source and InventoryDetailGridRows is the bound, filtered view, which ApplyFilter rebuilds
 * whenever the name or expiration filter changes. Selecting a stock row copies it into
 * ItemDamageDetailGridRows, which CreateAsync converts into the input model. LoadAsync must run
 * before the form is usable. After a successful save, ClearAsync resets the form, and a fresh
 * IdempotentId stops a repeated submit from being sent again.
 */
using MediatR;
using InputModel = IxdaLor.ERP.Core.Models.ItemDamages.InputModel;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.ItemDamageDetails;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using System.Collections.ObjectModel;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemDamages;

public class FormViewModel : NotifyPropertyChanged
{
    #region Properties

    //================================= Override Events
    
    public event EventHandler OnItemAdded = (sender, ar) => { };

    //================================= Operation Property
    
    private ERPServices _services;
    private int number;
    private KeyValuePair _inventorySelectRow;
    private InventoryDetailGridRow _inventoryDetailSelectedRow;
    private ItemDamageDetailGridRow _itemDamageDetailSelectedRow;
    private string _note;
    /// <summary>
    /// When true, a report window opens after a successful save.
    /// </summary>
    private bool _isPrint = false;
    private string _itemName;
    private decimal _editSizingPiece;
    private decimal _editSizingBox;
    private bool _isExpiration;
    /// <summary>
    /// Shared current user; its permissions gate the commands through CanCreate, and its Id is
    /// stamped on the saved model.
    /// </summary>
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    //================================= Collection Property
    
    private ObservableCollection<KeyValuePair> _inventoryRows = new();
    /// <summary>
    /// Unfiltered stock rows of the selected inventory as last fetched; ApplyFilter and ClearSearch
    /// read from it, and ChangeItemQuantity takes its quantity limits from it.
    /// </summary>
    private IEnumerable<InventoryDetailGridRow> InventoryDetailRows = new List<InventoryDetailGridRow>();
    private ObservableCollection<InventoryDetailGridRow> _inventoryDetailGridRows = new ObservableCollection<InventoryDetailGridRow>();
    private ObservableCollection<ItemDamageDetailGridRow> _itemDamageDetailGridRows = new();

    //================================= Public Property
    
    public Guid IdempotentId { get; private set; }
    public Guid Id { get; set; }
    DateTime _date = DateTime.Now.Date;
    /// <summary>
    /// Set from the create response and available to the report window; no change notification is
    /// raised for it.
    /// </summary>
    public decimal TotalPrice { get; set; } = 0;

    public ObservableCollection<InventoryDetailGridRow> InventoryDetailGridRows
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
        get { return number; }
        set
        {
            number = value;
            OnPropertyChange();
        }
    }

    public string Note
    {
        get { return _note; }
        set
        {
            _note = value;
            OnPropertyChange();
        }
    }

    public DateTime Date
    {
        get { return _date; }
        set
        {
            _date = value;
            OnPropertyChange();
        }
    }
    public KeyValuePair InventorySelectRow
    {
        get { return _inventorySelectRow; }
        set
        {
            _inventorySelectRow = value;
            OnPropertyChange();
            // Changing the inventory empties both the shown and the cached stock rows, so rows
            // from the previous inventory can neither be picked nor used as quantity limits until
            // GetInventoryDetails runs again.
            InventoryDetailGridRows.Clear();
            InventoryDetailRows = new List<InventoryDetailGridRow>();
        }
    }

    public ObservableCollection<ItemDamageDetailGridRow> ItemDamageDetailGridRows
    {
        get { return _itemDamageDetailGridRows; }
        set
        {
            _itemDamageDetailGridRows = value;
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
    public InventoryDetailGridRow InventoryDetailSelectedRow
    {
        get 
        {
            return _inventoryDetailSelectedRow;
        }
        set
        {
            _inventoryDetailSelectedRow = value;
            OnPropertyChange();
            // Picking a stock row adds it to the damage list at once; the task is not awaited, and
            // AddItemsToDamage finishes synchronously.
            if (InventoryDetailSelectedRow != null)
            {
                AddItemsToDamage().GetAwaiter();
            }
        }
    }
    public decimal EditSizingPiece
    {
        get { return _editSizingPiece; }
        set
        {
            _editSizingPiece = value;
            OnPropertyChange();
        }
    }
    public decimal EditSizingBox
    {
        get { return _editSizingBox; }
        set
        {
            _editSizingBox = value;
            OnPropertyChange();
        }
    }
    private bool _hasTwoSizes = true;
    public bool HasTwoSizes
    {
        get { return _hasTwoSizes; }
        set
        {
            _hasTwoSizes = value;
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
            // Each edit re-filters the stock grid immediately; IsExpiration behaves the same way.
            ApplyFilter();
        }
    }
    public bool IsExpiration
    {
        get { return _isExpiration; }
        set
        {
            _isExpiration = value;
            OnPropertyChange();
            ApplyFilter();
        }
    }
    public ItemDamageDetailGridRow ItemDamageDetailSelectedRow
    {
        get
        {
            return _itemDamageDetailSelectedRow;
        }
        set
        {
            _itemDamageDetailSelectedRow = value;
            OnPropertyChange();
        }
    }

    #endregion
    
    #region Constructor

    public FormViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        // Every command except New requires the CreateItemDamage permission.
        NewCommand = new RelayCommand(ClearAsync, () => { return true; });
        CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        GetInventoryDetails = new RelayCommand(GetInventoryDetailsById, CanCreate);
        RemoveItemCommand = new RelayCommand(RemoveItemFromList, CanCreate);
        SearchCommand = new RelayCommand(SearchInGrid , CanCreate);
        ClearSearchCommand = new RelayCommand(ClearSearch , CanCreate);
        IdempotentId = Guid.NewGuid();
    }
    
    #endregion

    #region Command

    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand GetInventoryDetails { get; }
    public RelayCommand RemoveItemCommand { get; }
    public RelayCommand SearchCommand { get; }
    public RelayCommand ClearSearchCommand { get; }


    #endregion
    
    #region function

    #region Http Requests

    /// <summary>
    /// Fills the inventory list from the preload response and appends a Guid.Empty entry labelled
    /// as all inventories. Selecting that entry through the setter clears any loaded stock rows.
    /// The next damage number comes from the same response.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
           
            using var app = await _services.InitializeAsync();

            var request = await app.ItemDamage.PreloadAsync();

            if (!request.IsValid)
            {
                _services.DisplayMessage(request);
                return;
            }

            InventoryRows.Replace(request.Model.Inventorys);
            InventoryRows.Add(new KeyValuePair
            {
                Key = Guid.Empty,
                Value = TranslationSource.Instance["InventoryFilterAll"]
            });
            InventorySelectRow = InventoryRows
                .Where(i => i.Key == Guid.Empty)
                .FirstOrDefault();
            Number = request.Model.Namber;
            
        }
        catch (Exception e)
        {
            _services.LogError("ItemDamages / FormViewModel / LoadAsync ", null, e);
        }
    }

    #endregion

    #region Get

    #region Get Inventory Details

    private async Task GetInventoryDetailsById()
    {
        // Filters are reset first, and their setters re-run ApplyFilter on the old list, so the
        // newly fetched rows are then shown unfiltered.
        ItemName = null;
        IsExpiration = false;
        try
        {
            
            using var app = await _services.InitializeAsync();

            // The selected key is sent as it is, including Guid.Empty for the all-inventories
            // entry.
            var inventoryRequest = await app.ItemDamage
                .GetInventoryDetailsByInventoryId(InventorySelectRow.Key);

            if (!inventoryRequest.IsValid)
            {
                _services.DisplayMessage(inventoryRequest);
                return;
            }

            InventoryDetailRows = inventoryRequest.Model.ToGridRows();
            InventoryDetailGridRows.Replace(InventoryDetailRows);
        }
        catch (Exception e)
        {
            _services.LogError("ItemDamage / GetInventoryDetailsById ", InventorySelectRow, e);
        }
    }

    #endregion

    #endregion

    #region Create & Edit

    /// <summary>
    /// Captures the current token before handing CreateAsync to SafeExcuteAsync, so the call
    /// carries the token it started with.
    /// </summary>
    private async Task SafeCreateAsync()
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync(CreateAsync,id);
    }
    private async Task CreateAsync(Guid idempotentId)
    {
        // After a successful save, ClearAsync assigns a new token, so a call still holding the old
        // one returns without sending the damage again.
        if (idempotentId != IdempotentId)
        {
            return;
        }

        // A non-default Id means the form holds an existing record, and creating is refused until
        // the form is cleared.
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
        if (ItemDamageDetailGridRows.Count() < 1)
        {
            _services.DisplayMessage(Messages.TheDamagingWasEmpty);
            return;
        }
        var model = new InputModel
        {
            UserId = _currentUser.Id,
            Date = Date,
            Note = Note,
            Number = Number,
            ItemDamageDetils = ItemDamageDetailGridRows.ToModelItemDamages(),
            
        };
        try
        {
            using var app = await _services.InitializeAsync();
            var request = await app.ItemDamage.CreateAsync(model);
            // The response message is shown whether the request succeeded or failed.
            _services.DisplayMessage(request);

            if (!request.IsValid)
            {
                return;
            }

            // The create response carries the total price, which the report window can read from
            // this view model.
            TotalPrice = request.Model;

            if (IsPrint)
            {
                var window = new ItemDamageReport(this);
                window.Show();
            }

            // Runs after the report window has been opened on this same instance; it zeroes
            // TotalPrice and empties the damage list.
            await ClearAsync();

        }
        catch (Exception e)
        {
            _services.LogError("ItemDamage / CreatAsync ", model, e);
        }
    }

    #endregion

    #region GetLastNumber
    /// <summary>
    /// Fetches the next number after a save; if the response is invalid, the current Number stays.
    /// </summary>
    private async Task GetLastItemDamageNumberAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            var number = await app.ItemDamage.GetLastItemDamageNumberAsync();
            if (!number.IsValid)
            {
                _services.DisplayMessage(number);
                return;
            }
            Number = number.Model;
        }
        catch (Exception e)
        {
            _services.LogError("ItemDamage / GetLastItemDamageNumberAsync ", null, e);
        }
    }

    #endregion

    #region Collection

    private async Task AddItemsToDamage()
    {
        // A stock row counts as a duplicate only when both the item key and the inventory detail
        // id match, so the same item from another stock row can still be added.
        foreach (var item in ItemDamageDetailGridRows)
        {
            if (item.Item.Key == InventoryDetailSelectedRow.Item.Key 
                && item.InventoryDetailId == InventoryDetailSelectedRow.InventoryDetailId)
            {
                _services.DisplayMessage(Messages.ItemIsExist);
                return;
            }
        }

        // The new damage row starts with the full stock quantities of the picked row;
        // ChangeItemQuantity can lower them.
        var newItem = new ItemDamageDetailGridRow
        {
            Item = InventoryDetailSelectedRow.Item,
            MeasureUnits = InventoryDetailSelectedRow.MeasureUnits,
            SizingBox = InventoryDetailSelectedRow.SizingBox,
            SizingPiece = InventoryDetailSelectedRow.SizingPiece,
            Inventory = InventoryDetailSelectedRow.Inventory,
            InventoryDetailId = InventoryDetailSelectedRow.InventoryDetailId

        };

        ItemDamageDetailGridRows.Add(newItem);
        // Selecting the new row makes it the target of ChangeItemQuantity and RemoveItemCommand
        // before OnItemAdded fires.
        ItemDamageDetailSelectedRow = newItem;
        OnItemAdded?.Invoke(this, null!);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Applies EditSizingPiece and EditSizingBox to the selected damage row, limited by the cached
    /// stock row with the same InventoryDetailId. Example with 10 pieces and 2 boxes in stock: 12/0
    /// fails the piece check, 5/3 fails the box check, 0/0 fails the zero check, and 5/0 succeeds.
    /// Any failure shows a message and returns false.
    /// </summary>
    public async Task<bool> ChangeItemQuantity()
    {

        if (ItemDamageDetailSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return false;
        }

        // After the inventory changes the cache is empty, so a row added earlier is not found and
        // the edit is refused.
        var selectedItem = InventoryDetailRows.FirstOrDefault(id => id.InventoryDetailId == ItemDamageDetailSelectedRow.InventoryDetailId);
        if (selectedItem == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return false;
        }

        var maxPieceQuantity = selectedItem.SizingPiece;
        var maxBoxQuantity = selectedItem.SizingBox;

        if (EditSizingPiece > maxPieceQuantity)
        {
            _services.DisplayMessage(Messages.EditSizingPieceShouldLessThanMovementQuantity);
            return false;
        }
        if (EditSizingBox > maxBoxQuantity)
        {
            _services.DisplayMessage(Messages.EditSizingBoxShouldLessThanMovementQuantity);
            return false;
        }
        // At least one of the two quantities must be above zero.
        if (EditSizingPiece <= 0 && EditSizingBox <= 0)
        {
            _services.DisplayMessage(Messages.OneOfEditQuantityMostBeMoreThanZero);
            return false;
        }

        ItemDamageDetailSelectedRow.SizingPiece = EditSizingPiece;
        ItemDamageDetailSelectedRow.SizingBox = EditSizingBox;
        await Task.CompletedTask;
        return true;
    }
    
    /// <summary>
    /// Shows a message when nothing has been fetched, then still filters, which leaves the grid
    /// empty.
    /// </summary>
    public async Task SearchInGrid()
    {
        if (InventoryDetailRows.Count() < 1)
        {
            _services.DisplayMessage(Messages.NoDataToSearch);
        }
        ApplyFilter();
        await Task.CompletedTask;
    }

    private void ApplyFilter()
    {
        if (InventoryDetailRows == null || _inventoryDetailGridRows == null)
        {
            return;
        }
        // Rebuilds the shown grid from the unfiltered list. The term is trimmed, lower-cased and
        // matched as a substring of the item name or of any unit barcode; for example " Abc "
        // becomes "abc" and matches an item named "ABCD".
        IEnumerable<InventoryDetailGridRow> filtered = InventoryDetailRows;

        if (!string.IsNullOrWhiteSpace(ItemName))
        {
            string term = ItemName.Trim().ToLower();
            filtered = filtered.Where(i =>
                (i.Item?.Value != null &&
                 i.Item.Value.Trim().ToLower().Contains(term))
                || i.MeasureUnits.Any(u =>
                              !string.IsNullOrWhiteSpace(u.Barcode) &&
                              u.Barcode.Trim().ToLower().Contains(term))
            );
        }

        if (IsExpiration)
        {

            // Keeps rows whose expiration date is now or earlier, plus rows that have no
            // expiration date at all.
            filtered = filtered.Where(i =>
                (i.ExpirationDate.HasValue && i.ExpirationDate <= DateTime.Now) || !i.ExpirationDate.HasValue);
        }
        // The bound collection instance is kept, so the grid needs no new binding.
        InventoryDetailGridRows.Replace(filtered.ToList());
    }
    /// <summary>
    /// Both setters already re-filter; the final Replace restores the full list.
    /// </summary>
    public async Task ClearSearch()
    {
        ItemName = null;
        IsExpiration = false;
        InventoryDetailGridRows.Replace(InventoryDetailRows);
        await Task.CompletedTask;
    }
    #endregion

    #region Helper

    public async Task ClearAsync()
    {
        // The new token comes first, so any pending create holding the old token is dropped. The
        // inventory selection is kept, while stock and damage rows, note, filters and total are
        // emptied before the next number is fetched.
        IdempotentId = Guid.NewGuid();
        Date = DateTime.Now.Date;
        InventoryDetailGridRows.Clear();
        ItemDamageDetailGridRows.Clear();
        InventoryDetailRows = new List<InventoryDetailGridRow>();
        TotalPrice = 0;
        Note = null;
        ItemName = null;
        IsExpiration = false;
        _services.ClearErrors();
        await GetLastItemDamageNumberAsync();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Needs a selected damage row; without one, only a message is shown.
    /// </summary>
    private async Task RemoveItemFromList()
    {
        if (ItemDamageDetailSelectedRow != null)
        {
            ItemDamageDetailGridRows.Remove(ItemDamageDetailSelectedRow);
        }
        else
        {
            _services.DisplayMessage(Messages.SelectItem);
        }

        await Task.CompletedTask;
    }

    private bool CanCreate()
    {
        return _currentUser.HasPermission(EnumPermission.CreateItemDamage);
    }

    #endregion

    #endregion

}
