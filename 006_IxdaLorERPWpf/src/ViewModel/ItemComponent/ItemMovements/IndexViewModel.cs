/*
 * Lets a user search the item movement ledger by date range, item (picked by name or by barcode),
 * movement type, inventory and department. It shows one page of the results with their total
 * value, and opens either a read-only report or an edit tab for the document behind the selected
 * movement. Query state lives in bindable properties; SearchAsync, SetSelectedBarcodeItemAsync and
 * the pagination control all end in ReloadAsync, which turns that state into one FilterModel
 * request. When a barcode matches several items, the search pauses on an event for the view to
 * answer. Every backend call opens its own ERPApp from the window's ERPServices and disposes it
 * afterwards.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement.OutputModel;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.InventoryMovementDetails;
using IxdaLor.ERP.Wpf.Extentions.InventoryMovements;
using IxdaLor.ERP.Wpf.Extentions.ItemComponent.ItemMovements;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using IxdaLor.ERP.Wpf.ViewModel.Workspace;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.ItemMovements;

/// <summary>
/// LoadAsync should run before the first search, because it fills InventoryRows and sets the "all
/// inventories" entry that ReloadAsync and ClearSearchAsync rely on.
/// </summary>
public class IndexViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
    #region Commands

    /// <summary>
    /// Starts out with an empty handler, so Invoke in OpenSameBarcodeItemsIfManyAsync does not
    /// throw when the view has not subscribed. A subscriber receives the items that share the
    /// barcode, and should answer by calling SetSelectedBarcodeItemAsync.
    /// </summary>
    public event EventHandler<ObservableCollection<KeyValuePair>>? OpenItemsSameBarcodeView=(_,_)=>{};


    /// <summary>
    /// Built with ReloadAsync as its callback, so page changes made in the pagination control
    /// reload the grid with the current filters.
    /// </summary>
    public PaginationState Pagination { get; }

    public IndexViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
    {
        // The field initializer has already set _currentUser by this point, so DepartmentFilter
        // gets the shared user and not null. All four commands share CanView as their can-execute
        // check, so a user without the view permission cannot run any of them.
        _services = new ERPServices(window);
        DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
        Pagination       = new PaginationState(ReloadAsync);
        SearchCommand = new(SearchAsync, CanView);
        ClearSearchCommand = new(ClearSearchAsync, CanView);
        ViewOperationCommand = new(GetOperationDetailsAsync, CanView);
        OpenSourceDocumentCommand = new(OpenSourceDocumentAsync, CanView);
    }


    /// <summary>
    /// ReloadAsync reads the effective department id and the include-sub-departments flag from this
    /// context for each request.
    /// </summary>
    public DepartmentFilterContext DepartmentFilter { get; }

    public RelayCommand ClearSearchCommand { get; }

    public RelayCommand SearchCommand { get; }

    public RelayCommand ViewOperationCommand { get; }

    public RelayCommand OpenSourceDocumentCommand { get; }

    #endregion

    #region Variables

    /// <summary>
    /// Holds no open connection; each operation calls InitializeAsync to get a fresh ERPApp and
    /// disposes it through a using statement.
    /// </summary>
    private ERPServices _services;
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    /// <summary>
    /// ReloadAsync and ClearSearchAsync change this collection in place, so the grid stays bound to
    /// the same instance.
    /// </summary>
    private ObservableCollection<ItemMovementGridRow> _itemMovementGridRows = new();
    public ObservableCollection<ItemMovementGridRow> ItemMovementGridRows
    {
        get => _itemMovementGridRows;
        set { _itemMovementGridRows = value; OnPropertyChange(); }
    }

    private ItemMovementGridRow _itemMovementSelectedRow;
    public ItemMovementGridRow ItemMovementSelectedRow
    {
        get => _itemMovementSelectedRow;
        set { _itemMovementSelectedRow = value; OnPropertyChange(); }
    }

    private DateTime _searchDateFrom = DateTime.Now.Date;
    public DateTime SearchDateFrom
    {
        get => _searchDateFrom;
        set { _searchDateFrom = value; OnPropertyChange(); }
    }

    private DateTime _searchDateTo = DateTime.Now.Date;
    public DateTime SearchDateTo
    {
        get => _searchDateTo;
        set { _searchDateTo = value; OnPropertyChange(); }
    }

    private ObservableCollection<PurchaseItemModel> _itemRows = new();
    public ObservableCollection<PurchaseItemModel> ItemRows
    {
        get => _itemRows;
        set { _itemRows = value; OnPropertyChange();}
    }

    /// <summary>
    /// Text typed into the item-name search box. It drives the dropdown of matching items and is
    /// sent to the server as SearchItem.
    /// </summary>
    private string _itemSeacrchValue;
    public string ItemSeacrchValue
    {
        get => _itemSeacrchValue;
        set
        {
            // Everything below runs only when the text actually changes, so writing the same value
            // again starts no new lookup.
            if (ItemSeacrchValue != value)
            {
                _itemSeacrchValue = value;
                OnPropertyChange();
                
                // The lookup is skipped when the text equals the selected item's name. This
                // happens when the ItemSelectedRow setter copies the picked name back into the
                // box, so picking an item does not re-query and clear the pick. The task is
                // started without being awaited, so typing is never blocked.
                if (!string.IsNullOrWhiteSpace(ItemSeacrchValue) && ItemSelectedRow?.Item.Value != value)
                    FilterItemAsync(ItemSeacrchValue).GetAwaiter();

                // Blank text empties the suggestion list and closes the dropdown. This also
                // happens when ClearSearchAsync or a change of search mode sets the text to null.
                if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    ItemRows.Clear();
                    IsDropDown = false;
                }
            }
        }
    }

    private PurchaseItemModel _itemSelectedRow;
    public PurchaseItemModel ItemSelectedRow
    {
        get => _itemSelectedRow;
        set
        {
            _itemSelectedRow = value;
            OnPropertyChange();

            // Setting null changes nothing else; FilterItemAsync does this at the start of each
            // lookup. A real pick copies its name into the search box and closes the dropdown.
            if (ItemSelectedRow != null)
            {
                ItemSeacrchValue = ItemSelectedRow.Item.Value;
                IsDropDown = false;
            }
            
        }
    }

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

    private bool _isPrint;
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
    /// Filter on the kind of movement. ClearSearchAsync resets it to the enum's default value.
    /// </summary>
    private ItemMovementType _itemMovementType;
    public ItemMovementType ItemMovementType
    {
        get => _itemMovementType;
        set
        {
            _itemMovementType = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Filled by LoadInventoriesAsync, with a Guid.Empty "all" entry placed in front of the
    /// server's inventories.
    /// </summary>
    private ObservableCollection<KeyValuePair> _inventoryRows = new();
    public ObservableCollection<KeyValuePair> InventoryRows
    {
        get => _inventoryRows;
        set
        {
            _inventoryRows = value;
            OnPropertyChange();
        }
    }

    private KeyValuePair _selectedInventory;
    public KeyValuePair SelectedInventory
    {
        get => _selectedInventory;
        set
        {
            _selectedInventory = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Total value of the current search, rounded to three decimals by ReloadAsync and set to 0
    /// when nothing matches.
    /// </summary>
    private decimal _totelValue;
    public decimal TotelValue
    {
        get => _totelValue;
        set { _totelValue = value; OnPropertyChange(); }
    }

    private string? _itemBarcode;
    public string? ItemBarcode
    {
        get => _itemBarcode;
        set
        {
            _itemBarcode = value;
            // A new barcode drops any earlier pick from the duplicate-barcode list. The next
            // SearchAsync then checks the new barcode for duplicates again instead of reusing an
            // item id that belonged to the old one.
            _selectedBarcodeItemId = null;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Set only by SetSelectedBarcodeItemAsync and sent as FilterModel.ItemId. While it is
    /// non-null, SearchAsync skips the duplicate check.
    /// </summary>
    private Guid? _selectedBarcodeItemId; // حدد العنصر من نتيجة البحث عن الباركود المكرر
    
    private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
    public ProductSearch SelectedProductSearch
    {
        get => _selectedProductSearch;
        set
        {
            // Switching mode clears both inputs, so a stale name or barcode is not sent under the
            // other mode. Clearing ItemBarcode also clears the duplicate-barcode pick. Exactly one
            // of the two input boxes is made visible afterwards.
            _selectedProductSearch = value;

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

    /// <summary>
    /// Starts as true to match the default ByBarcode mode.
    /// </summary>
    private bool _cmbBarcodeVisibility = true;
    public bool CmbBarcodeVisibility
    {
        get => _cmbBarcodeVisibility;
        set { _cmbBarcodeVisibility = value; OnPropertyChange(); }
    }

    private bool _cmbNameVisibility;
    public bool CmbNameVisibility
    {
        get => _cmbNameVisibility;
        set { _cmbNameVisibility = value; OnPropertyChange(); }
    }

    /// <summary>
    /// Doubles as the in-flight flag of ReloadAsync: it is false while a request runs, and
    /// ReloadAsync sets it back to true on every exit path.
    /// </summary>
    private bool _isSearchEnabled = true;
    public bool IsSearchEnabled
    {
        get { return _isSearchEnabled; }
        set { _isSearchEnabled = value; OnPropertyChange(); }
    }

    private bool _isAllowedToGetItemMovementData;
    public bool IsAllowedToGetItemMovementData
    {
        get => _isAllowedToGetItemMovementData;
        set
        {
            _isAllowedToGetItemMovementData = value;
            OnPropertyChange();
        }
    }

    #endregion

    #region Functions

    public async Task LoadAsync()
    {
        // A missing permission is reported and the inventories are left unloaded.
        if (!CanView())
        {
            _services.DisplayMessage(Messages.DontHavePermission);
            return;
        }

        await LoadInventoriesAsync();
    }

    /// <summary>
    /// An invalid response returns silently and leaves the previous list and selection as they
    /// were. Exceptions are logged, not shown to the user.
    /// </summary>
    private async Task LoadInventoriesAsync()
    {
        try
        {
            using ERPApp app = await _services.InitializeAsync();

            Response<List<KeyValuePair>> inventoryResponse = await app.ItemMovement.GetInventoriesAsync();
            if (!inventoryResponse.IsValid)
                return;

            // The Guid.Empty key marks "all inventories". ReloadAsync turns that key into a null
            // InventoryId, so no inventory filter is applied.
            List<KeyValuePair> allInventories = new()
                                                { new KeyValuePair() { Key = Guid.Empty, Value = TranslationSource.Instance["FilterAllOption"] } }; // كل المخازن
            allInventories.AddRange(inventoryResponse.Model);

            InventoryRows.Replace(allInventories);
            // Picks the prepended "all" entry, so the first search covers every inventory.
            SelectedInventory = InventoryRows.FirstOrDefault(); // كل المخازن
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovements / LoadInventoriesAsync ", null, ex);
        }
    }

    public async Task SearchAsync()
    {
        // The search stops when DateTimeHelper.CompareDate returns true for the chosen From/To
        // pair.
        if (DateTimeHelper.CompareDate(SearchDateFrom, SearchDateTo))
        {
            _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
            return;
        }
        

        // Barcodes are checked for duplicates only in barcode mode, with a non-blank barcode, and
        // when no item has been picked yet for this barcode. If the check finds two or more items,
        // the search stops here and resumes in SetSelectedBarcodeItemAsync once the view reports
        // the user's choice.
        bool openManySameBarcodeItems = SelectedProductSearch == ProductSearch.ByBarcode
                                && _selectedBarcodeItemId == null
                                && !string.IsNullOrWhiteSpace(ItemBarcode);
        
        if (openManySameBarcodeItems)
        {
            openManySameBarcodeItems = await OpenSameBarcodeItemsIfManyAsync();
        }

        if (openManySameBarcodeItems) return;

        // A new search always starts from page 1, so a page number left over from an earlier,
        // longer result cannot point past the end.
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    #region [- Double Barcode Picker -]

    /// <summary>
    /// Returns true only when the picker was raised. For example, a barcode shared by three items
    /// raises OpenItemsSameBarcodeView with three pairs and returns true. A single match, no match,
    /// an invalid response or an exception returns false, and SearchAsync then searches by the
    /// barcode alone.
    /// </summary>
    private async Task<bool> OpenSameBarcodeItemsIfManyAsync()
    {
        try
        {
            Response<List<KeyValuePair>> response;
            using (ERPApp app = await _services.InitializeAsync())
            {
                // The barcode is trimmed here; ReloadAsync sends the untrimmed ItemBarcode.
                response = await app.Item.GetItemsByBarCodeAsync(ItemBarcode!.Trim());
            }
            
            // The ERPApp is already disposed at this point, because the using block closes before
            // the event is raised.
            if (!response.IsValid || response.Model == null || response.Model.Count < 2)
                return false;

            OpenItemsSameBarcodeView.Invoke(this, new ObservableCollection<KeyValuePair>(response.Model));
            return true;
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovements / OpenSameBarcodeItemsIfManyAsync ", ItemBarcode, ex);
            return false;
        }
    }

    /// <summary>
    /// Called by the view with the item the user picked from the duplicate list. A null pick, such
    /// as a cancelled dialog, leaves the state unchanged and runs no search.
    /// </summary>
    public async Task SetSelectedBarcodeItemAsync(KeyValuePair? item)
    {
        if (item is null) return;

        _selectedBarcodeItemId = item.Key;

        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    #endregion
    
    
    /// <summary>
    /// Shared by SearchAsync, SetSelectedBarcodeItemAsync, OpenSourceDocumentAsync and the
    /// pagination callback. A call that arrives while another request is in flight returns at once.
    /// It does not queue, so a rapid page click during a search is dropped.
    /// </summary>
    private async Task ReloadAsync()
    {
        if (!IsSearchEnabled)
            return;

        IsSearchEnabled = false;

        // The snapshot is taken before the await, so edits made while the request runs apply only
        // to the next reload. Both ItemSeacrchValue and ItemBarcode are sent, together with
        // ProductSearch, and the server decides which one applies.
        FilterModel model = new()
        {
            DateFrom = SearchDateFrom,
            DateTo = SearchDateTo,
            SearchItem = ItemSeacrchValue,
            ProductSearch = SelectedProductSearch,
            ItemBarcode = ItemBarcode,
            ItemId = _selectedBarcodeItemId,
            ItemMovementType = ItemMovementType,
            InventoryId = SelectedInventory is not null && SelectedInventory.Key != Guid.Empty
                ? SelectedInventory.Key
                : null,

            CurrentPage = Pagination.CurrentPage,
            PageSize = Pagination.PageSize,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
        };

        try
        {
            using ERPApp app = await _services.InitializeAsync();

            Response<PaginationModel<OutputModel>> response = await app.ItemMovement.SearchAsync(model);
            // An invalid response keeps the previous grid rows and total on screen and shows the
            // response's message.
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                IsSearchEnabled = true;
                return;
            }

            // An empty page clears the grid and sets the total count and value to zero, so the
            // rows and total of the previous search do not linger.
            if (response.Model.Data.Count() < 1)
            {
                ItemMovementGridRows.Clear();
                Pagination.UpdateTotal(0);
                TotelValue = 0;
            }
            else
            {
                ItemMovementGridRows.Replace(response.Model.Data.ToGrid()!);
                Pagination.UpdateTotal(response.Model.Total);
                // A null TotalValue counts as 0. The value is rounded to three decimals, for
                // example 1234.56789 becomes 1234.568.
                TotelValue = decimal.Round(response.Model.TotalValue ?? 0, 3);
            }

            IsSearchEnabled = true;
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovements / SearchAsync ", model, ex);
            IsSearchEnabled = true;
        }
    }

    /// <summary>
    /// Fills the name-search dropdown list. The current pick is cleared first, so a previously
    /// chosen item does not stay selected while its text no longer matches. This method does not
    /// open the dropdown itself.
    /// </summary>
    private async Task FilterItemAsync(string itemSeacrchValue)
    {
        try
        {
            ItemSelectedRow = null;

            using ERPApp app = await _services.InitializeAsync();

            Response<List<PurchaseItemModel>> itemResponse = await app.ItemMovement.FilterItemAsync(itemSeacrchValue);
            if (!itemResponse.IsValid)
            {
                _services.DisplayMessage(itemResponse);
                return;
            }

            // Replaces in place, so the combo box stays bound to the same ItemRows instance.
            ItemRows.Replace(itemResponse.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovement / FilterItemAsync ", null, ex);
        }
    }

    /// <summary>
    /// Setting ItemSeacrchValue to null also empties the suggestions and closes the dropdown.
    /// Setting ItemBarcode to empty clears the duplicate-barcode pick. The inventory goes back to
    /// the first entry, which is "all" once LoadAsync has run. No reload is triggered; the grid is
    /// simply cleared.
    /// </summary>
    public async Task ClearSearchAsync()
    {
        SearchDateFrom = DateTime.Now.Date;
        SearchDateTo = DateTime.Now.Date;
        ItemSeacrchValue = null;
        ItemMovementGridRows.Clear();
        ItemBarcode = string.Empty;
        ItemMovementType = default;
        SelectedInventory = InventoryRows.FirstOrDefault();

        // Lets a synchronous body fit the Task-returning signature the RelayCommand expects.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Shows a read-only report for the document behind the selected movement, found by the row's
    /// OperationNumber. One ERPApp serves every lookup of the chosen branch.
    /// </summary>
    public async Task GetOperationDetailsAsync()
    {
        if(ItemMovementSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelecteItemMovementBefore);
            return;
        }

        try
        {
            using ERPApp app = await _services.InitializeAsync();

            switch (ItemMovementSelectedRow.ItemMovementType)
            {
                // Opening-stock movements are fetched through the same purchase lookup as purchase
                // bills. When the lookup returns no model, the switch exits with no window and no
                // message. The sale, recovered and damage branches below work the same way.
                case ItemMovementType.FirstPeriodProductos:
                case ItemMovementType.PurchaseBill:
                {
                    var response = await app.ItemMovement.GetPurchaseWithDetailsByNumber(ItemMovementSelectedRow.OperationNumber);
                    if (response.Model is not null)
                    {
                        new PurchasInvoiceReport(response.Model).Show();
                        return;
                    }
                    break;
                }
                case ItemMovementType.RecoveredPurchase:
                {
                    var response = await app.ItemMovement.GetRecoveredPurchaseWithDetailsByNumber(ItemMovementSelectedRow.OperationNumber);
                    if (response.Model is not null)
                    {
                        new RecoveredPurchaseReport(response.Model).Show();
                        return;
                    }
                    break;
                }
                case ItemMovementType.SaleBill:
                {
                    var response = await app.ItemMovement.GetSalesInvoiceAsync(ItemMovementSelectedRow.OperationNumber);
                    if (response.Model is not null)
                    {
                        new SalesInvoiceReport(response.Model).Show();
                        return;
                    }
                    break;
                }
                case ItemMovementType.RecoveredSale:
                {
                    var response =
                        await app.ItemMovement.GetRecoveredSalesInvoiceAsync(ItemMovementSelectedRow
                            .OperationNumber);
                    if (response.Model is not null)
                    {
                        new RecoveredSaleReport(response.Model).Show();
                        return;
                    }
                    break;
                }
                case ItemMovementType.Damage:
                {
                    var response = await app.ItemMovement.GetDamageAsync(ItemMovementSelectedRow.OperationNumber);
                    if (response.Model is not null)
                    {
                        new ItemDamageReport(response.Model).Show();
                        return;
                    }
                    break;
                }
                // Manual recovered documents are found by number through the index search, which
                // takes the first match. The report is built from that screen's own view model,
                // with its details loaded before the window opens.
                case ItemMovementType.ManualRecoveredPurchase:
                {
                    var selectedManualPurchase =
                        await FindManualRecoveredPurchaseAsync(app, ItemMovementSelectedRow.OperationNumber);

                    if (selectedManualPurchase is null)
                    {
                        _services.DisplayMessage(Messages.GeneralNotFound);
                        return;
                    }

                    ManualRecoveredPurchases.IndexViewModel manualPurchaseViewModel = new()
                    {
                        SelectedManualRecoveredPurchase = selectedManualPurchase
                    };

                    await manualPurchaseViewModel.LoadSelectedDetailsAsync();
                    new ManualRecoveredPurchaseReport(manualPurchaseViewModel).Show();
                    return;
                }
                case ItemMovementType.ManualRecoveredSale:
                {
                    var selectedManualSale = await FindManualRecoveredSaleAsync(app, ItemMovementSelectedRow.OperationNumber);

                    if (selectedManualSale is null)
                    {
                        _services.DisplayMessage(Messages.GeneralNotFound);
                        return;
                    }

                    ManualRecoveredSales.IndexViewModel manualSaleViewModel = new()
                    {
                        SelectedManualRecoveredSale = selectedManualSale
                    };

                    await manualSaleViewModel.LoadSelectedDetailsAsync();
                    new ManualRecoveredSaleReport(manualSaleViewModel).Show();
                    return;
                }
                // Transfers and exchange recoveries both resolve to an inventory movement with the
                // same number. If the details request is invalid, the report still opens, with
                // whatever the new view model's detail collection holds.
                case ItemMovementType.ExchangeRecovery:
                case ItemMovementType.Transfer:
                {
                    var response = await app.InventoryMovement.IndexAsync(new Core.Models.InventoryMovements.FilterModel { Number = ItemMovementSelectedRow.OperationNumber });
                    var inventoryMovement = response.IsValid ? response.Model.FirstOrDefault() : null;

                    if (inventoryMovement is null)
                    {
                        _services.DisplayMessage(Messages.GeneralNotFound);
                        return;
                    }

                    // Passes null! as the window because the view model is used here only to carry
                    // the header row and detail rows to the report.
                    InventoryMovements.IndexViewModel transferViewModel = new(null!)
                    {
                        InventoryMovementSelectedRow = inventoryMovement.Grid()
                    };

                    var detailsResponse = await app.InventoryMovement.GetInventoryMovementDetailsById(inventoryMovement.Id);

                    if (detailsResponse.IsValid)
                        transferViewModel.InventoryMovementDetailGridRows.Replace(detailsResponse.Model.ToOutputModel()!);

                    new InventoryMovementReport(transferViewModel).Show();
                    return;
                }
                // Movement types not listed above have no report, and the user is told so.
                default:
                    _services.DisplayMessage(NoSourceDocumentMessage);
                    break;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovements / GetOperationDetailsAsync ", null, ex);
        }
    }
    

    /// <summary>
    /// Opens the editable form of the selected movement's source document as a workspace tab. Only
    /// purchase bills, sales, recovered and manual recovered documents open a tab; the other listed
    /// types tell the user which screen edits them, and unknown types report that there is no
    /// source document.
    /// </summary>
    public async Task OpenSourceDocumentAsync()
    {
        if (ItemMovementSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelecteItemMovementBefore);
            return;
        }

        try
        {
            switch (ItemMovementSelectedRow.ItemMovementType)
            {
                case ItemMovementType.PurchaseBill:
                {
                    Guid purchaseInvoiceId;
                    // The using block closes the ERPApp once the id is known, so no connection
                    // stays open while the tab is built. A missing model shows the response's
                    // message and stops.
                    using (var app = await _services.InitializeAsync())
                    {
                        var response = await app.ItemMovement.GetPurchaseWithDetailsByNumber(ItemMovementSelectedRow.OperationNumber);
                        if (response.Model is null)
                        {
                            _services.DisplayMessage(response);
                            return;
                        }

                        purchaseInvoiceId = response.Model.Id;
                    }

                    // The key contains the document id, so each document gets at most one edit
                    // tab. If that tab is already open it is brought to the front and the grid is
                    // not reloaded.
                    var key = $"PurchaseInvoiceEdit:{purchaseInvoiceId}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    // The purchase invoice view gets a fresh list view model with a null! window.
                    // The lambda lets TabHost attach its own handler to the form's CloseRequested
                    // event.
                    var form = OpenViewHelper.CreatePurchaseInvoiceView(purchaseInvoiceId, false, new PurchaseInvoices.IndexViewModel(null!));
                    TabHost.Open(key, form, TranslationSource.Instance["EditPurchaseInvoiceTabTitle"],
                        h => form.CloseRequested += h, true);
                    break;
                }
                case ItemMovementType.SaleBill:
                {
                    Guid salesInvoiceId;
                    using (var app = await _services.InitializeAsync())
                    {
                        var response = await app.ItemMovement.GetSalesInvoiceAsync(ItemMovementSelectedRow.OperationNumber);
                        if (response.Model is null)
                        {
                            _services.DisplayMessage(response);
                            return;
                        }

                        salesInvoiceId = response.Model.Id;
                    }

                    var key = $"SalesInvoiceEdit:{salesInvoiceId}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    // For a sales invoice the helper picks the view and returns a tab; only its
                    // Content is hosted here, under this method's own key and title.
                    var tab = OpenViewHelper.OpenAppropriateSalesInvoiceViewForUpdate(salesInvoiceId, true);
                    TabHost.Open(key, tab.Content, TranslationSource.Instance["EditSalesInvoiceTabTitle"], true);
                    break;
                }
                case ItemMovementType.RecoveredSale:
                {
                    Guid recoveredSaleId;
                    using (var app = await _services.InitializeAsync())
                    {
                        var response = await app.ItemMovement.GetRecoveredSalesInvoiceAsync(ItemMovementSelectedRow.OperationNumber);
                        if (response.Model is null)
                        {
                            _services.DisplayMessage(response);
                            return;
                        }

                        recoveredSaleId = response.Model.Id;
                    }

                    var key = $"RecoveredSaleEdit:{recoveredSaleId}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    // The recovered sale form loads itself from the id alone, with no list view
                    // model or close hook passed to it.
                    TabHost.Open(key, new View.RecoveredSales.RecoveredSalesEditForm(recoveredSaleId),
                        TranslationSource.Instance["EditRecoveredSaleTabTitle"], true);
                    break;
                }
                case ItemMovementType.RecoveredPurchase:
                {
                    Guid recoveredPurchaseId;
                    using (var app = await _services.InitializeAsync())
                    {
                        var response = await app.ItemMovement.GetRecoveredPurchaseWithDetailsByNumber(ItemMovementSelectedRow.OperationNumber);
                        if (response.Model is null)
                        {
                            _services.DisplayMessage(response);
                            return;
                        }

                        recoveredPurchaseId = response.Model.Id;
                    }

                    var key = $"RecoveredPurchaseEdit:{recoveredPurchaseId}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    // The recovered purchase form is also built from the id alone, the same way as
                    // the recovered sale form.
                    TabHost.Open(key, new RecoveredPurchaseForm(recoveredPurchaseId),
                        TranslationSource.Instance["EditRecoveredPurchaseTabTitle"], true);
                    break;
                }
                case ItemMovementType.ManualRecoveredSale:
                {
                    // Manual recovered documents are looked up by number through the shared
                    // finder, not through the ItemMovement service, and a missing match shows
                    // GeneralNotFound.
                    IxdaLor.ERP.Core.Models.ManualRecoveredSales.OutputModel? manualSale;
                    using (var app = await _services.InitializeAsync())
                    {
                        manualSale = await FindManualRecoveredSaleAsync(app, ItemMovementSelectedRow.OperationNumber);
                    }

                    if (manualSale is null)
                    {
                        _services.DisplayMessage(Messages.GeneralNotFound);
                        return;
                    }

                    var key = $"ManualRecoveredSaleEdit:{manualSale.Id}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    // Gets a fresh manual recovered sales list view model, and TabHost is handed a
                    // hook on CloseRequested, as for purchase invoices.
                    var manualSaleForm = new ManualRecoveredSaleForm(manualSale.Id, new ViewModel.ManualRecoveredSales.IndexViewModel());
                    TabHost.Open(key, manualSaleForm, TranslationSource.Instance["EditManualRecoveredSaleTabTitle"],
                        h => manualSaleForm.CloseRequested += h, true);
                    break;
                }
                case ItemMovementType.ManualRecoveredPurchase:
                {
                    IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.OutputModel? manualPurchase;
                    using (var app = await _services.InitializeAsync())
                    {
                        manualPurchase = await FindManualRecoveredPurchaseAsync(app, ItemMovementSelectedRow.OperationNumber);
                    }

                    if (manualPurchase is null)
                    {
                        _services.DisplayMessage(Messages.GeneralNotFound);
                        return;
                    }

                    var key = $"ManualRecoveredPurchaseEdit:{manualPurchase.Id}";
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                    if (existing is not null) { TabPanelViewModel.Current!.SelectedWorkspaceTab = existing; return; }

                    var manualPurchaseForm = new ManualRecoveredPurchaseForm(manualPurchase.Id, new ViewModel.ManualRecoveredPurchases.IndexViewModel());
                    TabHost.Open(key, manualPurchaseForm, TranslationSource.Instance["EditManualRecoveredPurchaseTabTitle"],
                        h => manualPurchaseForm.CloseRequested += h, true);
                    break;
                }
                // These types have no edit tab here; each message names the screen where that
                // movement is edited, and the method returns without reloading.
                case ItemMovementType.ExchangeRecovery:
                case ItemMovementType.Transfer:
                    _services.DisplayMessage(TranslationSource.Instance["MovementEditedFromInventoryTransferScreen"]);
                    return;
                case ItemMovementType.FirstPeriodProductos:
                    _services.DisplayMessage(TranslationSource.Instance["MovementEditedFromFirstPeriodScreen"]);
                    return;
                case ItemMovementType.Damage:
                    _services.DisplayMessage(TranslationSource.Instance["MovementEditedFromItemDamageScreen"]);
                    return;
                case ItemMovementType.PeriodicInventory:
                    _services.DisplayMessage(TranslationSource.Instance["MovementEditedFromPeriodicInventoryScreen"]);
                    return;
                case ItemMovementType.InternalBranchSale:
                case ItemMovementType.InternalBranchPurchase:
                    _services.DisplayMessage(TranslationSource.Instance["MovementEditedFromInternalBranchSaleScreen"]);
                    return;
                default:
                    _services.DisplayMessage(NoSourceDocumentMessage);
                    return;
            }

            // Reached only after a new tab has been opened. It refreshes the grid with the current
            // filters and page right away, before anything in the tab is saved.
            await ReloadAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("ItemMovements / OpenSourceDocumentAsync ", null, ex);
        }
    }

    /// <summary>
    /// A getter, so each use reads the text again from TranslationSource in the current language.
    /// </summary>
    private static string NoSourceDocumentMessage => TranslationSource.Instance["NoSourceDocumentForMovement"];

    /// <summary>
    /// Returns the first manual recovered sale with the given number. It returns null when the
    /// response is invalid or nothing matches, and callers show GeneralNotFound for that. It uses
    /// the caller's ERPApp and does not dispose it.
    /// </summary>
    private static async Task<IxdaLor.ERP.Core.Models.ManualRecoveredSales.OutputModel?> FindManualRecoveredSaleAsync(ERPApp app, int number)
    {
        var response = await app.ManualRecoveredSales.IndexAsync(new IxdaLor.ERP.Core.Models.ManualRecoveredSales.FilterModel { Number = number });
        return response.IsValid ? response.Model.FirstOrDefault() : null;
    }

    /// <summary>
    /// The purchase counterpart of FindManualRecoveredSaleAsync: first match by number, null when
    /// the response is invalid or nothing matches, and the caller keeps ownership of the ERPApp.
    /// </summary>
    private static async Task<IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.OutputModel?> FindManualRecoveredPurchaseAsync(ERPApp app, int number)
    {
        var response = await app.ManualRecoveredPurchases.IndexAsync(new IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.FilterModel { Number = number });
        return response.IsValid ? response.Model.FirstOrDefault() : null;
    }



    /// <summary>
    /// The one permission gate in this class, used by LoadAsync and as the can-execute check of all
    /// four commands.
    /// </summary>
    private bool CanView()
    {
        return _currentUser.HasPermission(Core.EnumPermission.ViewItemMovement);
    }
    #endregion
}
