/*
 * Builds a purchase invoice as a list of item rows and saves it either as a new invoice or as an
 * edit of a loaded one. Rows come from three kinds of source: manual entry (search by name or
 * barcode, pick a measure unit, enter price and quantity), Excel sheets read through
 * ExportImportExecl and FirstProductosValidation, or SQL Server databases read through Connect.
 * Every path appends to PurchaseInvoiceDetailsRows and then recomputes TotelPurchasePrice, which
 * also resets PaidValue. SaveCommand runs SafeCreateAsync, which calls CreateAsync when Id is
 * empty and EditAsync otherwise. IdempotentId ties each save call to the form state it was started
 * from. GetEditExtendPurchaseWithDetailsById loads an existing invoice and sets Id, so the next
 * save becomes an edit.
 */
using System.Collections.ObjectModel;
using System.Windows;
using OfficeOpenXml;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.Currencies;
using IxdaLor.ERP.Wpf.Extentions.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Extentions.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Extension.TrimDecimalExtensions;
using IWindow = IxdaLor.ERP.Wpf.IxdaLorApp.IWindow;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseFirstProductos.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.EditModel;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;

/// <summary>
/// Derives from NotifyPropertyChanged, so each setter that calls OnPropertyChange updates the WPF
/// bindings. The setters that skip it (IsEditPrice, IsEditQuantity) change state without updating
/// the view.
/// </summary>
public class FormViewModel : NotifyPropertyChanged
{
    private ERPServices _services;
    private FirstProductosValidation _validation;
    private AccountCustomRow? _paymentMethodSelectedRow;
    private KeyValuePair? _inventorySelectedRow;
    private KeyValuePair? _accountSelectedRow;
    private int _number;
    private string? _note;
    private decimal _totelPrice;
    private ObservableCollection<AccountCustomRow> _paymentMethodRows = new ObservableCollection<AccountCustomRow>();
    private ObservableCollection<KeyValuePair> _inventoryRows = new ObservableCollection<KeyValuePair>();
    private ObservableCollection<KeyValuePair> _accountRows = new ObservableCollection<KeyValuePair>();
    private DateTime _date = DateTime.Now;
    private ObservableCollection<PurchaseFirstProductosRow> _purchaseInvoiceDetailsRows =
        new ObservableCollection<PurchaseFirstProductosRow>();

    private PurchaseFirstProductosRow? _purchaseInvoiceSelectedRow;
    private OutputModel? _currencieSelectedRow;
    private ObservableCollection<OutputModel> _currencieRows = new ObservableCollection<OutputModel>();
    /// <summary>
    /// Starts from the stored print setting, so a freshly opened form follows it until the user
    /// toggles IsPrint.
    /// </summary>
    private bool _isPrint = ERPSettingProperty.PrintPurchaseInvoices;
    private ObservableCollection<MeasureUnitWQuntityModel> _itemRows =
        new ObservableCollection<MeasureUnitWQuntityModel>();

    private MeasureUnitWQuntityModel? _itemSelectedRow;
    private ItemMeasureUnitModel? _measureUnitSelectedRow;
    private ObservableCollection<ItemMeasureUnitModel> _measureUnitRows =
        new ObservableCollection<ItemMeasureUnitModel>();

    private bool _isDropDown;
    /// <summary>
    /// Starts at 1, the same value that ClearNewPurchaseInvoiceDetailsAsync and ClearAsync restore
    /// after each row or form reset.
    /// </summary>
    private decimal _quantity = decimal.One;
    private decimal _price;
    private bool _canChangePrice;
    private decimal _editPrice;
    private decimal _editQuantity;
    private bool _isEditPrice = false;
    private bool _isEditQuantity = false;
    /// <summary>
    /// Staging list for the spreadsheet import in ImportAlshelSystemAsync. Rows are collected here,
    /// renamed when names repeat, and sent to CreateItemAsync. The list is emptied in the finally
    /// of CreateImportedAlshelItemsAsync.
    /// </summary>
    public List<ImportAlShelPurshaseInvoice> ImportAlShelPurshaseInvoices { get; set; } = new();
    /// <summary>
    /// Staging list shared by the three database import paths. Each path fills it after an
    /// empty-row check, and ImportJalnolixAsync sends it to CreateItemAsync and then empties it in
    /// its finally block.
    /// </summary>
    public List<ImportJalnolixPurshaseInvoice> ImportJalnolixPurshaseInvoice { get; set; } = new();

    private string _itemSeacrchValue;
    private decimal _paidValue;
    private string _itemBarcode;
    private readonly ExportImportExecl? _exportImportExecl;
    private readonly IndexViewModel? _indexViewModel;
    private readonly Connect _connect;
    /// <summary>
    /// Rows the user removed from the grid. EditAsync sends them as removed details. Re-adding a
    /// row with the same item, unit and expiry day takes the earlier copy off this list, so it is
    /// not sent as removed.
    /// </summary>
    private ObservableCollection<PurchaseFirstProductosRow> PurchaseInvoiceRemoveddetails = new();
    private bool _cmbNameVisibility;
    private bool _cmbBarcodeVisibility = true;
    private DateTime _expiryDate = DateTime.Now;
    private int _day;
    private int _month;
    private int _year;
    private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
    private bool _expiryDateVisibility = false;
    private bool _isTwoMeasureUnitVisbilty = false;
    private bool _isNotTwoMeasureUnitVisbilty = false;
    private bool _canExcute = true;
    /// <summary>
    /// Suffix counter used only inside RenameSameItemsAlshelSystemAsync(string). It is reset to 0
    /// after each repeated name so the next name starts its own numbering.
    /// </summary>
    int count;
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    /// <summary>
    /// Scratch row for one Excel line. ImportInvoiceAsync replaces it for each sheet row.
    /// GetItemMeasureUnitFromExcelAsync fills MeasureUnit and GetItemByBarCodeFromExcelAsync fills
    /// Item, and then AddItemToListFromExcelAsync reads both.
    /// </summary>
    private PurchaseInvoiceDetailsRow purchaseInvoiceDetailsFromExcelRow = new PurchaseInvoiceDetailsRow();
    /// <summary>
    /// Starts with an empty delegate, so GetItemByBarCodeAsync can raise it without a null check
    /// even when no view has subscribed.
    /// </summary>
    public event EventHandler<ObservableCollection<KeyValuePair>>? OpenItemsSameBarcodeView = delegate { };
    /// <summary>
    /// Wires the services, the validation and the Excel helper, and sets the expiry-date visibility
    /// from the view-type setting. It then creates the commands and the first IdempotentId.
    /// </summary>
    public FormViewModel(IWindow window, IndexViewModel viewModel, Connect connect)
    {

        _services = new ERPServices(window);
        _exportImportExecl = new ExportImportExecl();
        _validation = new FirstProductosValidation();
        _indexViewModel = viewModel;
        // A missing Connect fails construction at once, because every database import path calls
        // it without further checks.
        _connect = connect ?? throw new ArgumentNullException(nameof(connect));
        HideAndVisiblByView();
        // Every command except NewCommand is enabled only while the current user holds the
        // AddPurchaseFirstProductos permission, as checked by CanCreate.
        SaveCommand = new RelayCommand(SafeCreateAsync, () => CanCreate());
        NewCommand = new RelayCommand(ClearAsync, () => true);
        AddItemToList = new RelayCommand(AddItemToListAsync, () => CanCreate());
        RemoveItemFromList = new RelayCommand(RemoveItemFromListAsync, () => CanCreate());
        EditPriceCommand = new RelayCommand(ChangeItemPrice, () => CanCreate());
        EditQuantityCommand = new RelayCommand(ChangeItemQuantity, () => CanCreate());
        ImportAlshelSystemCommand = new RelayCommand(ImportAlshelSystemAsync, () => CanCreate());
        ImportInvoiceCommand = new RelayCommand(ImportInvoiceAsync, () => CanCreate());
        ImportInvoiceWithItemCommand = new RelayCommand(ImportInvoiceWithItemAsync, () => CanCreate());
        (IdempotentId) = Guid.NewGuid();
    }
    public RelayCommand SaveCommand { get; }
    public RelayCommand ImportInvoiceWithItemCommand { get; }
    public RelayCommand NewCommand { get; }
    public RelayCommand AddItemToList { get; }
    public RelayCommand RemoveItemFromList { get; }
    public RelayCommand EditPriceCommand { get; }
    public RelayCommand EditQuantityCommand { get; }
    public RelayCommand ImportInvoiceCommand { get; }
    public RelayCommand ImportAlshelSystemCommand { get; }
    /// <summary>
    /// Token for the current form state. SafeCreateAsync captures it, and CreateAsync and EditAsync
    /// return early when it no longer matches. ClearAsync issues a new one after each successful
    /// save, so a call still carrying the old token does nothing.
    /// </summary>
    public Guid IdempotentId { get; private set; }
    /// <summary>
    /// An empty Guid means the form holds a new invoice. A value set by
    /// GetEditExtendPurchaseWithDetailsById routes saving to EditAsync.
    /// </summary>
    public Guid Id { get; set; }
    public ObservableCollection<AccountCustomRow> PaymentMethodsRows
    {
        get
        {
            return _paymentMethodRows;
        }
        set
        {
            _paymentMethodRows = value;
            OnPropertyChange();
        }
    }
    public ObservableCollection<KeyValuePair> InventoryRows
    {
        get
        {
            return _inventoryRows;
        }
        set
        {
            _inventoryRows = value;
            OnPropertyChange();
        }
    }
    public ObservableCollection<KeyValuePair> AccountRows
    {
        get
        {
            return _accountRows;
        }
        set
        {
            _accountRows = value;
            OnPropertyChange();
        }
    }

