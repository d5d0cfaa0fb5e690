/*
 * Imports purchase-invoice lines from an Excel sheet, matches them against items known to the
 * server, and turns them into purchase invoice detail rows. ImportInvoiceWithItemAsync reads the
 * sheet and sends the rows to the server. Rows whose item is unknown are listed in ItemGridRow
 * until the user replaces them (ReplaceAsync) or adds a new item (RemoveAfterAdd).
 * AddItemsToListFromImportAsync then builds box and piece rows with reduced costs and profit
 * ratios; the Change* methods edit these rows and InsertITemInInvoiceASync pushes them into the
 * invoice. The shared list importPurshaseInvoices ties all steps together, and its records are
 * matched to grid rows by Index.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using System.Collections.ObjectModel;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
/// <summary>
/// Builds on FormViewModel, which supplies the invoice detail rows, the form fields (Price,
/// Quantity, Reduction, sale prices) and the total calculations that this import flow calls after
/// each row is added.
/// </summary>
public class FormImportViewModel : FormViewModel
{
    private readonly ERPServices _services;
    private readonly ExportImportExecl _exportImportExecl;
    /// <summary>
    /// Builds one import model per sheet row, decides which rows are kept, and validates each
    /// detail row before it enters the invoice.
    /// </summary>
    public PurchaseInvoiceValidation _validation;
    private ItemGridRow _itemListSelectedRow;
    private string _itemSeacrchValu;
    private SalesModel _itemSelectedRo;
    private string _itemNameSelected;
    private PurchaseInvoiceDetailsRow _purchaseInvoiceSelectedImportRow;
    private AfterSaveReplaceItemGridRow _afterSaveReplaceItemSelectedRow;
    /// <summary>
    /// Staging values for editing the selected staged row; ChangeQuantity, ChangePurchasePrice,
    /// ChangeSalePrice and ChangeReduction apply them and then reset them to 0.
    /// </summary>
    private KeyValuePair _newMeasureUnit;
    private decimal _newQuantity;
    private decimal _newPurchasePrice;
    private decimal _newSalePrice;
    private decimal _newReduction;
    /// <summary>
    /// Each event starts with an empty handler, so raising it never needs a null check.
    /// </summary>
    public event Action SuccessReplaceItem = () => { };
    public event Action SuccessAddItem = () => { };
    public event Action SaveReplaceItemInList = () => { };
    private ObservableCollection<ItemGridRow> _itemGridRow = [];
    private ObservableCollection<SalesModel> _itemRos = [];
    /// <summary>
    /// Import records returned by the server, one per kept sheet row. Their Index links them to
    /// ItemGridRow entries, and ReplaceAsync and RemoveAfterAdd rewrite their Id, Name and Barcode
    /// or ItemNumber in place.
    /// </summary>
    public ICollection<ImportPurshaseInvoice> importPurshaseInvoices = [];
    private ObservableCollection<PurchaseInvoiceDetailsRow> _PurchaseInvoiceImportDetailsRows = [];
    /// <summary>
    /// Scratch row that AddItemsToListFromImportAsync replaces with a new instance for each record
    /// and again for the piece part, so rows already added to the staged list are not overwritten.
    /// </summary>
    private AfterSaveReplaceItemGridRow AfterSaveReplaceItemGridRow = new();
    private ObservableCollection<AfterSaveReplaceItemGridRow> _afterSaveReplaceItemGridRows = [];
    /// <summary>
    /// Collects one line per skipped record during AddItemsToListFromImportAsync. It is shown in a
    /// confirm prompt at the end of that method.
    /// </summary>
    private string messages = "";
    /// <summary>
    /// Row number used in the messages. It is reset to 1 and raised before each record, so the
    /// first record reports 2, the first sheet row read. Sheet rows not kept during reading are not
    /// counted, so later numbers can differ from the sheet.
    /// </summary>
    private int index = 1;
    /// <summary>
    /// Holds a date only, today by default. ChangeExpiryDate does not reset it.
    /// </summary>
    private DateTime _newExpiryDate = DateTime.Now.Date;

    /// <summary>
    /// Both commands share the CanCreate guard from the base class. The layout values are set last,
    /// after the services exist.
    /// </summary>
    public FormImportViewModel(IWindow window, IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash) : base(window, indexViewModel, fromIndex, isFromNearFinash)
    {
        _services = new ERPServices(window);
        _exportImportExecl = new ExportImportExecl();
        _validation = new PurchaseInvoiceValidation();
        ImportInvoiceWithItemCommand = new RelayCommand(ImportInvoiceWithItemAsync, CanCreate);
        ReplaceCommand = new RelayCommand(ReplaceAsync, CanCreate);
        HidenBottenByPurchaseInvoiceViewType();
    }
    public RelayCommand ImportInvoiceWithItemCommand { get; }
    public RelayCommand ReplaceCommand { get; }
    /// <summary>
    /// Raised with null event data when the server reports items it does not know, so the view can
    /// open the list where the user resolves them.
    /// </summary>
    public event EventHandler OpenItemListFrom;
    public void OnSaveReplaceItemInList()
    {
        SaveReplaceItemInList();
    }
    public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailsImportRows
    {
        get { return _PurchaseInvoiceImportDetailsRows; }
        set
        {
            _PurchaseInvoiceImportDetailsRows = value;
            OnPropertyChange(this, nameof(PurchaseInvoiceDetailsImportRows));
        }
    }
    /// <summary>
    /// Selecting an import row loads its price, rounded to 3 decimals (12.34567 becomes 12.346),
    /// and its quantity into the edit fields and enables price editing. Clearing the selection only
    /// disables editing and leaves the old edit values in place.
    /// </summary>
    public PurchaseInvoiceDetailsRow PurchaseInvoiceSelectedImportRow
    {
        get { return _purchaseInvoiceSelectedImportRow; }
        set
        {
            _purchaseInvoiceSelectedImportRow = value;
            OnPropertyChange(this, nameof(PurchaseInvoiceSelectedImportRow));
            if (PurchaseInvoiceSelectedImportRow != null)
            {
                CanChangePrice = true;
                EditPrice = Decimal.Round(PurchaseInvoiceSelectedImportRow.Price, 3);
                EditQuantity = PurchaseInvoiceSelectedImportRow.Quantity;
            }
            else
            {
                CanChangePrice = false;
            }
        }
    }
    public string ItemNameSelected
    {
        get { return _itemNameSelected; }
        set
        {
            _itemNameSelected = value;
            OnPropertyChange(this, nameof(ItemNameSelected));
        }
    }
    /// <summary>
    /// Sheet rows whose item the server does not know. The user resolves them one by one, and an
    /// empty list means that every row is resolved.
    /// </summary>
    public ObservableCollection<ItemGridRow> ItemGridRow
    {
        get
        {
            return _itemGridRow;
        }
        set
        {
            _itemGridRow = value;
            OnPropertyChange(this, nameof(ItemGridRow));
        }
    }
    public ItemGridRow ItemListSelectedRow
    {
        get
        {
            return _itemListSelectedRow;
        }
        set
        {
            _itemListSelectedRow = value;
            OnPropertyChange(this, nameof(ItemListSelectedRow));
        }
    }
    /// <summary>
    /// Staged rows built from the import records: up to one box row and one piece row per record,
    /// sharing the record's Index so the two parts can find each other.
    /// </summary>
    public ObservableCollection<AfterSaveReplaceItemGridRow> AfterSaveReplaceItemGridRows
    {
        get { return _afterSaveReplaceItemGridRows; }
        set
        {
            _afterSaveReplaceItemGridRows = value;
            OnPropertyChange(this, nameof(AfterSaveReplaceItemGridRows));
        }
    }
    public AfterSaveReplaceItemGridRow AfterSaveReplaceItemSelectedRow
    {
        get { return _afterSaveReplaceItemSelectedRow; }
        set
        {
            _afterSaveReplaceItemSelectedRow = value;
            OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
        }
    }
    /// <summary>
    /// Items the server returned for the current replace search.
    /// </summary>
    public ObservableCollection<SalesModel> ItemRos
    {
        get
        {
            return _itemRos;
        }

        set
        {
            _itemRos = value;
            OnPropertyChange(this, nameof(ItemRos));
        }
    }
    /// <summary>
    /// Reacts only to real changes. Non-empty text that differs from the selected item's name
    /// starts a server search without awaiting it. Empty text clears the selection, while
    /// whitespace-only text still goes through the search branch.
    /// </summary>
    public string ItemSeacrchValu
    {
        get { return _itemSeacrchValu; }
        set
        {
            if (ItemSeacrchValu != value)
            {
                _itemSeacrchValu = value;
                OnPropertyChange(this, nameof(ItemSeacrchValu));
                if (!string.IsNullOrEmpty(ItemSeacrchValu))
                {
                    if (ItemSelectedRo?.Item.Value != value)
                    {
                        _ = FilterItemInReplaceAsync();
                        return;
                    }
                }
                if (string.IsNullOrWhiteSpace(ItemSeacrchValu))
                {
                    ItemSelectedRo = null;
                }
            }
        }
    }
    /// <summary>
    /// When the search results are not empty, a selection copies its name into the search text.
    /// Because that text now equals the selected name, the search setter does not start a new
    /// search.
    /// </summary>
    public SalesModel ItemSelectedRo
    {
        get { return _itemSelectedRo; }
        set
        {
            _itemSelectedRo = value;
            OnPropertyChange(this, nameof(ItemSelectedRo));
            if (ItemSelectedRo != null && ItemRos.Count > 0)
            {
                ItemSeacrchValu = ItemSelectedRo.Item.Value;
                ItemNameSelected = ItemSelectedRo.Item.Value;
            }
        }
    }
    public KeyValuePair NewMeasureUnit
    {
        get { return _newMeasureUnit; }
        set
        {
            _newMeasureUnit = value;
            OnPropertyChange(this, nameof(NewMeasureUnit));
        }
    }
    public decimal NewQuantity
    {
        get => _newQuantity.TrimDecimal();
        set
        {
            _newQuantity = value;
            OnPropertyChange(this, nameof(NewQuantity));
        }
    }
    public decimal NewPurchasePrice
    {
        get
        {
            return _newPurchasePrice;
        }

        set
        {
            _newPurchasePrice = value;
            OnPropertyChange(this, nameof(NewPurchasePrice));
        }
    }
    public decimal NewSalePrice
    {
        get
        {
            return _newSalePrice;
        }

        set
        {
            _newSalePrice = value;
            OnPropertyChange(this, nameof(NewSalePrice));
        }
    }
    public decimal NewReduction
    {
        get
        {
            return _newReduction;
        }

        set
        {
            _newReduction = value;
            OnPropertyChange(this, nameof(NewReduction));
        }
    }
    public DateTime NewExpiryDate
    {
        get { return _newExpiryDate; }
        set
        {
            _newExpiryDate = value;
            OnPropertyChange(this, nameof(NewExpiryDate));
        }
    }
    public void OnSuccessAddItem()
    {
        SuccessAddItem();
    }
    protected void OnSuccessReplaceItem()
    {
        SuccessReplaceItem();
    }
    /// <summary>
    /// Runs inside the constructor without being awaited. It awaits only an already completed task,
    /// so every assignment finishes before the constructor returns. The values set the column
    /// positions and tab order for this form's layout.
    /// </summary>
    private async void HidenBottenByPurchaseInvoiceViewType()
    {
        ItemBarcodeColumnSpan = 2;
        ItemBarcodeColumn = 4;
        BoxSalePriceColumn = 3;
        PiceSalePriceColumn = 4;
        BoxSalePriceTabIndex = 20;
        PiceSalePriceTabIndex = 0;
        FirstPurchaseInvoiceViewGrid = true;
        await Task.CompletedTask;
    }
    #region ImportInvoiceWithItem
    /// <summary>
    /// Both detail lists are emptied first, so cancelling the file dialog or reading no file still
    /// leaves an empty form.
    /// </summary>
    protected async Task ImportInvoiceWithItemAsync()
    {
        PurchaseInvoiceDetailsImportRows.Clear();
        PurchaseInvoiceDetailsRows.Clear();
        var filePath = _services.ShowEmportDiloge();
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return;
        }
        // A null result means no sheet could be read, and the method stops without calling the
        // server.
        var readExcelFile = _exportImportExecl.UploadExcel(filePath);
        List<ImportItemModelInPurchas> importModels = new();
        if (readExcelFile == null)
        {
            return;
        }
        var totalRows = readExcelFile.Dimension.Rows;
        // Reading starts at sheet row 2, so row 1 is never imported. The loop goes through the
        // last used row that the sheet's dimension reports.
        for (int i = 2; i <= totalRows; i++)
        {
            var excel = await _validation.CreateImportItemModel(readExcelFile, i);
            // A row is kept only when IsEmptyRow returns true. Its import model is converted with
            // Import() before it is sent.
            if (await _validation.IsEmptyRow(excel))
            {
                importModels.Add(new ImportItemModelInPurchas
                {
                    ImportInputModel = excel.ImportItemModelFromPurchase.Import(),
                    ImportPurshaseInvoice = excel.ImportPurshaseInvoice
                });
            }
        }
        try
        {
            using var app = await _services.InitializeAsync();
            // The server receives all kept rows in one call and returns them with an IsExsist flag
            // for each item. An invalid response is shown and clears the local lists.
            var response = await app.PurchaseInvoice.CreateRanageAsync(importModels);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                importModels.Clear();
                importPurshaseInvoices.Clear();
                return;
            }
            // Only rows whose item is unknown go into the grid that the user must resolve.
            ItemGridRow.Replace(response.Model.Select(b => b.ImportInputModel).Where(c => !c.IsExsist).ToList().ToGridItemList());
            // Every record is kept, including unresolved ones, because ReplaceAsync and
            // RemoveAfterAdd later correct them in place by Index.
            importPurshaseInvoices = response.Model.Select(d => d.ImportPurshaseInvoice).ToList();
            // If any item is unknown and a handler is attached, control passes to the resolving
            // list and no rows are built yet. With no handler attached, the method ends without
            // building rows.
            if (response.Model.Where(e => !e.ImportInputModel.IsExsist).Count() > 0)
            {
                if (OpenItemListFrom != null)
                {
                    OpenItemListFrom.Invoke(this, null);
                    return;
                }
            }
            else
            {
                // When every item is known, the staged rows are built at once and
                // SaveReplaceItemInList is raised.
                await AddItemsToListFromImportAsync();
                OnSaveReplaceItemInList();
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormImportViewModel/ CreatRangeAsync ", importModels, ex);
        }
    }
    /// <summary>
    /// Builds staged box and piece rows from importPurshaseInvoices. A record that fails a check
    /// adds a line to messages and is skipped with continue, so one bad record does not stop the
    /// others.
    /// </summary>
    public async Task AddItemsToListFromImportAsync()
    {
        // Resetting here makes the row numbers and messages start fresh on each run.
        index = 1;
        messages = null;
        if (importPurshaseInvoices.Count < 1)
        {
            _services.DisplayMessage(TranslationSource.Instance["ImportRequiredDataCheckMessage"]);
            return;
        }
        foreach (var item in importPurshaseInvoices)
        {
            index++;
            AfterSaveReplaceItemGridRow = new();
            AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct;
            AfterSaveReplaceItemGridRow.Sizelevel = SizeLevel.None;
            decimal boxAllReductionForEachUnit = new();
            decimal picePurchasePricePerReduction = new();
            decimal picePurchasePriceAfterReduction = new();
            decimal boxReduction = new();
            decimal boxPurchasePriceAfterReduction = new();
            // A record needs at least an Id, a barcode or a name to be looked up on the server.
            if (item.Id == default && item.Barcode is null && item.Name is null)
            {
                messages += TranslationSource.Instance["ItemMissingIdBarcodeOrNameAtRowPrefix"] + index.ToString() + "\n"; continue;
            }
            // An expiry date of today or earlier rejects the record, while an unset date (default)
            // skips this check. For example, an expiry date equal to today is reported as expired.
            if (item.ExpiryDate.Date != default)
            {
                if (item.ExpiryDate.Date <= DateTime.Now.Date)
                {
                    messages += TranslationSource.Instance["ItemExpiredAtRowPrefix"] + index.ToString() + "\n"; continue;
                }
            }
            ItemUnitsModel itemMeasureUnitModelePice = null;
            ItemUnitsModel itemMeasureUnitModeleBox = null;
            List<ItemMeasureUnitModel> itemMeasureUnitModeles = new();
            try
            {
                // A new service scope is opened and disposed for each record.
                using var app = await _services.InitializeAsync();
                var response = await app.PurchaseInvoice.GetItemByBarCodeOrItemOrIdNameAsync(item.Id, item.Barcode, item.Name);
                if (!response.IsValid)
                {
                    messages += TranslationSource.Instance["ItemNotFoundAtRowPrefix"] + index.ToString() + "\n"; continue;
                }
                // Both quantities must be at least 1. For example, BoxQuantity 0 with PiceQuantity
                // 0.5 is rejected.
                if (item.BoxQuantity < 1 && item.PiceQuantity < 1)
                {
                    messages += TranslationSource.Instance["ItemWithoutQuantityAtRowPrefix"] + index.ToString() + "\n"; continue;
                }
                // A unit holding more than one piece is taken as the box, and a unit holding
                // exactly one piece as the piece. If several units match, the first one wins.
                itemMeasureUnitModeleBox = response.Model.ItemMeasureUnit.Where(i => i.PiceQuantity > 1).FirstOrDefault();
                itemMeasureUnitModelePice = response.Model.ItemMeasureUnit.Where(i => i.PiceQuantity == 1).FirstOrDefault();
                // These options are what ChangeMeasureUnit switches between later: box first, then
                // piece, when the item has more than one unit, otherwise the piece only.
                if (response.Model.ItemMeasureUnit.Count > 1)
                {
                    itemMeasureUnitModeles.Add(new ItemMeasureUnitModel
                    {
                        Quantity = itemMeasureUnitModeleBox.PiceQuantity,
                        Price = itemMeasureUnitModeleBox.Price,
                        MeasureUnit = new KeyValuePair
                        {
                            Key = itemMeasureUnitModeleBox.Id,
                            Value = itemMeasureUnitModeleBox.Name,
                        }
                    });
                    itemMeasureUnitModeles.Add(new ItemMeasureUnitModel
                    {
                        Quantity = itemMeasureUnitModelePice.PiceQuantity,
                        Price = itemMeasureUnitModelePice.Price,
                        MeasureUnit = new KeyValuePair
                        {
                            Key = itemMeasureUnitModelePice.Id,
                            Value = itemMeasureUnitModelePice.Name,
                        }
                    });
                }
                else
                {
                    itemMeasureUnitModeles.Add(new ItemMeasureUnitModel
                    {
                        Quantity = itemMeasureUnitModelePice.PiceQuantity,
                        Price = itemMeasureUnitModelePice.Price,
                        MeasureUnit = new KeyValuePair
                        {
                            Key = itemMeasureUnitModelePice.Id,
                            Value = itemMeasureUnitModelePice.Name,
                        }
                    });
                }
                if (item.BoxQuantity > 0)
                {
                    // Boxes need a second unit. Without one the whole record is skipped, including
                    // its piece quantity.
                    if (response.Model.ItemMeasureUnit.Count < 2)
                    {
                        messages += TranslationSource.Instance["BoxSizingMissingAtRowPrefix"] + index.ToString() + "\n"; continue;
                    }
                    if (itemMeasureUnitModeleBox != null)
                    {
                        AfterSaveReplaceItemGridRow.Id = response.Model.Item.Key;
                        AfterSaveReplaceItemGridRow.ItemNumber = item.ItemNumber;
                        AfterSaveReplaceItemGridRow.Index = index;
                        AfterSaveReplaceItemGridRow.ExpiryDate = item.ExpiryDate;
                        // Example: Reduction 20 over BoxQuantity 4 gives 5 per box. With 12 pieces
                        // per box this is 5/12 ≈ 0.4167 per piece. With BoxPrice 60 and PicePrice
                        // 0, the piece cost is 60/4 − 0.4167 ≈ 14.5833 and the box cost is 60 − 5
                        // = 55.
                        boxAllReductionForEachUnit = item.Reduction / item.BoxQuantity;
                        boxReduction = boxAllReductionForEachUnit / itemMeasureUnitModeleBox.PiceQuantity;
                        picePurchasePriceAfterReduction = item.PicePrice > 0 ? item.PicePrice - boxReduction : (item.BoxPrice / item.BoxQuantity) - boxReduction;
                        boxPurchasePriceAfterReduction = item.BoxPrice - boxAllReductionForEachUnit;
                        // Profit is a percentage over the reduced cost, and it is set to 0 when
                        // that cost is 0 to avoid dividing by zero. Example: box sale price 66
                        // over cost 55 gives 66/55·100 − 100 = 20.
                        var boxProfitAfterReduction = boxPurchasePriceAfterReduction != 0 ? ((itemMeasureUnitModeleBox.Price / boxPurchasePriceAfterReduction) * 100) - 100 : 0;
                        var piceProfitAfterReduction = picePurchasePriceAfterReduction != 0 ? (response.Model.ItemMeasureUnit.Where(i => i.PiceQuantity == 1).FirstOrDefault().Price / picePurchasePriceAfterReduction) * 100 - 100 : 0;
                        AfterSaveReplaceItemGridRow.BoxBarcode = itemMeasureUnitModeleBox.Barcode;
                        AfterSaveReplaceItemGridRow.PiceOfBox = itemMeasureUnitModeleBox.PiceQuantity;
                        AfterSaveReplaceItemGridRow.BoxPurchasePrice = item.BoxPrice;
                        AfterSaveReplaceItemGridRow.BoxQuantity = item.BoxQuantity;
                        AfterSaveReplaceItemGridRow.Reduction = item.Reduction;
                        AfterSaveReplaceItemGridRow.BoxSalePrice = itemMeasureUnitModeleBox.Price;
                        AfterSaveReplaceItemGridRow.AllReductionOfUnit = boxAllReductionForEachUnit;
                        AfterSaveReplaceItemGridRow.BoxReduction = boxAllReductionForEachUnit;
                        AfterSaveReplaceItemGridRow.BoxPurchasePriceAfterReduction = boxPurchasePriceAfterReduction;
                        AfterSaveReplaceItemGridRow.BoxProfitAfterReduction = boxProfitAfterReduction;
                        AfterSaveReplaceItemGridRow.PiceProfitAfterReduction = piceProfitAfterReduction;
                        AfterSaveReplaceItemGridRow.PiceReduction = boxReduction;
                        AfterSaveReplaceItemGridRow.PicePurchasePriceAfterReduction = picePurchasePriceAfterReduction;
                        AfterSaveReplaceItemGridRow.PiceSalePrice = response.Model.ItemMeasureUnit.Where(i => i.PiceQuantity == 1).FirstOrDefault().Price;
                        AfterSaveReplaceItemGridRow.Sizelevel = SizeLevel.Box;
                        // Flags a pack size in the sheet that differs from the stored box size.
                        // The price checks below run afterwards and overwrite this state when they
                        // fire.
                        if (item.SecondQuantity != itemMeasureUnitModeleBox.PiceQuantity)
                        {
                            AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Not_Similar_And_Price_Risk_Or_Box_In_Piece;
                        }
                        if (item.BoxPrice <= 0)
                        {
                            AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct_But_No_Price_For_Box;
                        }
                        else if (itemMeasureUnitModeleBox.Price > (item.BoxPrice * ((Decimal)ERPSettingProperty.ProfitRatioFromExcel / 100) * 0.7m) + item.BoxPrice || itemMeasureUnitModeleBox.Price < item.BoxPrice)
                        {
                            AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct_But_Price_Risk;
                        }
                        AfterSaveReplaceItemGridRow.Item = new KeyValuePair { Key = response.Model.Item.Key, Value = response.Model.Item.Value };
                        AfterSaveReplaceItemGridRow.MeasureUnit = new KeyValuePair
                        {
                            Key = itemMeasureUnitModeleBox.Id,
                            Value = itemMeasureUnitModeleBox.Name,
                        };
                        // The box row and the piece row of a record share the same unit-options
                        // list instance.
                        AfterSaveReplaceItemGridRow.ItemMeasureUnitModeles = itemMeasureUnitModeles;
                        await AddItemAfterSaveReplacePurchaseForm(AfterSaveReplaceItemGridRow);
                    }
                }
                // The piece part gets its own fresh row with the same Index, so a record with both
                // quantities yields two staged rows.
                if (item.PiceQuantity > 0)
                {
                    AfterSaveReplaceItemGridRow = new();
                    AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct;
                    AfterSaveReplaceItemGridRow.Sizelevel = SizeLevel.None;
                    AfterSaveReplaceItemGridRow.Id = response.Model.Item.Key;
                    AfterSaveReplaceItemGridRow.ItemNumber = item.ItemNumber;
                    AfterSaveReplaceItemGridRow.Index = index;
                    decimal piceAllReductionForEachUnit = new();
                    decimal piceProfitAfterReduction = new();
                    // A missing piece unit skips only the piece part. A box row added above for
                    // the same record stays in the staged list.
                    if (itemMeasureUnitModelePice == null)
                    {
                        messages += TranslationSource.Instance["PieceSizingMissingAtRowPrefix"] + index.ToString() + "\n"; continue;
                    }
                    // The reduction is spread over boxes when there are any, otherwise over
                    // pieces. Example: Reduction 12, no boxes and 6 pieces give 2 per piece;
                    // PicePrice 10 becomes 8, and sale price 10 gives 10/8·100 − 100 = 25.
                    piceAllReductionForEachUnit = item.BoxQuantity > 0 ? item.Reduction / item.BoxQuantity : item.Reduction / item.PiceQuantity;
                    // When boxes are present, the per-box share is divided by the box size to get
                    // a per-piece share, for example 5 per box over 12 pieces ≈ 0.4167.
                    picePurchasePricePerReduction = item.BoxQuantity > 0 ? piceAllReductionForEachUnit / itemMeasureUnitModeleBox.PiceQuantity : piceAllReductionForEachUnit;
                    picePurchasePriceAfterReduction = item.PicePrice - picePurchasePricePerReduction;
                    piceProfitAfterReduction = picePurchasePriceAfterReduction != 0 ? itemMeasureUnitModelePice.Price / picePurchasePriceAfterReduction * 100 - 100 : 0;
                    AfterSaveReplaceItemGridRow.PiceOfBox = itemMeasureUnitModelePice.PiceQuantity;
                    AfterSaveReplaceItemGridRow.PiceBarcode = itemMeasureUnitModelePice.Barcode;
                    AfterSaveReplaceItemGridRow.PiceSalePrice = itemMeasureUnitModelePice.Price;
                    AfterSaveReplaceItemGridRow.PicePurchasePrice = item.PicePrice;
                    AfterSaveReplaceItemGridRow.PiceQuantity = item.PiceQuantity;
                    AfterSaveReplaceItemGridRow.Reduction = item.Reduction;
                    AfterSaveReplaceItemGridRow.Sizelevel = SizeLevel.Pice;
                    AfterSaveReplaceItemGridRow.BoxQuantity = item.BoxQuantity;
                    AfterSaveReplaceItemGridRow.ExpiryDate = item.ExpiryDate;
                    AfterSaveReplaceItemGridRow.AllReductionOfUnit = piceAllReductionForEachUnit;
                    AfterSaveReplaceItemGridRow.PicePurchasePriceAfterReduction = picePurchasePriceAfterReduction;
                    AfterSaveReplaceItemGridRow.PiceProfitAfterReduction = piceProfitAfterReduction;
                    AfterSaveReplaceItemGridRow.PiceReduction = picePurchasePricePerReduction;
                    AfterSaveReplaceItemGridRow.Sizelevel = SizeLevel.Pice;
                    // Uses the same state values and the same 0.7 margin rule as the box part,
                    // applied to the piece price.
                    if (item.PicePrice <= 0)
                    {
                        AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct_But_No_Price_For_Box;
                    }
                    else if (itemMeasureUnitModelePice.Price > (item.PicePrice * ((Decimal)ERPSettingProperty.ProfitRatioFromExcel / 100) * 0.7m) + item.PicePrice || itemMeasureUnitModelePice.Price < item.PicePrice)
                    {
                        AfterSaveReplaceItemGridRow.State = ImporPurchaceListState.Id_Barcode_Name_Correct_But_Price_Risk;
                    }
                    AfterSaveReplaceItemGridRow.Item = new KeyValuePair { Key = response.Model.Item.Key, Value = response.Model.Item.Value };
                    AfterSaveReplaceItemGridRow.MeasureUnit = new KeyValuePair
                    {
                        Key = itemMeasureUnitModelePice.Id,
                        Value = itemMeasureUnitModelePice.Name,
                    };
                    AfterSaveReplaceItemGridRow.ItemMeasureUnitModeles = itemMeasureUnitModeles;
                    await AddItemAfterSaveReplacePurchaseForm(AfterSaveReplaceItemGridRow);
                }
            }
            catch (Exception ex)
            {
                // A failure while handling one record is logged, and the loop moves on to the next
                // record.
                _services.LogError("PurchaseInvoice / FormImportViewModel / GetItemByBarCodeFromExcelAsync ", ItemBarcode, ex);
            }
            // Cleared so the next record starts without unit data from this one.
            itemMeasureUnitModelePice = null;
            itemMeasureUnitModeleBox = null;
        }
        // If any record was skipped, the user confirms with the full list. Declining clears the
        // whole form and reloads it. Accepting shows the same list again as a plain message.
        if (!string.IsNullOrWhiteSpace(messages) && !_services.Confirm(messages))
        {
            await ClearItemListInPurchaseForm(); return;
        }
        await Task.CompletedTask;
        if (!string.IsNullOrWhiteSpace(messages))
        {
            _services.DisplayMessage(messages);
        }
    }
    /// <summary>
    /// Recalculates a piece row after an edit. The selected row's Index finds the matching box row,
    /// whose box size is used when present; otherwise the row's own PiceOfBox is used. Example:
    /// Reduction 24 over BoxQuantity 2 gives 12, over a 12-piece box gives 1, so a purchase price
    /// of 5 becomes 4 and a sale price of 5 gives 25.
    /// </summary>
    protected async Task CalculatePiceProfit(AfterSaveReplaceItemGridRow item)
    {
        decimal allReductionForEachUnit = new();
        decimal picePurchasePricePerReduction = new();
        decimal picePurchasePriceAfterReduction = new();
        decimal piceProfitAfterReduction = new();
        allReductionForEachUnit = item.BoxQuantity > 0 ? item.Reduction / item.BoxQuantity : item.Reduction / item.PiceQuantity;
        var box = AfterSaveReplaceItemGridRows.Where(i => i.Index == AfterSaveReplaceItemSelectedRow.Index && i.Sizelevel == SizeLevel.Box).FirstOrDefault();
        if (box == null)
        {
            picePurchasePricePerReduction = item.BoxQuantity > 0 ? allReductionForEachUnit / item.PiceOfBox : allReductionForEachUnit;
        }
        else
        {
            picePurchasePricePerReduction = item.BoxQuantity > 0 ? allReductionForEachUnit / box.PiceOfBox : allReductionForEachUnit;
        }
        picePurchasePriceAfterReduction = item.PicePurchasePrice - picePurchasePricePerReduction;
        piceProfitAfterReduction = picePurchasePriceAfterReduction != 0 ? (item.PiceSalePrice / picePurchasePriceAfterReduction * 100) - 100 : 0;
        // The results are written to the staged row with the selected Index and size level, so
        // AfterSaveReplaceItemSelectedRow must be set before this runs.
        var pice = AfterSaveReplaceItemGridRows.Where(i => i.Index == AfterSaveReplaceItemSelectedRow.Index && i.Sizelevel == AfterSaveReplaceItemSelectedRow.Sizelevel).FirstOrDefault();
        pice.PiceBarcode = item.PiceBarcode;
        pice.PiceSalePrice = item.PiceSalePrice;
        pice.PicePurchasePrice = item.PicePurchasePrice;
        pice.PiceQuantity = item.PiceQuantity;
        pice.Reduction = item.Reduction;
        pice.Sizelevel = SizeLevel.Pice;
        pice.AllReductionOfUnit = allReductionForEachUnit;
        pice.PicePurchasePriceAfterReduction = picePurchasePriceAfterReduction;
        pice.PiceProfitAfterReduction = piceProfitAfterReduction;
        pice.PiceReduction = picePurchasePricePerReduction;
        pice.Sizelevel = SizeLevel.Pice;
        await Task.CompletedTask;
    }
    /// <summary>
    /// Repeats the box formulas used during import on the edited values and writes them back to the
    /// staged row with the selected Index and size level. For example, Reduction 20, BoxQuantity 4,
    /// PiceOfBox 12 and BoxPurchasePrice 60 give 5 per box and 55 after reduction.
    /// </summary>
    protected async Task CalculateBoxProfit(AfterSaveReplaceItemGridRow item)
    {
        decimal boxAllReductionForEachUnit = new();
        decimal picePurchasePriceAfterReduction = new();
        decimal boxReduction = new();
        decimal boxPurchasePriceAfterReduction = new();
        boxAllReductionForEachUnit = item.Reduction / item.BoxQuantity;
        boxReduction = boxAllReductionForEachUnit / item.PiceOfBox;
        picePurchasePriceAfterReduction = item.PicePurchasePrice > 0 ? item.PicePurchasePrice - boxReduction : (item.BoxPurchasePrice / item.BoxQuantity) - boxReduction;
        boxPurchasePriceAfterReduction = item.BoxPurchasePrice - boxAllReductionForEachUnit;
        var boxProfitAfterReduction = boxPurchasePriceAfterReduction != 0 ? (item.BoxSalePrice / boxPurchasePriceAfterReduction * 100) - 100 : 0;
        var piceProfitAfterReduction = picePurchasePriceAfterReduction != 0 ? (item.PiceSalePrice / picePurchasePriceAfterReduction * 100) - 100 : 0;
        var box = AfterSaveReplaceItemGridRows.Where(i => i.Index == AfterSaveReplaceItemSelectedRow.Index && i.Sizelevel == AfterSaveReplaceItemSelectedRow.Sizelevel).FirstOrDefault();
        // The row's BoxBarcode value is copied into the row's Barcode property.
        box.Barcode = item.BoxBarcode;
        box.BoxPurchasePrice = item.BoxPurchasePrice;
        box.BoxQuantity = item.BoxQuantity;
        box.Reduction = item.Reduction;
        box.BoxSalePrice = item.BoxSalePrice;
        box.AllReductionOfUnit = boxAllReductionForEachUnit;
        box.BoxReduction = boxAllReductionForEachUnit;
        box.BoxPurchasePriceAfterReduction = boxPurchasePriceAfterReduction;
        box.BoxProfitAfterReduction = boxProfitAfterReduction;
        box.PiceProfitAfterReduction = piceProfitAfterReduction;
        box.PiceReduction = boxReduction;
        box.PicePurchasePriceAfterReduction = picePurchasePriceAfterReduction;
        box.PiceSalePrice = item.PiceSalePrice;
        box.Sizelevel = SizeLevel.Box;
        await Task.CompletedTask;
    }
    protected async Task AddItemAfterSaveReplacePurchaseForm(AfterSaveReplaceItemGridRow afterSaveReplaceItemGridRow)
    {
        AfterSaveReplaceItemGridRows.Add(afterSaveReplaceItemGridRow);
        await Task.CompletedTask;
    }
    /// <summary>
    /// Pushes every staged row into the invoice in list order. Before each row, the form's Price
    /// and Quantity are taken from the row, and Reduction is taken from the piece or box share by
    /// size level, rounded to 3 decimals (0.41666 becomes 0.417).
    /// </summary>
    public async Task InsertITemInInvoiceASync()
    {
        foreach (var Selectedexpire in AfterSaveReplaceItemGridRows)
        {
            Price = Decimal.Round(Selectedexpire.PurchasePrice, 3);
            Quantity = Selectedexpire.Quantity;
            if (Selectedexpire.Sizelevel == SizeLevel.Pice) 
            {
                Reduction = Decimal.Round(Selectedexpire.PiceReduction, 3);
            }
            else
            {
                Reduction = Decimal.Round(Selectedexpire.BoxReduction, 3);
            }
            await AddItemToListFromImportAsync(Selectedexpire);
        }
    }
    /// <summary>
    /// Builds an invoice detail row from a staged row, plus the form's current expenses and total
    /// reduction. A row that fails validation is dropped and the method returns.
    /// </summary>
    protected async Task AddItemToListFromImportAsync(AfterSaveReplaceItemGridRow importPurshaseInvoice)
    {
        var NewPurchaseInvoiceDetailsImportRow = new PurchaseInvoiceDetailsRow
        {
            Expenses = this.Expenses,
            Item = importPurshaseInvoice.Item,
            MeasureUnit = importPurshaseInvoice.MeasureUnit,
            ExpiryDate = importPurshaseInvoice.ExpiryDate,
            Price = importPurshaseInvoice.PurchasePrice,
            Quantity = importPurshaseInvoice.Quantity,
            Reduction = importPurshaseInvoice.Reduction,
            TotelSingelReduction = TotelPurchaseReduction,
            PiceSalePrice = importPurshaseInvoice.PiceSalePrice,
            BoxSalePrice = importPurshaseInvoice.BoxSalePrice,
            State = importPurshaseInvoice.State,
            Index = importPurshaseInvoice.Index,
        };
        if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsImportRow)) return;
        foreach (var row in PurchaseInvoiceDetailsRows)
        {
            // A row counts as a duplicate when item, unit and expiry date match. Two rows without
            // an expiry date also match, because null equals null.
            if (row.Item.Key == NewPurchaseInvoiceDetailsImportRow.Item.Key && row.MeasureUnit.Key == NewPurchaseInvoiceDetailsImportRow.MeasureUnit.Key)
            {
                if (row.ExpiryDate?.Date == NewPurchaseInvoiceDetailsImportRow.ExpiryDate?.Date)
                {
                    // Declining keeps the existing row and drops the new one. Accepting removes
                    // the old row and appends the new one at the end of the list.
                    if (!_services.Confirm(Messages.ReplaceItemInList))
                    {
                        return;
                    }
                    else
                    {
                        PurchaseInvoiceDetailsRows.Remove(row);
                        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsImportRow);
                        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsImportRow);
                        RemoveReductionAndExpenses();
                        TotelPriceCalculation();
                        TotelPriceWithExpensesCalculation();
                        TotelItemReductionCalculation();
                        NewExchangeRateCalculation();
                        Calculation();
                        TotelCalculation();
                        await ClearNewPurchaseInvoiceDetailsAsync();
                        // Returning right after the list changes keeps the foreach from moving on
                        // over a modified collection, which would throw.
                        return;
                    }
                }
            }
        }
        // The totals chain runs after every added row so that invoice totals, expenses, reductions
        // and exchange-rate values follow the list.
        RemoveReductionAndExpenses();
        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsImportRow);
        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsImportRow);
        TotelPriceCalculation();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        TotelItemReductionCalculation();
        Calculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
    }
    /// <summary>
    /// Builds the detail row from the form's current field values; only item, unit, state and index
    /// come from the given row. Multiplying a decimal by 1.0m keeps its value and only adds one
    /// decimal digit to its scale, for example 12 becomes 12.0.
    /// </summary>
    protected async Task AddItemToListFromImportAsync(PurchaseInvoiceDetailsRow importPurshaseInvoice)
    {
        var NewPurchaseInvoiceDetailsImportRow = new PurchaseInvoiceDetailsRow
        {
            Expenses = this.Expenses,
            Item = importPurshaseInvoice.Item,
            MeasureUnit = importPurshaseInvoice.MeasureUnit,
            ExpiryDate = this.ExpiryDate,
            Price = this.Price * 1.0m,
            Quantity = this.Quantity,
            Reduction = this.Reduction * 1.0m,
            TotelSingelReduction = this.TotelPurchaseReduction * 1.0m,
            PiceSalePrice = this.PiceSalePrice * 1.0m,
            BoxSalePrice = this.BoxSalePrice * 1.0m,
            SecondPiceSalePrice = this.SecondPiceSalePrice * 1.0m,
            SecondBoxSalePrice = this.SecondBoxSalePrice * 1.0m,
            ThirdPiceSalePrice = this.ThirdPiceSalePrice * 1.0m,
            ThirdBoxSalePrice = this.ThirdBoxSalePrice * 1.0m,
            State = importPurshaseInvoice.State,
            Index = importPurshaseInvoice.Index,
        };
        // Duplicates are looked for in PurchaseInvoiceDetailsImportRows using the same item, unit
        // and expiry-date rule as the other overload.
        foreach (var row in PurchaseInvoiceDetailsImportRows)
        {
            if (row.Item.Key == NewPurchaseInvoiceDetailsImportRow.Item.Key && row.MeasureUnit.Key == NewPurchaseInvoiceDetailsImportRow.MeasureUnit.Key)
            {
                if (row.ExpiryDate?.Date == NewPurchaseInvoiceDetailsImportRow.ExpiryDate?.Date)
                {
                    if (!_services.Confirm(Messages.ReplaceItemInList))
                    {
                        return;
                    }
                    else
                    {
                        PurchaseInvoiceDetailsImportRows.Remove(row);
                        PurchaseInvoiceDetailsImportRows.Add(NewPurchaseInvoiceDetailsImportRow);
                        PurchaseInvoiceSelectedImportRow = PurchaseInvoiceDetailsImportRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsImportRow);
                        RemoveReductionAndExpenses();
                        TotelPriceCalculation();
                        TotelPriceWithExpensesCalculation();
                        TotelItemReductionCalculation();
                        NewExchangeRateCalculation();
                        Calculation();
                        TotelCalculation();
                        await ClearNewPurchaseInvoiceDetailsAsync();
                        return;
                    }
                }
            }
        }
        RemoveReductionAndExpenses();
        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsImportRow);
        PurchaseInvoiceSelectedImportRow = PurchaseInvoiceDetailsImportRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsImportRow);
        TotelPriceCalculation();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        TotelItemReductionCalculation();
        Calculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
    }
    /// <summary>
    /// Resolves the selected unknown sheet row by pointing its import record at an existing item.
    /// The record's barcode, name and id are rewritten, so a later lookup in
    /// AddItemsToListFromImportAsync finds the chosen item.
    /// </summary>
    public async Task ReplaceAsync()
    {
        try
        {
            if (ItemListSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItem); return;
            }
            if (ItemSelectedRo == null)
            {
                _services.DisplayMessage(Messages.SelectItem); return;
            }
            // The barcode is taken from the chosen item's single-piece unit.
            var itemMeasureUnitModele = ItemSelectedRo.MeasureUnites.Where(i => i.PiceQuantity == 1).FirstOrDefault();
            // Grid rows and import records are matched by Index. No match means the grid and the
            // records no longer agree, and a message is shown.
            var importItemModelInPurchas = importPurshaseInvoices.Where(i => i.Index == ItemListSelectedRow.Index).FirstOrDefault();
            if (importItemModelInPurchas == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["ExcelDataFetchErrorMessage"]); return;
            }
            importItemModelInPurchas.Barcode = itemMeasureUnitModele.Barcode;
            importItemModelInPurchas.Name = ItemSelectedRo.Item.Value;
            importItemModelInPurchas.Id = ItemSelectedRo.Item.Key;
            // Removing the row raises SuccessReplaceItem. When the last unresolved row is gone,
            // SuccessAddItem is raised as well, which signals that the import can go on.
            this.ItemGridRow.Remove(ItemListSelectedRow);
            OnSuccessReplaceItem();
            if (this.ItemGridRow.Count < 1)
            {
                OnSuccessAddItem();
            }
            // The search state is reset so the next unresolved row starts with an empty search.
            ItemRos.Clear();
            ItemSelectedRo = null;
            ItemNameSelected = null;
            ItemListSelectedRow = null;
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormImportViewModel / ReplaceAsync ", null, ex);
        }
    }
    /// <summary>
    /// Resolves the selected unknown sheet row with an item the user has just created. Its number,
    /// name and id are copied onto the matching import record, while the record keeps the barcode
    /// it had before. This raises SuccessAddItem only once the grid is empty.
    /// </summary>
    public async Task RemoveAfterAdd(OutputModel outputModel)
    {
        try
        {
            var importItemModelInPurchas = importPurshaseInvoices.Where(i => i.Index == ItemListSelectedRow.Index).FirstOrDefault();
            if (importItemModelInPurchas == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["ExcelDataFetchErrorMessage"]); return;
            }
            importItemModelInPurchas.ItemNumber = outputModel.ItemNumber;
            importItemModelInPurchas.Name = outputModel.Name;
            importItemModelInPurchas.Id = outputModel.Id;
            this.ItemGridRow.Remove(ItemListSelectedRow);
            if (this.ItemGridRow.Count < 1)
            {
                OnSuccessAddItem();
            }
            ItemListSelectedRow = null;
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormImportViewModel/ RemoveAfterAdd ", null, ex);
        }
    }
    /// <summary>
    /// Runs the replace search for the current text and fills ItemRos with the results. It returns
    /// true when a result's name matches the text exactly, ignoring case. With no exact match, all
    /// six sale-price fields are zeroed and it returns false; server or thrown errors also return
    /// false.
    /// </summary>
    public async Task<bool> FilterItemInReplaceAsync()
    {
        try
        {
            ItemSelectedRo = null;
            ItemNameSelected = null;
            using var app = await _services.InitializeAsync();
            var response = await app.PurchaseInvoice.FilterItemInReplaceItemAsync(this.ItemSeacrchValu);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return false;
            }
            ItemRos.Replace(response.Model);
            if (response.Model.Where(i => i.Item.Value.ToLower() == this.ItemSeacrchValu.ToLower()).Count() < 1)
            {
                BoxSalePrice = 0;
                PiceSalePrice = 0;
                SecondBoxSalePrice = 0;
                SecondPiceSalePrice = 0;
                ThirdBoxSalePrice = 0;
                ThirdPiceSalePrice = 0;
                return false;
            }
            else
            {
                // An exact match is selected automatically only when the form has a barcode. The
                // selection setter then copies the name back into the search text.
                if (!string.IsNullOrEmpty(ItemBarcode))
                {
                    ItemSelectedRo = response.Model.Where(i => i.Item.Value.ToLower() == this.ItemSeacrchValu.ToLower()).FirstOrDefault();
                    return true;
                }
                return true;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FormImportViewModel / FilterItemAsync ", null, ex);
            return false;
        }
    }
    /// <summary>
    /// Resets the form in this order: base state, expenses, detail entry fields, import state, and
    /// finally a reload. CleareImport also runs through the ClearAsync override.
    /// </summary>
    public async Task ClearItemListInPurchaseForm()
    {
        await ClearAsync();
        await ClearNewPurchaseExpenseAsync();
        await ClearNewPurchaseInvoiceDetailsAsync();
        await CleareImport();
        await LoadAsync();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Each Change* method needs AfterSaveReplaceItemSelectedRow to be set. The row's size level
    /// decides whether the box or the piece field changes and which recalculation runs. The
    /// property-change call refreshes the bindings on the edited row.
    /// </summary>
    public async Task ChangeQuantity()
    {
        if (AfterSaveReplaceItemSelectedRow.Sizelevel == SizeLevel.Box)
        {
            AfterSaveReplaceItemSelectedRow.BoxQuantity = NewQuantity;
            await CalculateBoxProfit(AfterSaveReplaceItemSelectedRow);
        }
        else
        {
            AfterSaveReplaceItemSelectedRow.PiceQuantity = NewQuantity;
            await CalculatePiceProfit(AfterSaveReplaceItemSelectedRow);
        }
        OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
        NewQuantity = 0;
    }
    public async Task ChangePurchasePrice()
    {
        if (AfterSaveReplaceItemSelectedRow.Sizelevel == SizeLevel.Box)
        {
            AfterSaveReplaceItemSelectedRow.BoxPurchasePrice = NewPurchasePrice;
            await CalculateBoxProfit(AfterSaveReplaceItemSelectedRow);
        }
        else
        {
            AfterSaveReplaceItemSelectedRow.PicePurchasePrice = NewPurchasePrice;
            await CalculatePiceProfit(AfterSaveReplaceItemSelectedRow);
        }
        OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
        NewPurchasePrice = 0;
    }
    public async Task ChangeSalePrice()
    {
        if (AfterSaveReplaceItemSelectedRow.Sizelevel == SizeLevel.Box)
        {
            AfterSaveReplaceItemSelectedRow.BoxSalePrice = NewSalePrice;
            await CalculateBoxProfit(AfterSaveReplaceItemSelectedRow);
        }
        else
        {
            AfterSaveReplaceItemSelectedRow.PiceSalePrice = NewSalePrice;
            await CalculatePiceProfit(AfterSaveReplaceItemSelectedRow);
        }
        OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
        NewSalePrice = 0;
    }
    /// <summary>
    /// Only the date changes: no recalculation runs and no change notification is raised.
    /// </summary>
    public async Task ChangeExpiryDate()
    {
        AfterSaveReplaceItemSelectedRow.ExpiryDate = NewExpiryDate;
        await Task.CompletedTask;
    }
    /// <summary>
    /// The new value replaces the record's total reduction. The per-box and per-piece shares are
    /// then derived from it again.
    /// </summary>
    public async Task ChangeReduction()
    {
        AfterSaveReplaceItemSelectedRow.Reduction = NewReduction;
        if (AfterSaveReplaceItemSelectedRow.Sizelevel == SizeLevel.Box)
        {
            await CalculateBoxProfit(AfterSaveReplaceItemSelectedRow);
        }
        else
        {
            await CalculatePiceProfit(AfterSaveReplaceItemSelectedRow);
        }
        OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
        NewReduction = 0;
    }
    /// <summary>
    /// Switches the selected staged row between its box and piece unit. The other unit option
    /// supplies the sale price, and the sibling row with the same Index supplies the purchase
    /// price. The size level is flipped before recalculating.
    /// </summary>
    public async Task ChangeMeasureUnit()
    {
        if (AfterSaveReplaceItemSelectedRow.ItemMeasureUnitModeles.Count > 0)
        {
            var measureUnit = AfterSaveReplaceItemSelectedRow.ItemMeasureUnitModeles.Where(i => i.MeasureUnit.Key != AfterSaveReplaceItemSelectedRow.MeasureUnit.Key).FirstOrDefault();
            var row = AfterSaveReplaceItemGridRows.Where(i => i.MeasureUnit.Key != AfterSaveReplaceItemSelectedRow.MeasureUnit.Key && i.Index == AfterSaveReplaceItemSelectedRow.Index).FirstOrDefault();
            if (AfterSaveReplaceItemSelectedRow.Sizelevel == SizeLevel.Box)
            {
                AfterSaveReplaceItemSelectedRow.BoxPurchasePrice = row.PicePurchasePrice;
                AfterSaveReplaceItemSelectedRow.BoxSalePrice = measureUnit.Price;
                AfterSaveReplaceItemSelectedRow.Sizelevel = SizeLevel.Pice;
                await CalculateBoxProfit(AfterSaveReplaceItemSelectedRow);
            }
            else
            {
                AfterSaveReplaceItemSelectedRow.PicePurchasePrice = row.BoxPurchasePrice;
                AfterSaveReplaceItemSelectedRow.PiceSalePrice = measureUnit.Price;
                AfterSaveReplaceItemSelectedRow.Sizelevel = SizeLevel.Box;
                await CalculatePiceProfit(AfterSaveReplaceItemSelectedRow);
            }
        }
        // The unit key is replaced last, so the lookups above still compare against the old unit.
        AfterSaveReplaceItemSelectedRow.MeasureUnit = AfterSaveReplaceItemSelectedRow.ItemMeasureUnitModeles.Where(i => i.MeasureUnit.Key != AfterSaveReplaceItemSelectedRow.MeasureUnit.Key).FirstOrDefault().MeasureUnit;
        OnPropertyChange(this, nameof(AfterSaveReplaceItemSelectedRow));
    }
    #endregion
    /// <summary>
    /// CleareImport is started without being awaited. It awaits only an already completed task, so
    /// the import state is cleared before the base reset runs.
    /// </summary>
    public override Task ClearAsync()
    {
        _ = CleareImport();
        return base.ClearAsync();
    }
    /// <summary>
    /// Clears the import records, the unresolved grid and the import detail rows. The staged
    /// AfterSaveReplaceItemGridRows list is left as it is.
    /// </summary>
    public async Task CleareImport()
    {
        messages = null;
        importPurshaseInvoices.Clear();
        this.ItemGridRow.Clear();
        ItemListSelectedRow = null;
        PurchaseInvoiceDetailsImportRows.Clear();
        await Task.CompletedTask; 
    }
}