    public AccountCustomRow? PaymentMethodSelectedRow
    {
        get
        {
            return _paymentMethodSelectedRow;
        }
        set
        {
            _paymentMethodSelectedRow = value;
            OnPropertyChange();
        }
    }
    public KeyValuePair? InventorySelectedRow
    {
        get
        {
            return _inventorySelectedRow;
        }
        set
        {
            _inventorySelectedRow = value;
            OnPropertyChange();
        }
    }
    public OutputModel? CurrencieSelectedRow
    {
        get
        {
            return _currencieSelectedRow;
        }
        set
        {
            _currencieSelectedRow = value;
            OnPropertyChange();
        }
    }
    public KeyValuePair? AcountSelectedRow
    {
        get
        {
            return _accountSelectedRow;
        }
        set
        {
            _accountSelectedRow = value;
            OnPropertyChange();
        }
    }

    public int Number
    {
        get
        {
            return _number;
        }
        set
        {
            _number = value;
            OnPropertyChange();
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
            OnPropertyChange();
        }
    }

    public string? Note
    {
        get
        {
            return _note;
        }
        set
        {
            _note = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Running invoice total. The setter also copies the new total into PaidValue, so any later
    /// change to the total overwrites a paid value the user typed.
    /// </summary>
    public decimal TotelPurchasePrice
    {
        get
        {
            return _totelPrice;
        }
        set
        {
            _totelPrice = value;
            OnPropertyChange();
            PaidValue = TotelPurchasePrice;
        }
    }

    public decimal PaidValue
    {
        get
        {
            return _paidValue;
        }
        set
        {
            _paidValue = value;
            OnPropertyChange();
        }
    }



    public ObservableCollection<PurchaseFirstProductosRow> PurchaseInvoiceDetailsRows
    {
        get
        {
            return _purchaseInvoiceDetailsRows;
        }
        set
        {
            _purchaseInvoiceDetailsRows = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Selecting a grid row enables the edit controls and loads EditPrice and EditQuantity from
    /// that row. ChangeItemPrice and ChangeItemQuantity then work on that row. Clearing the
    /// selection only disables price changes.
    /// </summary>
    public PurchaseFirstProductosRow? PurchaseInvoiceSelectedRow
    {
        get
        {
            return _purchaseInvoiceSelectedRow;
        }
        set
        {
            _purchaseInvoiceSelectedRow = value;
            OnPropertyChange();
            if (PurchaseInvoiceSelectedRow is not null)
            {
                CanChangePrice = true;
                EditPrice = PurchaseInvoiceSelectedRow.PriceLiby;
                EditQuantity = PurchaseInvoiceSelectedRow.Quantity;
            }
            else
            {
                CanChangePrice = false;
            }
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
            OnPropertyChange();
        }
    }

    public ObservableCollection<OutputModel> CurrencieRows
    {
        get
        {
            return _currencieRows;
        }
        set
        {
            _currencieRows = value;
            OnPropertyChange();
        }
    }



    public ObservableCollection<MeasureUnitWQuntityModel> ItemRows
    {
        get
        {
            return _itemRows;
        }
        set
        {
            _itemRows = value;
            OnPropertyChange();

        }
    }

    /// <summary>
    /// Choosing an item starts loading its measure units through GetItemMeasureUnitAsync. The
    /// setter does not wait for that call, so MeasureUnitRows and MeasureUnitSelectedRow are filled
    /// when the call finishes.
    /// </summary>
    public MeasureUnitWQuntityModel? ItemSelectedRow
    {
        get
        {
            return _itemSelectedRow;
        }
        set
        {
            _itemSelectedRow = value;
            OnPropertyChange();

            if (ItemSelectedRow is not null)
            {
                GetItemMeasureUnitAsync(ItemSelectedRow.Item.Key).GetAwaiter();
            }
        }
    }

    public ObservableCollection<ItemMeasureUnitModel> MeasureUnitRows
    {
        get
        {
            return _measureUnitRows;
        }
        set
        {
            _measureUnitRows = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Picking a unit closes the item drop-down, and clearing the unit reopens it. A unit whose
    /// Quantity is above 1 sets IsTwoMeasureUnitVisbilty. For example, Quantity 12 makes it true
    /// and Quantity 1 makes it false.
    /// </summary>
    public ItemMeasureUnitModel? MeasureUnitSelectedRow
    {
        get
        {
            return _measureUnitSelectedRow;
        }
        set
        {
            _measureUnitSelectedRow = value;
            OnPropertyChange();

            if (MeasureUnitSelectedRow is not null)
            {
                IsDropDown = false;
                if (MeasureUnitSelectedRow.Quantity > 1)
                {
                    IsTwoMeasureUnitVisbilty = true;

                }
                else
                {
                    IsTwoMeasureUnitVisbilty = false;
                }
            }
            else
            {
                IsDropDown = true;
            }
        }
    }

    public bool IsDropDown
    {
        get
        {
            return _isDropDown;
        }
        set
        {
            _isDropDown = value;
            OnPropertyChange();
        }
    }

    public decimal Quantity
    {
        // The getter passes the stored value through TrimDecimal. Bindings and the row totals
        // built in AddItemToListAsync read that form rather than the raw field.
        get => _quantity.TrimDecimal();
        set
        {
            _quantity = value;
            OnPropertyChange();
        }
    }

    public decimal Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
            OnPropertyChange();
        }
    }
    public DateTime ExpiryDate
    {
        get
        {
            return _expiryDate;
        }
        set
        {
            _expiryDate = value;
            OnPropertyChange();
        }
    }
    public int Day
    {
        get
        {
            return _day;
        }
        set
        {
            _day = value;
            OnPropertyChange();
        }
    }
    public int Month
    {
        get
        {
            return _month;
        }
        set
        {
            _month = value;
            OnPropertyChange();
        }
    }
    public int Year
    {
        get
        {
            return _year;
        }
        set
        {
            _year = value;
            OnPropertyChange();
        }
    }
    public bool CanChangePrice
    {
        get
        {
            return _canChangePrice;
        }
        set
        {
            _canChangePrice = value;
            OnPropertyChange();
        }
    }
    public decimal EditPrice
    {
        get
        {
            return _editPrice;
        }
        set
        {
            _editPrice = value;
            OnPropertyChange();
        }
    }
    public decimal EditQuantity
    {
        get => _editQuantity.TrimDecimal();
        set
        {
            _editQuantity = value;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Set by ChangeItemPrice to report whether the last edit was applied. Its setter raises no
    /// change notification.
    /// </summary>
    public bool IsEditPrice
    {
        get
        {
            return _isEditPrice;
        }
        set
        {
            _isEditPrice = value;
        }
    }
    public bool IsEditQuantity
    {
        get
        {
            return _isEditQuantity;
        }
        set
        {
            _isEditQuantity = value;
        }
    }
    /// <summary>
    /// Runs only when the text actually changes. Text that is not blank starts FilterItemAsync
    /// unless it equals the selected item's name. That check stops a search that would clear the
    /// item just chosen. Blank text clears the item and its units.
    /// </summary>
    public string ItemSeacrchValue
    {
        get
        {
            return _itemSeacrchValue;
        }
        set
        {
            if (ItemSeacrchValue != value)
            {

                _itemSeacrchValue = value;
                OnPropertyChange();
                if (!string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    // Not awaited: the setter returns at once and ItemRows is replaced when the
                    // search completes.
                    if (ItemSelectedRow?.Item.Value != value)
                    {
                        FilterItemAsync().GetAwaiter();
                    }
                }
                else if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    ItemSelectedRow = null;
                    MeasureUnitRows.Clear();
                }
            }
        }
    }
    public bool CanExcute
    {
        get
        {
            return _canExcute;
        }
        set
        {
            _canExcute = value;
            OnPropertyChange();
        }
    }
    public event EventHandler? CloseFrom;

    public event EventHandler? Loading;
    public event EventHandler? EndLoading;
    public string ItemBarcode
    {
        get
        {
            return _itemBarcode;
        }
        set
        {
            _itemBarcode = value;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Switching between barcode and name search empties the unit list and both inputs. Setting
    /// ItemSeacrchValue to null passes through its blank branch, which also clears ItemSelectedRow.
    /// Only the combo box for the chosen mode stays visible.
    /// </summary>
    public ProductSearch SelectedProductSearch
    {
        get => _selectedProductSearch;
        set
        {
            _selectedProductSearch = value;
            MeasureUnitRows.Clear();
            ItemSeacrchValue = default!;
            ItemBarcode = default!;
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
        get
        {
            return _cmbBarcodeVisibility;
        }
        set
        {
            _cmbBarcodeVisibility = value;
            OnPropertyChange();
        }
    }
    public bool CmbNameVisibility
    {
        get
        {
            return _cmbNameVisibility;
        }
        set
        {
            _cmbNameVisibility = value;
            OnPropertyChange();
        }
    }
    public bool ExpiryDateVisibility
    {
        get
        {
            return _expiryDateVisibility;
        }
        set
        {
            _expiryDateVisibility = value;
            OnPropertyChange();
            // UnExpiryDateVisibility is computed from this flag, so its change has to be announced
            // here for bindings to refresh.
            OnPropertyChange(nameof(UnExpiryDateVisibility));
        }
    }
    public bool UnExpiryDateVisibility => !ExpiryDateVisibility;
    public bool IsTwoMeasureUnitVisbilty
    {
        get
        {
            return _isTwoMeasureUnitVisbilty;
        }
        set
        {
            _isTwoMeasureUnitVisbilty = value;
            OnPropertyChange();
            // IsNotTwoMeasureUnitVisbilty reads the negation of this flag, so its binding is
            // refreshed at the same time.
            OnPropertyChange(nameof(IsNotTwoMeasureUnitVisbilty));
        }
    }
    public bool IsNotTwoMeasureUnitVisbilty
    {
        get => !IsTwoMeasureUnitVisbilty;
        set
        {
            _isNotTwoMeasureUnitVisbilty = value;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Shows the expiry-date controls only when the configured view type is
    /// SecondPurchaseInvoiceView. The method has no real asynchronous work and only awaits a
    /// completed task.
    /// </summary>
    private async void HideAndVisiblByView()
    {
        if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView)
        {
            ExpiryDateVisibility = true;
        }
        else
        {
            ExpiryDateVisibility = false;
        }

        await Task.CompletedTask;
    }
    #region Import
    #region ImportAlshel
    /// <summary>
    /// Reads every row of the chosen sheet, starting at row 1, into ImportAlShelPurshaseInvoices,
    /// keeping rows that pass IsAlShelEmptyRow. It then renames repeated item names, creates the
    /// items, and appends the created rows to the grid. Loading and EndLoading bracket the work for
    /// the view.
    /// </summary>
    public async Task ImportAlshelSystemAsync()
    {
        // The grid is emptied before the file dialog opens, so cancelling the dialog still leaves
        // an empty list.
        PurchaseInvoiceDetailsRows.Clear();
        var path = _services.ShowEmportDiloge();
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }
        Loading?.Invoke(this, null);

        var totalRows = 0;
        await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
           {
               var worksheet = _exportImportExecl.UploadExcel(path);

               if (worksheet is null)
               {
                   return;
               }

               totalRows = worksheet.Dimension.Rows;
               var inputModel = new ImportAlShelPurshaseInvoice();
               // No header row is skipped here. A header line is kept only if
               // CreateImportAlShelModel and IsAlShelEmptyRow accept it.
               for (int i = 1; i <= totalRows; i++)
               {
                   inputModel = await _validation.CreateImportAlShelModel(worksheet, i);
                   if (inputModel is not null)
                   {
                       if (await _validation.IsAlShelEmptyRow(inputModel))
                           ImportAlShelPurshaseInvoices.Add(inputModel);

                   }
               }
           });
        // Renaming runs before creation so that no two staged rows reach CreateItemAsync with the
        // same item name.
        await RenameSameItemsAlshelSystemAsync();

        EndLoading?.Invoke(this, null);
    }
    private async Task RenameSameItemsAlshelSystemAsync()
    {
        await Task.CompletedTask;
        // Collects each ItemName that occurs more than once. For example, names A, B, A, C, A give
        // the list [A].
        var repeatedItemNames = ImportAlShelPurshaseInvoices
            .OrderBy(i => i.ItemName)
            .GroupBy(i => new { i.ItemName })
            .Select(w => new { w.Key.ItemName, Count = w.Count() })
            .ToList()
            .Where(g => g.Count > 1)
            .Select(c => c.ItemName)
            .ToList();
        // ToList forces the lazy Select to run the per-name rename for each repeated name. Each
        // call awaits only a completed task, so all renaming finishes here before items are
        // created.
        repeatedItemNames.Select(i => RenameSameItemsAlshelSystemAsync(i)).ToList();
        await CreateImportedAlshelItemsAsync();
    }
    private async Task RenameSameItemsAlshelSystemAsync(string itemName)
    {
        await Task.CompletedTask;


        // Walks the rows sorted by name and leaves the first match as it is, then appends " 1", "
        // 2" and so on. Three rows named A become A, A 1 and A 2.
        foreach (var v in ImportAlShelPurshaseInvoices.OrderBy(i => i.ItemName))
        {
            if (itemName == v.ItemName)
            {
                if (count > 0)
                {
                    v.ItemName += " " + count;

                }
                count++;
            }
        }
        // Resetting here keeps the numbering for the next repeated name starting from the
        // unchanged first row.
        count = 0;
    }
    /// <summary>
    /// Sends the staged rows to CreateItemAsync and turns the returned rows into grid rows. An
    /// invalid response leaves the grid unchanged. The staging list is emptied and CanExcute
    /// restored in the finally block, whatever the outcome.
    /// </summary>
    private async Task CreateImportedAlshelItemsAsync()
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseFirstProductos
                    .CreateItemAsync(ImportAlShelPurshaseInvoices);
                if (!response.IsValid)
                {
                    return;
                }

                // Only the rows returned by the service are added. Their Id is used as the item
                // key of each grid row.
                if (response.Model.Count > 0)
                {
                    await AddCreatedAlshelItemsToListAsync(response.Model);

                }
                ImportAlShelPurshaseInvoices.Clear();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / ImportAlshelSystemAsync1 ", ImportAlShelPurshaseInvoices, ex);
        }
        finally
        {
            ImportAlShelPurshaseInvoices.Clear();
            CanExcute = true;
        }
    }
    /// <summary>
    /// Maps each created import to the item and unit key-value pairs and passes the expiry day,
    /// month and year taken from the same ExpiryDate.
    /// </summary>
    private async Task AddCreatedAlshelItemsToListAsync(List<ImportAlShelPurshaseInvoice> imports)
    {
        foreach (var item in imports)
        {
            await AddItemToAlsahelListAsync(
                new KeyValuePair
                {
                    Key = item.Id,
                    Value = item.ItemName
                },
                new KeyValuePair
                {
                    Key = item.ItemMeasureUnit.Key,
                    Value = item.ItemMeasureUnit.Value
                },
                item.ExpiryDate,
                item.PurshasePicePrice,
                item.PiceQuantity,
                item.ExpiryDate.Month,
                item.ExpiryDate.Year,
                item.ExpiryDate.Day);
        }
    }
    /// <summary>
    /// Appends one imported row without running the manual-entry validation. It then selects the
    /// row, recomputes the total and resets the entry fields.
    /// </summary>
    public async Task AddItemToAlsahelListAsync(KeyValuePair item, KeyValuePair measureUnitSelectedRow, DateTime expiryDate, decimal price, decimal quantity, int month, int year, int day)
    {
        var NewPurchaseInvoiceDetailsRow = new PurchaseFirstProductosRow
        {
            Item = item,
            MeasureUnit = measureUnitSelectedRow,
            ExpiryDate = expiryDate,
            PriceLiby = price,
            Quantity = quantity,
            TotallItemPriceLiby = quantity * price,
            Month = month,
            Year = year,
            Day = day
        };

        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);


        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
        // TotelPriceCalculation adds Price times Quantity from the entry fields. TotelCalculation
        // then replaces the total with the sum of all row totals, so the final value is that sum.
        TotelPriceCalculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
    }
    #endregion
    /// <summary>
    /// Imports an Excel sheet from row 2 on, so row 1 is treated as a header. Rows that cannot be
    /// read, have an unparsed expiry date, or have no matching item or unit are collected with a
    /// reason. After the loop the user is offered a file listing the skipped rows.
    /// </summary>
    public async Task ImportInvoiceAsync()
    {
        PurchaseInvoiceDetailsRows.Clear();
        var path = _services.ShowEmportDiloge();
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }
        Loading?.Invoke(this, null);
        var totalRows = 0;
        var skippedRows = new List<SkippedImportRowModel>();
        var worksheet = _exportImportExecl.UploadExcel(path);

        if (worksheet is null)
        {
            EndLoading?.Invoke(this, null);
            return;
        }
        totalRows = worksheet.Dimension.Rows;
        // The counter is also the sheet row number recorded in each skipped-row entry.
        var i = 2;
        while (i <= totalRows)
        {
            purchaseInvoiceDetailsFromExcelRow = new PurchaseInvoiceDetailsRow();
            var inputModel = await _validation.CreateImportModel(worksheet, i);
            if (inputModel is null)
            {
                skippedRows.Add(new SkippedImportRowModel
                {
                    RowNumber = i,
                    Reason = TranslationSource.Instance["ImportRowReadFailedReason"]
                });
            }
            else if (inputModel.ExpiryParseFailed)
            {
                skippedRows.Add(new SkippedImportRowModel
                {
                    RowNumber = i,
                    ItemNumber = inputModel.ItemNumber,
                    FirstBarcode = inputModel.Barcode,
                    Reason = string.Format(TranslationSource.Instance["ExpiryDateParseFailedReasonFormat"], inputModel.RawExpiryCellText)
                });
            }
            else
            {

                // A row with BoxQuantity above 1 first tries a unit whose Quantity is above 1,
                // using the box price and quantity. If that lookup fails, the else-if tries the
                // single-piece unit with the piece price and quantity. For example, BoxQuantity 6
                // for an item with no box unit is imported as pieces. A row is skipped only when
                // both lookups fail.
                if (inputModel.BoxQuantity > decimal.One && await GetItemByBarCodeFromExcelAsync(inputModel.Barcode, true))
                {
                    // AddItemToListFromExcelAsync reads ExpiryDate, Price and Quantity from these
                    // properties, so they must be set just before the call.
                    ExpiryDate = inputModel.ExpiryDate;
                    Price = inputModel.BoxPrice;
                    Quantity = inputModel.BoxQuantity;
                    await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow, i, inputModel.Barcode, skippedRows);
                }
                else if (!await GetItemByBarCodeFromExcelAsync(inputModel.Barcode, false))
                {
                    skippedRows.Add(new SkippedImportRowModel
                    {
                        RowNumber = i,
                        ItemNumber = inputModel.ItemNumber,
                        FirstBarcode = inputModel.Barcode,
                        Reason = TranslationSource.Instance["BarcodeNotFoundOrNoMatchingUnitReason"]
                    });
                }
                else
                {
                    ExpiryDate = inputModel.ExpiryDate;
                    Price = inputModel.PicePrice;
                    Quantity = inputModel.PiceQuantity;
                    await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow, i, inputModel.Barcode, skippedRows);
                }
            }

            i++;

        }
        EndLoading?.Invoke(this, null);
        // Reports the rows now in the grid against totalRows minus the header. For 51 sheet rows
        // with 47 added, this shows 47 against 50.
        _services.DisplayMessage(string.Format(Messages.VlidQuantityRow, PurchaseInvoiceDetailsRows.Count.ToString(),
            (totalRows - 1).ToString()));
        if (skippedRows.Count > 0)
        {
            PromptAndExportSkippedRows(skippedRows);
        }
    }
    /// <summary>
    /// Asks whether to export the skipped rows, lets the user choose a target .xlsx path, writes
    /// the rows and confirms the saved path. Declining at either prompt ends quietly. Errors are
    /// logged, not raised.
    /// </summary>
    private void PromptAndExportSkippedRows(List<SkippedImportRowModel> rows)
    {
        try
        {
            var promptMessage = string.Format(TranslationSource.Instance["SkippedRowsExportConfirmFormat"], rows.Count);
            if (!_services.Confirm(promptMessage))
            {
                return;
            }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = TranslationSource.Instance["SaveSkippedItemsDialogTitle"],
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                FileName = $"SkippedFirstPeriodItems_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx"
            };

            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            ExportImportExecl.CreateSkippedImportExcel(rows, saveFileDialog.FileName);
            _services.DisplayMessage(string.Format(TranslationSource.Instance["SkippedItemsFileSavedFormat"], rows.Count, saveFileDialog.FileName));
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / FormViewModel / PromptAndExportSkippedRows ", null, ex);
        }
    }
    /// <summary>
    /// Builds a row from the scratch row's item and unit and the current ExpiryDate, Price and
    /// Quantity. A row that fails IsImportCorrectAsync is recorded in skippedRows when a list is
    /// passed, and is otherwise dropped. A valid row is added, selected and totalled, and the entry
    /// fields are reset.
    /// </summary>
    public async Task AddItemToListFromExcelAsync(PurchaseInvoiceDetailsRow importPurshaseInvoice, int rowNumber = 0, string? barcode = null, List<SkippedImportRowModel>? skippedRows = null)
    {
        var NewPurchaseInvoiceDetailsRow = new PurchaseFirstProductosRow
        {
            Item = importPurshaseInvoice.Item,
            MeasureUnit = importPurshaseInvoice.MeasureUnit,
            ExpiryDate = ExpiryDate,
            PriceLiby = Price,
            Quantity = Quantity,
            TotallItemPriceLiby = Quantity * Price
        };
        if (!await _validation.IsImportCorrectAsync(NewPurchaseInvoiceDetailsRow))
        {
            skippedRows?.Add(new SkippedImportRowModel
            {
                RowNumber = rowNumber,
                Name = NewPurchaseInvoiceDetailsRow.Item.Value,
                FirstBarcode = barcode,
                FirstMeasureUnit = NewPurchaseInvoiceDetailsRow.MeasureUnit.Value,
                Reason = TranslationSource.Instance["ItemValidationFailedReason"]
            });
            return;
        }

        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);


        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
        TotelPriceCalculation();
        TotelCalculation();
        // ClearNewPurchaseInvoiceDetailsAsync finishes synchronously, so blocking on it here
        // returns immediately.
        ClearNewPurchaseInvoiceDetailsAsync().GetAwaiter().GetResult();
    }
    /// <summary>
    /// Resolves a barcode to an item and then to the unit that matches hasBox. The item is written
    /// into the scratch row only after a unit is found. Any invalid response, missing unit or
    /// exception yields false.
    /// </summary>
    public async Task<bool> GetItemByBarCodeFromExcelAsync(string itemBarcode, bool hasBox)
    {
        try
        {
            Response<MeasureUnitWQuntityModel?> response ;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.PurchaseInvoice.GetItemByBarCodeAsync(itemBarcode);
            }
            if (!response.IsValid)
            {
                return false;
            }
            // The unit lookup runs before the item is stored, so a failed box lookup leaves the
            // scratch row without an item for the piece retry.
            if (!await GetItemMeasureUnitFromExcelAsync(response.Model.Item.Key, hasBox))
            {
                return false;
            }
            purchaseInvoiceDetailsFromExcelRow.Item = new KeyValuePair
            {
                Key = response.Model.Item.Key,
                Value = response.Model.Item.Value
            };
            return true;
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeFromExcelAsync ", ItemBarcode, ex);
            return false;
        }


    }  
    /// <summary>
    /// From the item's units, takes the first one with Quantity above 1 when hasBox is true, or
    /// exactly 1 otherwise, and stores it in the scratch row. For units with quantities 1, 6 and
    /// 12, hasBox picks 6 and no box picks 1.
    /// </summary>
    private async Task<bool> GetItemMeasureUnitFromExcelAsync(Guid id, bool hasBox)
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseInvoice.GetItemMeasureUnitsByItemIdAsync(id);
                if (!response.IsValid)
                {
                    return false;
                }
                ItemMeasureUnitModel? model;
                if (hasBox)
                {
                    model = response.Model.Where(i => i.Quantity > 1).FirstOrDefault();
                }
                else
                {
                    model = response.Model.Where(i => i.Quantity == 1).FirstOrDefault();

                }
                if (model is null)
                {
                    return false;
                }
                purchaseInvoiceDetailsFromExcelRow.MeasureUnit = new KeyValuePair
                {
                    Key = model.MeasureUnit.Key,
                    Value = model.MeasureUnit.Value
                };
                return true;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / GetItemMeasureUnitAsync ", null, ex);
            return false;
        }

    }

    #region ImportJalnolix
    /// <summary>
    /// Checks that the database exists, then creates the items it holds before reading its invoice
    /// rows. Creating items first is what lets the later CreateItemAsync call produce rows keyed to
    /// them. Each failure or empty result shows a message and stops the import.
    /// </summary>
    public async Task ImportJalnolixSystemAsync(bool oldVersion)
    {
        PurchaseInvoiceDetailsRows.Clear();

        var connectionString = _services.GetSqlServerConnectionString();
        var instenceName = _services.GetDataSource();
        if (!_connect.PharmacyDatabaseIsExist(connectionString))
        {
            _services.DisplayMessage(Messages.JalnolixdatabaseNotFound);
            return;
        }
        // oldVersion switches both reads to the V2 queries on Connect.
        var ImportItemsData = (oldVersion)
            ? await _connect.GetItemDataV2Async(instenceName) 
            : await _connect.GetItemDataAsync(instenceName);
        if (ImportItemsData is null)
        {
            _services.DisplayMessage(Messages.ErroreOnGetItemDataFromDatabase);
            return;
        }
        // Item creation reports nothing back, so the import goes on to read invoice rows whether
        // or not it succeeded.
        await ImportJalnolixItemAsync(ImportItemsData);
        var Import = (oldVersion) 
            ? await _connect.GetDataV2Async(instenceName) 
            : await _connect.GetDataAsync(instenceName);
        if (Import is null)
        {
            _services.DisplayMessage(Messages.ErroreOnGetDataFromDatabase);
            return;
        }
        if (Import.Count < 1)
        {
            _services.DisplayMessage("JalnolixDatabaseIsEmpty");
            return;
        }
        // Only rows accepted by IsJalnolixEmptyRow are staged. ImportJalnolixAsync then creates
        // and adds them.
        foreach (var item in Import)
        {
            if (await _validation.IsJalnolixEmptyRow(item))
                ImportJalnolixPurshaseInvoice.Add(item);

        }
        await ImportJalnolixAsync();
    }
    /// <summary>
    /// Needs a selected SQL Server instance, finds the matching database name through Connect,
    /// reads its invoice rows and stages them. Unlike the other database paths it has no
    /// item-creation step before the invoice rows.
    /// </summary>
    public async Task ImportTraderSystemSystemAsync()
    {
        PurchaseInvoiceDetailsRows.Clear();

        string instanceName = _services.GetDataSource();
        if (string.IsNullOrWhiteSpace(instanceName))
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerMessage"]);
            return;
        }

        // Builds a Windows-authentication connection string for the selected instance. No database
        // is named in it; the database name is resolved on the next line.
        var connectionString = "Data Source=" + instanceName + ";Integrated Security=True;TrustServerCertificate=True;";
        var dbName = await _connect.ResolveTraderSystemDatabaseAsync(connectionString);
        if (string.IsNullOrWhiteSpace(dbName))
        {
            _services.DisplayMessage(TranslationSource.Instance["TraderSystemDatabaseNotFoundMessage"]);
            return;
        }

        _services.DisplayMessage(string.Format(TranslationSource.Instance["FetchingOpeningItemsFromDatabaseFormat"], dbName));
        var traderInvoice = await _connect.GetTraderSystemPurchaseInvoiceAsync(connectionString, dbName);
        if (traderInvoice is null)
        {
            _services.DisplayMessage(TranslationSource.Instance["TraderFirstPeriodInvoiceFetchErrorMessage"]);
            return;
        }
        if (traderInvoice.Count < 1)
        {
            _services.DisplayMessage(TranslationSource.Instance["NoOpeningQuantityItemsInTraderDatabaseMessage"]);
            return;
        }

        // Earlier staged rows are dropped, so only this database's rows reach ImportJalnolixAsync.
        ImportJalnolixPurshaseInvoice.Clear();
        foreach (var item in traderInvoice)
        {
            if (await _validation.IsJalnolixEmptyRow(item))
                ImportJalnolixPurshaseInvoice.Add(item);
        }
        await ImportJalnolixAsync();
    }
    /// <summary>
    /// Same sequence as ImportJalnolixSystemAsync: check the database exists, create its items,
    /// then read, stage and import its purchase invoice rows. Progress messages are shown between
    /// the steps.
    /// </summary>
    public async Task ImportShwehdiSoftSystemAsync()
    {
        PurchaseInvoiceDetailsRows.Clear();

        var connectionString = _services.GetSqlServerConnectionString();
        var instenceName = _services.GetDataSource();

        if (!_connect.ShwehdiSoftDatabaseIsExist(connectionString))
        {
            _services.DisplayMessage(TranslationSource.Instance["ShwehdiSoftDatabaseNotFoundMessage"]);
            return;
        }

        _services.DisplayMessage(TranslationSource.Instance["FetchingItemsFromShwehdiSoftMessage"]);
        var ImportItemsData = await _connect.GetShwehdiSoftItemDataAsync(connectionString);
        if (ImportItemsData is null)
        {
            _services.DisplayMessage(TranslationSource.Instance["ItemsFetchFromDatabaseErrorMessage"]);
            return;
        }
        if (ImportItemsData.Count < 1)
        {
            _services.DisplayMessage(TranslationSource.Instance["NoItemsInShwehdiSoftDatabaseMessage"]);
            return;
        }
        await ImportJalnolixItemAsync(ImportItemsData);

        _services.DisplayMessage(TranslationSource.Instance["FetchingPurchaseInvoicesFromShwehdiSoftMessage"]);
        var shwehdiInvoices = await _connect.GetShwehdiSoftPurchaseInvoicesAsync(connectionString);
        if (shwehdiInvoices is null)
        {
            _services.DisplayMessage(TranslationSource.Instance["PurchaseInvoicesFetchFromDatabaseErrorMessage"]);
            return;
        }
        if (shwehdiInvoices.Count < 1)
        {
            _services.DisplayMessage(TranslationSource.Instance["NoPurchaseInvoicesInShwehdiSoftDatabaseMessage"]);
            return;
        }

        ImportJalnolixPurshaseInvoice.Clear();
        foreach (var item in shwehdiInvoices)
        {
            if (await _validation.IsJalnolixEmptyRow(item))
                ImportJalnolixPurshaseInvoice.Add(item);
        }
        await ImportJalnolixAsync();
    }
    /// <summary>
    /// Sends the item list to CreateJalnolixItemAsync. Failures are logged and not reported to the
    /// caller. CanExcute is restored in the finally block.
    /// </summary>
    private async Task ImportJalnolixItemAsync(List<ItemWithUnitsJalnolixImportModel> ImportItemsData)
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseFirstProductos
                    .CreateJalnolixItemAsync(ImportItemsData);
                if (!response.IsValid)
                {
                    return;
                }


            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / ImportJalnolixItemAsync ", ImportItemsData, ex);
        }
        finally
        {
            CanExcute = true;
        }
    }
    /// <summary>
    /// Creates the staged database rows through CreateItemAsync and appends the returned ones to
    /// the grid. The staging list is emptied and CanExcute restored on every exit.
    /// </summary>
    private async Task ImportJalnolixAsync()
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseFirstProductos
                    .CreateItemAsync(ImportJalnolixPurshaseInvoice);
                if (!response.IsValid)
                {
                    return;
                }

                if (response.Model.Count > 0)
                {
                    await AddCreatedJalnolixItemsToListAsync(response.Model);

                }
                ImportJalnolixPurshaseInvoice.Clear();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / ImportJalnolixPurshaseInvoice ", ImportJalnolixPurshaseInvoice, ex);
        }
        finally
        {
            ImportJalnolixPurshaseInvoice.Clear();
            CanExcute = true;
        }
    }
    private async Task AddCreatedJalnolixItemsToListAsync(List<ImportJalnolixPurshaseInvoice> imports)
    {
        // Iterates a copy of the returned list, so the loop works on a fixed snapshot of the rows.
        var itemsToImport = imports.ToList();

        foreach (var item in itemsToImport)
        {
            // Rows without an expiry date get 0 for month, year and day, the same values
            // ClearNewPurchaseInvoiceDetailsAsync uses for empty entry fields.
            await AddItemToJalnolixListAsync(
                new KeyValuePair
                {
                    Key = item.Id,
                    Value = item.ItemName
                },
                new KeyValuePair
                {
                    Key = item.ItemMeasureUnit.Key,
                    Value = item.ItemMeasureUnit.Value
                },
                item.ExpiryDate,
                item.PurshasePicePrice,
                item.PiceQuantity,
                item.ExpiryDate is not null ? item.ExpiryDate.Value.Month : 0,
                item.ExpiryDate is not null ? item.ExpiryDate.Value.Year : 0,
                item.ExpiryDate is not null ? item.ExpiryDate.Value.Day : 0);
        }
    }
    /// <summary>
    /// Same as AddItemToAlsahelListAsync, but accepts a null expiry date. The row is stored without
    /// validation, then selected and totalled, and the entry fields are reset.
    /// </summary>
    public async Task AddItemToJalnolixListAsync(KeyValuePair item, KeyValuePair measureUnitSelectedRow, DateTime? expiryDate, decimal price, decimal quantity, int month, int year, int day)
    {
        var NewPurchaseInvoiceDetailsRow = new PurchaseFirstProductosRow
        {
            Item = item,
            MeasureUnit = measureUnitSelectedRow,
            ExpiryDate = expiryDate,
            PriceLiby = price,
            Quantity = quantity,
            TotallItemPriceLiby = quantity * price,
            Month = month,
            Year = year,
            Day = day
        };

        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);


        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
        TotelPriceCalculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
    }
    #endregion
    #endregion
    /// <summary>
    /// Fills the lookup lists and the next invoice number from one preload call. It preselects the
    /// first payment method, the preloaded account and the currency whose Name equals the fixed
    /// literal below. An invalid response is shown and leaves the lists untouched.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseFirstProductos.PreloadAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                PaymentMethodsRows.Replace(response.Model.PaymentMethods.ToCustomGrids());
                InventoryRows.Replace(response.Model.Inventorys);
                CurrencieRows.Replace(response.Model.Currencies);
                Number = response.Model.LastInvoiceNumber;
                // The preload returns a single account, which is set as the selection directly
                // without being added to AccountRows.
                AcountSelectedRow = response.Model.Accounts;
                PaymentMethodSelectedRow = PaymentMethodsRows.FirstOrDefault();
                // Gives null when no currency has that exact name. CreateAsync then refuses to
                // save until a currency is chosen.
                CurrencieSelectedRow = CurrencieRows
                    .Where(i =>
                    i.Name == "دينار"
                    ).FirstOrDefault();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / LoadAsync ", null, ex);
            return;

        }
    }
    /// <summary>
    /// Clears the current item and units before searching, so a stale unit cannot be combined with
    /// a new search. The drop-down opens only when the search returns at least one item.
    /// </summary>
    private async Task FilterItemAsync()
    {
        try
        {
            ItemSelectedRow = null;
            MeasureUnitRows.Clear();
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseInvoice.FilterItemoldAsync(ItemSeacrchValue);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                ItemRows.Replace(response.Model);

                if (response.Model.Count > 0)
                {

                    IsDropDown = true;
                }
                else
                {
                    IsDropDown = false;

                }
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / FilterItemAsync ", null, ex);
        }

    }

    /// <summary>
    /// Replaces the unit list for the given item and preselects its first unit. That selection runs
    /// the MeasureUnitSelectedRow setter, which closes the drop-down.
    /// </summary>
    private async Task GetItemMeasureUnitAsync(Guid id)
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseInvoice.GetItemMeasureUnitsByItemIdAsync(id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                MeasureUnitRows.Replace(response.Model);
                MeasureUnitSelectedRow = MeasureUnitRows.FirstOrDefault();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / GetItemMeasureUnitAsync ", null, ex);
        }
    }

    /// <summary>
    /// Adds the manually entered item after checking that an item and unit are chosen and that
    /// IsCorrectAsync passes. A row with the same item, unit and expiry day replaces the existing
    /// one after confirmation. Otherwise the row is appended. In both cases the total is recomputed
    /// and the entry fields are reset.
    /// </summary>
    public async Task AddItemToListAsync()
    {
        if (ItemSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (MeasureUnitSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelectMeasurUnit);
            return;
        }

        // Second and Fourd view types store no expiry date on the row; any other view type stores
        // ExpiryDate. Day, Month and Year are copied in every case.
        DateTime? expiryDate = ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView
            ? ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView
                ? ExpiryDate
                : null
            : null;



        var NewPurchaseInvoiceDetailsRow = new PurchaseFirstProductosRow
        {
            Item = ItemSelectedRow.Item,
            MeasureUnit = MeasureUnitSelectedRow.MeasureUnit,
            ExpiryDate = expiryDate,
            PriceLiby = Price,
            Quantity = Quantity,
            TotallItemPriceLiby = Quantity * Price,
            Month = Month,
            Year = Year,
            Day = Day
        };
        if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
        {
            _services.DisplayMessage(_validation.Response);
            return;
        }

        #region

        foreach (var item in PurchaseInvoiceDetailsRows)
        {
            // Rows count as the same only when both expiry dates are present and fall on the same
            // calendar day. Two rows for one item and unit without expiry dates are therefore kept
            // side by side.
            if (item.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                 item.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key && (item.ExpiryDate is not null &&
                 NewPurchaseInvoiceDetailsRow.ExpiryDate is not null && item.ExpiryDate.Value.Date == NewPurchaseInvoiceDetailsRow.ExpiryDate.Value.Date))
            {
                if (!_services.Confirm(Messages.ReplaceItemInList))
                {
                    return;
                }
                // Takes the old row's value out of the total before the replacement is added.
                // TotelCalculation below then recomputes the full sum.
                TotelPurchasePrice -= item.PriceLiby * item.Quantity;
                // If this row was removed earlier during an edit, that copy is taken off the
                // removed list, so EditAsync does not send it as deleted.
                var resetRow = PurchaseInvoiceRemoveddetails.Where(i =>
                    i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
             i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key && (i.ExpiryDate is not null && NewPurchaseInvoiceDetailsRow.ExpiryDate is not null && i.ExpiryDate.Value.Date == NewPurchaseInvoiceDetailsRow.ExpiryDate.Value.Date)).FirstOrDefault();
                PurchaseInvoiceRemoveddetails.Remove(resetRow);
                PurchaseInvoiceDetailsRows.Remove(item);

                PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);

                PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

                TotelPriceCalculation();
                TotelCalculation();

                await ClearNewPurchaseInvoiceDetailsAsync();
                // The return comes right after the collection is changed, so the foreach never
                // advances over the modified collection.
                return;
            }
        }
        #endregion
        // The same removed-list cleanup as in the replacement branch, applied to a plain add.
        var resetRows = PurchaseInvoiceRemoveddetails.Where(i =>
            i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
     i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key && (i.ExpiryDate is not null && NewPurchaseInvoiceDetailsRow.ExpiryDate is not null && i.ExpiryDate.Value.Date == NewPurchaseInvoiceDetailsRow.ExpiryDate.Value.Date)).FirstOrDefault();
        PurchaseInvoiceRemoveddetails.Remove(resetRows);
        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);

        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

        TotelPriceCalculation();
        TotelCalculation();

        await ClearNewPurchaseInvoiceDetailsAsync();


    }
    /// <summary>
    /// Resets the entry fields to their defaults: quantity 1, price 0, expiry now, day, month and
    /// year 0, no item, unit or search text. It finishes synchronously.
    /// </summary>
    public async Task ClearNewPurchaseInvoiceDetailsAsync()
    {

        Quantity = decimal.One;
        Price = decimal.Zero;
        ExpiryDate = DateTime.Now;
        // Setting the text to null passes through the blank branch of ItemSeacrchValue, which also
        // clears ItemSelectedRow and MeasureUnitRows.
        ItemSeacrchValue = default!;
        ItemRows.Clear();
        MeasureUnitSelectedRow = null;
        ItemSelectedRow = null;
        IsDropDown = false;
        ItemBarcode = default!;
        Day = 0;
        Month = 0;
        Year = 0;
        await Task.CompletedTask;
    }
    /// <summary>
    /// Adds Price times Quantity from the entry fields, not from a row. Callers follow it with
    /// TotelCalculation, which sets the final sum.
    /// </summary>
    private void TotelPriceCalculation()
    {
        TotelPurchasePrice += Price * Quantity;
    }
    /// <summary>
    /// After confirmation, moves the selected row to PurchaseInvoiceRemoveddetails and takes its
    /// value off the total. If rows remain, the last one is selected.
    /// </summary>
    public async Task RemoveItemFromListAsync()
    {
        if (PurchaseInvoiceSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (!_services.Confirm(Messages.RemoveItemInList))
        {
            return;
        }
        // For quantity 3 at price 2.5, 7.5 is subtracted from the total.
        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        PurchaseInvoiceRemoveddetails.Add(PurchaseInvoiceSelectedRow);
        PurchaseInvoiceDetailsRows.Remove(PurchaseInvoiceSelectedRow);
        if (PurchaseInvoiceDetailsRows.Count > 0)
        {
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();
        }

        await ClearNewPurchaseInvoiceDetailsAsync();
    }

    /// <summary>
    /// Sets the total to the sum of TotallItemPriceLiby over all rows. Through the
    /// TotelPurchasePrice setter, this also sets PaidValue to the same sum.
    /// </summary>
    public void TotelCalculation()
    {
        TotelPurchasePrice = PurchaseInvoiceDetailsRows.Sum(i => i.TotallItemPriceLiby);
    }
    /// <summary>
    /// Applies EditPrice to the selected row and recomputes that row's total and the invoice total.
    /// A price of zero is accepted and only negative prices are refused. For quantity 3, changing
    /// the price from 2 to 5 turns the row total from 6 into 15.
    /// </summary>
    public async Task ChangeItemPrice()
    {
        if (PurchaseInvoiceSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (EditPrice < decimal.Zero)
        {
            _services.DisplayMessage(Messages.EditPriceMostBeMoreThanZero);
            IsEditPrice = false;
            return;
        }


        // The subtract-then-add adjustment is replaced anyway by the full recalculation in
        // TotelCalculation below.
        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        PurchaseInvoiceSelectedRow.PriceLiby = EditPrice;
        PurchaseInvoiceSelectedRow.TotallItemPriceLiby = PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        TotelPurchasePrice += PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
        IsEditPrice = true;

    }
    /// <summary>
    /// Applies EditQuantity to the selected row the same way ChangeItemPrice applies the price, but
    /// refuses zero as well as negative values. At price 4, quantity 2 becomes 5 and the row total
    /// moves from 8 to 20.
    /// </summary>
    public async Task ChangeItemQuantity()
    {
        if (PurchaseInvoiceSelectedRow is null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (EditQuantity <= decimal.Zero)
        {
            _services.DisplayMessage(Messages.EditQuantityMostBeMoreThanZero);
            IsEditQuantity = false;
            return;
        }

        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        PurchaseInvoiceSelectedRow.Quantity = EditQuantity;
        PurchaseInvoiceSelectedRow.TotallItemPriceLiby = PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        TotelPurchasePrice += PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.PriceLiby;
        TotelCalculation();
        IsEditQuantity = true;
        await ClearNewPurchaseInvoiceDetailsAsync();
    }

    /// <summary>
    /// Searches by the typed barcode. One match is selected together with its own unit list.
    /// Several matches fill ItemRows and raise OpenItemsSameBarcodeView so the user can pick one.
    /// No match changes nothing.
    /// </summary>
    public async Task GetItemByBarCodeAsync()
    {
        try
        {
            Response<List<MeasureUnitWQuntityModel>> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.PurchaseInvoice.FilterItemoldAsync(ItemBarcode);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            if (response.Model.Count() == 1)
            {
                var item = response.Model.FirstOrDefault()!;
                // This selection also starts GetItemMeasureUnitAsync, which replaces
                // MeasureUnitRows again when it finishes.
                ItemSelectedRow = item;
                MeasureUnitRows.Replace(item.ItemMeasureUnit);
                MeasureUnitSelectedRow = MeasureUnitRows.FirstOrDefault();
            }
            else if (response.Model.Count() > 1)
            {
                // ItemRows must hold the matches before the event fires, because SetSelectedItem
                // looks up the chosen key in that list.
                ItemRows.Replace(response.Model);
                OpenItemsSameBarcodeView(this, response.Model.ConverMeasureUnitWQuntityModelToKeyValuePair());
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
        }
    }
    /// <summary>
    /// Selects the row in ItemRows whose item key matches the choice made from several barcode
    /// matches. Its embedded unit list becomes MeasureUnitRows and its first unit is selected.
    /// </summary>
    public void SetSelectedItem(KeyValuePair item)
    {
        ItemSelectedRow = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
        MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit);
        MeasureUnitSelectedRow = MeasureUnitRows.FirstOrDefault();
    }
    /// <summary>
    /// Resets the form to a new, empty invoice. It issues a new IdempotentId, sets Id to the empty
    /// Guid so the next save creates, empties the rows and header fields, fetches the next invoice
    /// number and clears displayed errors.
    /// </summary>
    public async Task ClearAsync()
    {
        (IdempotentId) = Guid.NewGuid();
        Id = new Guid();
        ItemBarcode = default!;
        Price = decimal.Zero;
        PurchaseInvoiceDetailsRows.Clear();
        InventorySelectedRow = null;
        Number = 0;
        Date = DateTime.Now;
        ExpiryDate = DateTime.Now;
        Note = default!;
        // This is zero with scale 2, that is 0.00. Through the setter it also sets PaidValue to
        // 0.00 before the line below sets it to zero again.
        TotelPurchasePrice = new decimal(0, 0, 0, false, 2);
        ItemSeacrchValue = default!;
        Quantity = decimal.One;
        PaidValue = decimal.Zero;
        // Number was set to 0 above, and stays 0 if this call fails.
        await GetLastInvoiceNumberAsync();
        _services.ClearErrors();
    }
    /// <summary>
    /// Replaces Number with the service's last invoice number. An invalid response is shown and an
    /// exception is logged, and both leave Number unchanged.
    /// </summary>
    private async Task GetLastInvoiceNumberAsync()
    {
        try
        {
            using (var app = await _services.InitializeAsync(false))
            {
                var response = await app.PurchaseInvoice.GetLastInvoiceNumberAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                Number = response.Model;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / GetLastInvoiceNumberAsync ", null, ex);

        }
    }
    /// <summary>
    /// The path is chosen from Id: an empty Id creates and a set Id edits. The token is read before
    /// the call, so a form cleared in the meantime makes the target method return without saving.
    /// </summary>
    private async Task SafeCreateAsync()
    {
        var idempotentId = IdempotentId;
        if (Id == default)
        {
            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }
        else
        {
            await _services.SafeExcuteAsync(EditAsync, idempotentId);
        }
    }
    /// <summary>
    /// Validates the header and rows, builds an InputModel with fixed cash payment, favorite
    /// classification, exchange rate 1 and zero expenses and reductions, and sends it. On success
    /// the form is cleared. CanExcute is false while it runs and is restored in the finally block.
    /// </summary>
    public async Task CreateAsync(Guid idempotentId)
    {
        // A token captured before a ClearAsync no longer matches, so a second run of the same save
        // does nothing.
        if (idempotentId != IdempotentId)
        {
            return;
        }
        var model = new InputModel();
        try
        {
            CanExcute = false;
            // A form that already holds a loaded invoice must be cleared before it can create a
            // new one.
            if (Id != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            if (AcountSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelecteSupplierAccounts);
                return;
            }
            if (CurrencieSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectCurrencies);
                return;
            }
            if (InventorySelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            if (PaymentMethodSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }
            if (PurchaseInvoiceDetailsRows.Count < 1)
            {
                _services.DisplayMessage(Messages.TheInvoiceWasEmpty);
                return;
            }
            // The total, rounded to 3 places, may be at most 15 characters as text, counting the
            // decimal separator. 1234567890123.5 (15 characters) passes and 12345678901234.5 (16
            // characters) is refused.
            if (Decimal.Round(TotelPurchasePrice,3).ToString().Length >15)
            {
                _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
                return;
            }
            model.AccountId = AcountSelectedRow.Key;
            model.CurrencyId = CurrencieSelectedRow.Id;
            model.InventoryId = InventorySelectedRow.Key;
            model.UserId = _currentUser.Id;
            model.PaymentMethodId = PaymentMethodSelectedRow.Id;
            model.Number = Number;
            model.Classification = InvoiceClassification.Favorite;
            model.Type = PaymentType.cash;
            model.Date = Date;
            model.Note = Note;
            model.TotalPrice = TotelPurchasePrice;
            model.PaidValue = PaidValue;
            // Net total and total purchase are both set to the grid total, since this form takes
            // no expenses or reductions.
            model.TotelNet = TotelPurchasePrice;
            model.TotalPurchaseLiby = TotelPurchasePrice;
            model.ImagePath = "";
            model.SupplierInvoiceDate = DateTime.Now;
            model.NewExchangeRate = decimal.One;
            model.TotelExpenses = decimal.Zero;
            model.SupplierInvoiceNumber = "";
            model.TotelReduction = decimal.Zero;
            // ToModelInvoces converts the grid rows into the detail models that the service
            // expects.
            model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();
            Response response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.PurchaseFirstProductos.CreateAsync(model);
                _services.DisplayMessage(response);
                // The report window opens whenever IsPrint is set, before the response's validity
                // is checked.
                if (IsPrint)
                {
                    new PurchasInvoiceReport(this).Show();
                }
                if (!response.IsValid)
                {
                    return;
                }
                await ClearAsync();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseFirstProductos / CreatAsync ", model, ex);
        }
        finally
        {
            CanExcute = true;

        }
    }
    /// <summary>
    /// Loads the lookup lists and then the invoice with its details, and fills the form from it,
    /// which makes the next save an edit. The invoice's account, inventory and payment method are
    /// added to their lists when missing, so the selections can bind.
    /// </summary>
    public async Task GetEditExtendPurchaseWithDetailsById(Guid id)
    {
        Response<CustemExtendOutputModel> response;
        try
        {
            await LoadAsync();
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.PurchaseFirstProductos
                    .GetExtendPurchaseWithDetailsById(id);
                
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            if (AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault() == null)
            {
                AccountRows.Add(response.Model.TargetAccount);
            }
            AcountSelectedRow = AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault();
            // The currency is rebuilt from the invoice data rather than taken from CurrencieRows.
            CurrencieSelectedRow = new OutputModel
            {
                Code = response.Model.Currency.Code,
                ExchangeRate = response.Model.Currency.ExchangeRate,
                Id = response.Model.Currency.Id,
                IsEditable = response.Model.Currency.IsEditable,
                Name = response.Model.Currency.Name,
            };
            if (InventoryRows.Where(i => i.Key == response.Model.Inventory.Key).FirstOrDefault() == null)
            {
                InventoryRows.Add(response.Model.Inventory);
            }
            InventorySelectedRow = InventoryRows.Where(i => i.Key == response.Model.Inventory.Key).FirstOrDefault();
            if (PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault() == null)
            {
                PaymentMethodsRows.Add(response.Model.PaymentAccount.ToCustomGrid());
            }
            PaymentMethodSelectedRow = PaymentMethodsRows.Where(p => p.Id == response.Model.PaymentAccount.Id).FirstOrDefault();
            Number = response.Model.Number;
            // The form date is set to today instead of the stored invoice date.
            Date = DateTime.Now.Date;
            Note = response.Model.Note;
            TotelPurchasePrice = response.Model.TotelPrice;
            PaidValue = response.Model.PaidValue;
            Id = response.Model.Id;
            // The second total assignment sets TotelPurchasePrice to TotalPurchaseLiby. Through
            // the setter it also overwrites PaidValue with that value, replacing the value set two
            // lines above.
            TotelPurchasePrice = response.Model.TotalPurchaseLiby;
            // Replace keeps the same collection instance, so grid bindings stay attached.
            PurchaseInvoiceDetailsRows.Replace(response.Model.PurchaseInvoicedetails.ToOutputExtendPurchaseFirstModel());
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormViewModel / GetEditExtendPurchaseWithDetailsById ", ItemSelectedRow, ex);
        }
    }
    /// <summary>
    /// Runs the same validation as CreateAsync but requires a loaded Id. It sends the current rows
    /// and the removed rows to EditAsync. On success it prints if asked, refreshes the index list,
    /// clears the form and raises CloseFrom.
    /// </summary>
    public async Task EditAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
        {
            return;
        }
        var model = new EditModel();
        try
        {
            CanExcute = false;
            if (Id == default)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
                return;
            }
            if (AcountSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelecteSupplierAccounts);
                return;
            }
            if (CurrencieSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectCurrencies);
                return;
            }
            if (InventorySelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            if (PaymentMethodSelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }
            if (PurchaseInvoiceDetailsRows.Count < 1)
            {
                _services.DisplayMessage(Messages.TheInvoiceWasEmpty);
                return;
            }
            if (Decimal.Round(TotelPurchasePrice, 3).ToString().Length > 15)
            {
                _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
                return;
            }
            model.AccountId = AcountSelectedRow.Key;
            model.CurrencyId = CurrencieSelectedRow.Id;
            model.InventoryId = InventorySelectedRow.Key;
            model.UserId = _currentUser.Id;
            model.PaymentMethodId = PaymentMethodSelectedRow.Id;
            model.Number = Number;
            model.Classification = InvoiceClassification.Favorite;
            model.Date = Date;
            model.Note = Note;
            model.TotalPrice = TotelPurchasePrice;
            model.PaidValue = PaidValue;
            model.TotelNet = TotelPurchasePrice;
            model.TotalPurchaseLiby = TotelPurchasePrice;
            model.PurchaseInvoicedetails=PurchaseInvoiceDetailsRows.ToModelInvoces();
            // Rows removed during this edit are sent so the service can drop them from the stored
            // invoice.
            model.PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces();
            DateTime dateTime = DateTime.Now;
            // Keeps the chosen day and adds the current time of day. A Date at midnight saved at
            // 14:05:09 is sent as that day at 14:05:09.
            var purchase = new DateTime(Date.Year, Date.Month, Date.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
            model.Date = purchase;

            Response response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.PurchaseFirstProductos.EditAsync(Id, model);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrint)
                {
                    new PurchasInvoiceReport(this).Show();
                }
                // The list view is refreshed before the form closes, so it shows the edited
                // invoice.
                await _indexViewModel.SearchAsync();
                await ClearAsync();
                CloseFrom?.Invoke(this, null);
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoices / EditAsync ", model, ex);

        }
        finally
        {
            CanExcute = true;

        }

    }
    /// <summary>
    /// Reads a sheet from row 2 on and updates grid rows whose Id matches a sheet row, setting
    /// price, quantity, expiry date and row total. Sheet rows with no matching Id are ignored, and
    /// no rows are added or removed.
    /// </summary>
    protected async Task ImportInvoiceWithItemAsync()
    {
        var path = _services.ShowEmportDiloge();

        if (string.IsNullOrWhiteSpace(path))
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectFilePathMessage"]);
            return;
        }
        var excelWorksheet = _exportImportExecl.UploadExcel(path);
        if (excelWorksheet is null)
        {
            return;
        }
        var i = 2;
        while (i <= excelWorksheet.Dimension.Rows)
        {
            var inputModel = await _validation.CreateImportItemModel(excelWorksheet, i);
            if (inputModel is not null)
            {
                var item = PurchaseInvoiceDetailsRows.Where(d => d.Id == inputModel.Id).FirstOrDefault();
                if (item is not null)
                {
                    item.PriceLiby = inputModel.PriceLiby;
                    item.Quantity = inputModel.Quantity;
                    item.ExpiryDate = inputModel.ExpiryDate;
                    item.TotallItemPriceLiby = inputModel.PriceLiby * inputModel.Quantity;

                }
            }

            i++;
        }
        // The invoice total is recomputed once, after all matching rows are updated.
        TotelCalculation();
    }
    
    /// <summary>
    /// Used as the CanExecute test for the commands; it checks the current user's
    /// AddPurchaseFirstProductos permission.
    /// </summary>
    private bool CanCreate()
    {
        return _currentUser.HasPermission(Core.EnumPermission.AddPurchaseFirstProductos);
    }
}
