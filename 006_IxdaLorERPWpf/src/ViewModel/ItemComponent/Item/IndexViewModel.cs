/*
 * Backs the item list screen. It loads items page by page through a filter built from the search
 * fields, fills the detail fields and default barcodes of a chosen item, and runs delete, Excel
 * export, Excel import, import from a trader system database, fast-menu assignment and new-barcode
 * commands. Most server calls use an app object from _services.InitializeAsync that is disposed
 * after the call, while loading indicators, messages and error logging also go through _services.
 * Pagination calls ReloadAsync whenever the page changes, and IsAllowedToGetData makes a reload
 * that starts while another is running return at once. Both import paths finish in
 * CreateRanageAsync, which reports counts, offers to save skipped rows and then reloads the grid
 * through LoadAsync.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using OfficeOpenXml;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.Item.Queries.Index;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ImportTraderSystem;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.FastMenuItems;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using ImportInputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.ImportInputModel;
using MeasureUnitImportInputModel = IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel;
using InputModel = IxdaLor.ERP.Core.Models.FastMenuItems.InputModel;
using FilterModel = IxdaLor.ERP.Core.Models.ItemComponent.FilterModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item
{
    /// <summary>
    /// Bindable state for the item screen. Each public property below writes its private field and,
    /// for most of them, raises a change notification so the view refreshes.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Fildes
        /// <summary>
        /// Created with the window in the main constructor and without one in the parameterless
        /// constructor. Loading, messages, dialogs, logging and server sessions all go through it.
        /// </summary>
        private IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;
        /// <summary>
        /// Nullable because the parameterless constructor sets it only when a service provider
        /// exists. LoadAsync sends its query through it.
        /// </summary>
        private readonly IMediator? _mediator;

        /// <summary>
        /// Permission predicates read this user every time a command asks whether it can run.
        /// </summary>
        private ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Set only by the window constructor. ImportSaveAsync uses it to open the chosen workbook,
        /// while export calls a static method on the type instead.
        /// </summary>
        private readonly ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Turns one worksheet row into an import model. A null result counts that row as a parse
        /// failure in ImportSaveAsync.
        /// </summary>
        private readonly PurchaseInvoiceValidation _validation;
        private ItemGridRow _itemSelectedRow;
        private string _name;
        private string _country;
        private float _weightbox;
        private int _boxescontainer20;
        private int _boxescontainer40;
        private BitmapImage _image;
        private string _tariff;
        private int _minimumQuantity;
        private int _boxesBalaita;
        /// <summary>
        /// Controls whether the box barcode input is visible. See the SelectedSizelevel setter.
        /// </summary>
        private SizeLevel _selectedSizelevel;
        private string _categoryName;

        /// <summary>
        /// Built with ReloadAsync as its callback, so any page change runs a filtered reload.
        /// </summary>
        public PaginationState Pagination { get; }
        private int _itemNumber;
        private string _searchName;
        private string _searchCountry;
        private string _searchTariff;
        private bool _searchWithoutImage;
        private int _searchItemNumber;
        private string _searchFirstClass;
        private string _searchSecondClass;
        private string _searchThirdClass;
        private SortType _sortOptions;
        private string _searchBarcode;
        /// <summary>
        /// May be null. ImportFromTraderSystemAsync checks for null and shows a message instead of
        /// importing.
        /// </summary>
        private readonly IxdaLor.ERP.Wpf.Helpers.ImportJalnolix.Connect? _jalnolixConnect;
        private ObservableCollection<ItemGridRow> _itemGridRow = new();
        private KeyValuePair _secondMeagurUnitSelectedRow;

        private KeyValuePair _farstMeagurUnitSelectedRow;

        private bool _isCanEdit;
        private string _oldImegePhat;
        private bool _isMovement;

        /// <summary>
        /// This list and the one below are kept complementary by the two unit-selection setters. A
        /// unit picked in one list is taken out of the other.
        /// </summary>
        private ObservableCollection<KeyValuePair> _farstMeaguerUnitRow = new();

        private ObservableCollection<KeyValuePair> _scondMeaguerUnitRow = new();

        private ObservableCollection<KeyValuePair> _fastMenuRows = new();
        private KeyValuePair _fastMenuSelectRow;
        private ObservableCollection<KeyValuePair> _farstCategoryRow = new();

        private ObservableCollection<KeyValuePair> _secondCategoryRow = new();

        private ObservableCollection<KeyValuePair> _thirdCategoryRow = new();
        private KeyValuePair _farstCategorySelectedRow = new();
        private KeyValuePair _secondCategorySelectedRow = new();
        private KeyValuePair _thirdCategorySelectedRow = new();
        private string _newPieceBarcode;
        private string _newBoxBarcode;
        private bool _visibleNewBoxBarcode;
        /// <summary>
        /// Filled only by GetAllItemAsync. It is separate from the paged grid rows.
        /// </summary>
        private ICollection<ItemReport> _allItemRows = new List<ItemReport>();
        /// <summary>
        /// Starts true. ReloadAsync sets it to false while a search request is in flight and sets
        /// it back on every exit path.
        /// </summary>
        private bool _isAllowedToGetData = true;


        #endregion

        /// <summary>
        /// Sets only the mediator, the services and the pagination. The command properties, the
        /// Excel helper, the validation object and the trader connection stay unset in this
        /// constructor.
        /// </summary>
        public IndexViewModel()
        {
            // When no provider has been set, the mediator is not resolved and stays null.
            if (ServiceProviderHelper.ServiceProvider != null)
            {
                _mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            }
            _services = new IxdaLorApp.ERPServices();
            Pagination = new PaginationState(ReloadAsync);
        }
        /// <summary>
        /// Resolves the trader connection from the service provider and chains to the main
        /// constructor. GetRequiredService throws if that type is not registered.
        /// </summary>
        public IndexViewModel(IWindow window)
            : this(window, ServiceProviderHelper.ServiceProvider.GetRequiredService<IxdaLor.ERP.Wpf.Helpers.ImportJalnolix.Connect>())
        {
        }
        /// <summary>
        /// Main constructor. It wires the services to the given window and creates every command.
        /// </summary>
        public IndexViewModel(IWindow window, IxdaLor.ERP.Wpf.Helpers.ImportJalnolix.Connect jalnolixConnect)
        {
            // This local has the same name as the field, so the next line has to assign through
            // this.
            var _mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            this._mediator = _mediator;
            _services = new IxdaLorApp.ERPServices(window);
            _exportImportExecl = new ExportImportExecl();
            _validation = new PurchaseInvoiceValidation();
            _jalnolixConnect = jalnolixConnect;
            Pagination = new PaginationState(ReloadAsync);

            // Each command pairs an action with a permission predicate. Search, export and clear
            // need view rights, the two imports and fast-menu assignment need create rights,
            // barcode creation needs edit rights, and delete needs delete rights.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
            ExportCommand = new RelayCommand(ExportAsync, CanView);
            ImportCommand = new RelayCommand(ImportAsync, CanCreate);
            // The Safe wrappers run their work through _services.SafeExcuteAsync rather than
            // calling it directly.
            ImportFromTraderSystemCommand = new RelayCommand(SafeImportFromTraderSystemAsync, CanCreate);
            AddItemToFastMenuCommand = new RelayCommand(AddItemToFastMenuAsync, CanCreate);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            CreateNewBarcodeCommand = new RelayCommand(SafeCreateNewBarcodeAsync, CanEdit);
        }

        #region Atribute

        public RelayCommand ExportCommand { get; }
        public RelayCommand ImportCommand { get; }
        #endregion
        public RelayCommand ImportFromTraderSystemCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand CreateNewBarcodeCommand { get; }

        public RelayCommand AddItemToFastMenuCommand { get; }

        public RelayCommand ClearSearchCommand { get; }

        public RelayCommand SearchCommand { get; }


        /// <summary>
        /// Guid.Empty means no item is loaded. DeleteAsync and ShortCreateAsync refuse to run in
        /// that state. It is set from the server model by both OnGridRowChange overloads and reset
        /// by ClearAsync.
        /// </summary>
        public Guid ItemId { get; set; } = new();
        /// <summary>
        /// Keeps the second unit list free of the unit picked in the first. Example: the first list
        /// is {A,B,C} and the second is {B,C} after A was picked. Picking B gives Except = {A}, so
        /// A is added back to the second list and B is removed, leaving {C,A}. At most one unit may
        /// be missing from the second list, because SingleOrDefault throws when more than one
        /// differs.
        /// </summary>
        public KeyValuePair FarstMeagurUnitSelectedRow
        {
            get { return _farstMeagurUnitSelectedRow; }
            set
            {
                _farstMeagurUnitSelectedRow = value;
                OnPropertyChange(this, nameof(FarstMeagurUnitSelectedRow));
                var key = FarstMeaguerUnitRow.Except(SecondMeaguerUnitRow).SingleOrDefault();
                if (key != null)
                    SecondMeaguerUnitRow.Add(key);
                if (FarstMeagurUnitSelectedRow is not null)
                    SecondMeaguerUnitRow.Remove(FarstMeagurUnitSelectedRow);
                else
                    SecondMeaguerUnitRow.Add(FarstMeagurUnitSelectedRow);
            }
        }

        /// <summary>
        /// Mirror of the first selection. It restores the one unit missing from the first list and
        /// then removes the unit just picked here, under the same single-difference rule.
        /// </summary>
        public KeyValuePair SecondMeagurUnitSelectedRow
        {
            get { return _secondMeagurUnitSelectedRow; }
            set
            {
                _secondMeagurUnitSelectedRow = value;
                OnPropertyChange(this, nameof(SecondMeagurUnitSelectedRow));
                var key = SecondMeaguerUnitRow.Except(FarstMeaguerUnitRow).SingleOrDefault();
                if (key != null)
                    FarstMeaguerUnitRow.Add(key);
                if (SecondMeagurUnitSelectedRow is not null)
                    FarstMeaguerUnitRow.Remove(SecondMeagurUnitSelectedRow);
                else
                    FarstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow);
            }
        }

        public ObservableCollection<KeyValuePair> FarstMeaguerUnitRow
        {
            get { return _farstMeaguerUnitRow; }
            set
            {
                _farstMeaguerUnitRow = value;
                OnPropertyChange(this, nameof(FarstMeaguerUnitRow));
            }
        }

        public ObservableCollection<KeyValuePair> SecondMeaguerUnitRow
        {
            get { return _scondMeaguerUnitRow; }
            set
            {
                _scondMeaguerUnitRow = value;
                OnPropertyChange(this, nameof(SecondMeaguerUnitRow));
            }
        }

        /// <summary>
        /// Follows ItemSelectedRow: true while a grid row is selected, false after it is set to
        /// null.
        /// </summary>
        public bool IsCanEdit
        {
            get { return _isCanEdit; }
            set
            {
                _isCanEdit = value;
                OnPropertyChange(this, nameof(IsCanEdit));
            }
        }

        /// <summary>
        /// Unlike most properties here, the setter raises no change notification.
        /// </summary>
        public string? OldImegePhat
        {
            get { return _oldImegePhat; }
            set
            {
                _oldImegePhat = value;
            }
        }


        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public int ItemNumber
        {
            get { return _itemNumber; }
            set
            {
                _itemNumber = value;
                OnPropertyChange(this, nameof(ItemNumber));
            }
        }

        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                OnPropertyChange(this, nameof(Country));
            }
        }

        public float Weightbox
        {
            get { return _weightbox; }
            set
            {
                _weightbox = value;
                OnPropertyChange(this, nameof(Weightbox));
            }
        }

        public int Boxescontainer20
        {
            get { return _boxescontainer20; }
            set
            {
                _boxescontainer20 = value;
                OnPropertyChange(this, nameof(Boxescontainer20));
            }
        }

        public int Boxescontainer40
        {
            get { return _boxescontainer40; }
            set
            {
                _boxescontainer40 = value;
                OnPropertyChange(this, nameof(Boxescontainer40));
            }
        }

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChange(this, nameof(Image));
            }
        }

        public string Tariff
        {
            get { return _tariff; }
            set
            {
                _tariff = value;
                OnPropertyChange(this, nameof(Tariff));
            }
        }

        public int MinimumQuantity
        {
            get { return _minimumQuantity; }
            set
            {
                _minimumQuantity = value;
                OnPropertyChange(this, nameof(MinimumQuantity));
            }
        }

        public int BoxesBalaita
        {
            get { return _boxesBalaita; }
            set
            {
                _boxesBalaita = value;
                OnPropertyChange(this, nameof(BoxesBalaita));
            }
        }

        /// <summary>
        /// Besides storing the level, it shows the box barcode field only for Towlevel and hides it
        /// for any other level, including None. It then raises notifications for itself, the
        /// derived label and the visibility flag.
        /// </summary>
        public SizeLevel SelectedSizelevel
        {
            get { return _selectedSizelevel; }
            set
            {
                _selectedSizelevel = value;
                if (SelectedSizelevel == SizeLevel.Towlevel)
                {
                    VisibleNewBoxBarcode = true;
                }
                else
                {
                    VisibleNewBoxBarcode = false;
                }
                OnPropertyChange(this, nameof(SelectedSizelevel));
                OnPropertyChange(this, nameof(SizelevelToString));
                OnPropertyChange(this, nameof(VisibleNewBoxBarcode));
            }
        }
        public bool VisibleNewBoxBarcode
        {
            get { return _visibleNewBoxBarcode; }
            set
            {
                _visibleNewBoxBarcode = value;
                OnPropertyChange(this, nameof(VisibleNewBoxBarcode));
            }
        }

        /// <summary>
        /// Any level other than Onelevel, including the None that ClearAsync sets, shows the
        /// second-level label.
        /// </summary>
        public string SizelevelToString { get { return SelectedSizelevel == SizeLevel.Onelevel ? TranslationSource.Instance["SizeLevelOne"] : TranslationSource.Instance["SizeLevelTwo"]; } }



        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                _categoryName = value;
                OnPropertyChange(this, nameof(CategoryName));
            }
        }
        /// <summary>
        /// Setting a row turns IsCanEdit on, and setting null turns it off. OnGridRowChange is then
        /// started without being awaited, so the detail fields fill in after this setter has
        /// returned. With null it returns at once.
        /// </summary>
        public ItemGridRow ItemSelectedRow
        {
            get { return _itemSelectedRow; }
            set
            {
                _itemSelectedRow = value;
                if (ItemSelectedRow == null)
                {
                    IsCanEdit = false;
                }
                else
                {
                    IsCanEdit = true;
                }
                OnPropertyChange(this, nameof(ItemSelectedRow));
                OnPropertyChange(this, nameof(IsCanEdit));
                OnGridRowChange();
            }
        }

        public ObservableCollection<ItemGridRow> ItemGridRow
        {
            get { return _itemGridRow; }
            set
            {
                _itemGridRow = value;
                OnPropertyChange(this, nameof(ItemGridRow));
            }
        }
        /// <summary>
        /// Its setter raises no notification. GetAllItemAsync updates the existing collection
        /// instead of assigning a new one.
        /// </summary>
        public ICollection<ItemReport> AllItemRows
        {
            get { return _allItemRows; }
            set { _allItemRows = value; }
        }

        /// <summary>
        /// Filled with the piece unit's default barcode by LoadCurrentBarcodesAsync and sent to the
        /// server by ShortCreateAsync.
        /// </summary>
        public string NewPieceBarcode
        {
            get { return _newPieceBarcode; }
            set
            {
                _newPieceBarcode = value;
                OnPropertyChange(this, nameof(NewPieceBarcode));
            }
        }

        /// <summary>
        /// Filled only when the item has more than one measure unit. It can be null when sent by
        /// ShortCreateAsync.
        /// </summary>
        public string NewBoxBarcode
        {
            get { return _newBoxBarcode; }
            set
            {
                _newBoxBarcode = value;
                OnPropertyChange(this, nameof(NewBoxBarcode));
            }
        }


        public string SearchName
        {
            get { return _searchName; }
            set
            {
                _searchName = value;
                OnPropertyChange(this, nameof(SearchName));
            }
        }

        public string SearchCountry
        {
            get { return _searchCountry; }
            set
            {
                _searchCountry = value;
                OnPropertyChange(this, nameof(SearchCountry));
            }
        }

        public string SearchTariff
        {
            get { return _searchTariff; }
            set
            {
                _searchTariff = value;
                OnPropertyChange(this, nameof(SearchTariff));
            }
        }

        /// <summary>
        /// ReloadAsync maps false to a null WithoutImage, meaning no image filter, and true to
        /// true.
        /// </summary>
        public bool SearchWithoutImage
        {
            get { return _searchWithoutImage; }
            set
            {
                _searchWithoutImage = value;
                OnPropertyChange(this, nameof(SearchWithoutImage));
            }
        }

        public int SearchItemNumber
        {
            get { return _searchItemNumber; }
            set
            {
                _searchItemNumber = value;
                OnPropertyChange(this, nameof(SearchItemNumber));
            }
        }

        public string SearchFirstClass
        {
            get { return _searchFirstClass; }
            set
            {
                _searchFirstClass = value;
                OnPropertyChange(this, nameof(SearchFirstClass));
            }
        }

        public string SearchSecondClass
        {
            get { return _searchSecondClass; }
            set
            {
                _searchSecondClass = value;
                OnPropertyChange(this, nameof(SearchSecondClass));
            }
        }

        public string SearchThirdClass
        {
            get { return _searchThirdClass; }
            set
            {
                _searchThirdClass = value;
                OnPropertyChange(this, nameof(SearchThirdClass));
            }
        }

        public SortType SortOptions
        {
            get { return _sortOptions; }
            set
            {
                _sortOptions = value;
                OnPropertyChange(this, nameof(SortOptions));
            }
        }

        public string SearchBarcode
        {
            get { return _searchBarcode; }
            set
            {
                _searchBarcode = value;
                OnPropertyChange(this, nameof(SearchBarcode));
            }
        }

        public bool IsMovement
        {
            get { return _isMovement; }
            set
            {
                _isMovement = value;
                OnPropertyChange(this, nameof(IsMovement));
            }
        }

        public ObservableCollection<KeyValuePair> FarstCategoryRow
        {
            get { return _farstCategoryRow; }
            set
            {
                _farstCategoryRow = value;
                OnPropertyChange(this, nameof(FarstCategoryRow));
            }
        }

        public ObservableCollection<KeyValuePair> SecondCategoryRow
        {
            get { return _secondCategoryRow; }
            set
            {
                _secondCategoryRow = value;
                OnPropertyChange(this, nameof(SecondCategoryRow));
            }
        }

        public ObservableCollection<KeyValuePair> ThirdCategoryRow
        {
            get { return _thirdCategoryRow; }
            set
            {
                _thirdCategoryRow = value;
                OnPropertyChange(this, nameof(ThirdCategoryRow));
            }
        }

        /// <summary>
        /// A non-null choice starts loading its child categories into SecondCategoryRow without
        /// waiting. A null choice, as from ClearSearchAsync, loads nothing.
        /// </summary>
        public KeyValuePair FirstCategorySelectedRow
        {
            get { return _farstCategorySelectedRow; }
            set
            {
                _farstCategorySelectedRow = value;
                OnPropertyChange(this, nameof(FirstCategorySelectedRow));
                if (FirstCategorySelectedRow != null)
                {
                    GetChildCategoryAsync(FirstCategorySelectedRow.Key);
                }
            }
        }

        /// <summary>
        /// A non-null choice loads its children into ThirdCategoryRow, without waiting, in the same
        /// way as the first level.
        /// </summary>
        public KeyValuePair SecondCategorySelectedRow
        {
            get { return _secondCategorySelectedRow; }
            set
            {
                _secondCategorySelectedRow = value;
                OnPropertyChange(this, nameof(SecondCategorySelectedRow));
                if (SecondCategorySelectedRow != null)
                {
                    GetNexetChildCategoryAsync(SecondCategorySelectedRow.Key);
                }
            }
        }

        /// <summary>
        /// Only this level's Value is used: as CategoryName in the search filter and as the
        /// category given to items imported from the trader system.
        /// </summary>
        public KeyValuePair ThirdCategorySelectedRow
        {
            get { return _thirdCategorySelectedRow; }
            set
            {
                _thirdCategorySelectedRow = value;
                OnPropertyChange(this, nameof(ThirdCategorySelectedRow));
            }
        }

        /// <summary>
        /// ReloadAsync returns immediately while this is false, which is how overlapping reloads
        /// triggered by the pager or the search button are dropped.
        /// </summary>
        public bool IsAllowedToGetData
        {
            get { return _isAllowedToGetData; }
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(this, nameof(IsAllowedToGetData));
            }
        }

        public ObservableCollection<KeyValuePair> FastMenuRows
        {
            get { return _fastMenuRows; }
            set
            {
                _fastMenuRows = value;
                OnPropertyChange(this, nameof(FastMenuRows));
            }
        }

        /// <summary>
        /// Its Key becomes the FastMenuId in AddItemToFastMenuSaveAsync, and null there stops the
        /// request with a message.
        /// </summary>
        public KeyValuePair FastMenuSelectRow
        {
            get { return _fastMenuSelectRow; }
            set
            {
                _fastMenuSelectRow = value;
                OnPropertyChange(this, nameof(FastMenuSelectRow));
            }
        }
        #region Load Data

        /// <summary>
        /// Sends an IndexItemQuery through the mediator rather than the app object used by the
        /// other methods, and puts the result into the grid and the pager total. CreateRanageAsync
        /// calls it after every import. On an exception the loading indicator is closed and the
        /// error is logged.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                await _services.Loading();
                // If the response is invalid the loading indicator is closed and the response
                // message is shown before returning.
                var response = await _mediator.Send(new IndexItemQuery());
                if (!response.IsValid)
                {
                    _services.EndLoading();
                    _services.DisplayMessage(response);
                    return;
                }

                // Updates the existing collection that the grid is bound to, rather than assigning
                // a new one, and then sets the pager total from the server count.
                ItemGridRow.Replace(response.Model.Items.ToIndexs());
                Pagination.UpdateTotal(response.Model.Total);

                _services.EndLoading();
            }
            catch (Exception exception)
            {
                _services.EndLoading();
                _services.LogError("Error in LoadAsync", exception: exception);
            }



        }

        /// <summary>
        /// Declared async void because it is started from a property setter, so any exception has
        /// to be caught here. An invalid response leaves SecondCategoryRow as it was, and an
        /// exception logs the error and clears the item detail fields.
        /// </summary>
        private async void GetChildCategoryAsync(Guid? id)
        {

            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Item.GetChildCategoryAsync(id);
                if (!response.IsValid)
                    return;

                SecondCategoryRow.Replace(response.Model);
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / {nameof(GetChildCategoryAsync)} ", ItemGridRow, exception);
                await ClearAsync();
            }
        }

        /// <summary>
        /// Same flow as GetChildCategoryAsync, but the children of the second-level choice go into
        /// ThirdCategoryRow.
        /// </summary>
        private async void GetNexetChildCategoryAsync(Guid? id)
        {

            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Item.GetChildCategoryAsync(id);
                if (!response.IsValid)
                    return;

                ThirdCategoryRow.Replace(response.Model);
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / {nameof(GetNexetChildCategoryAsync)} ", ItemGridRow, exception);
                await ClearAsync();
            }
        }
        #endregion
        #region Search and Clear

        /// <summary>
        /// Moves back to the first page before reloading, so a new filter is not shown from a page
        /// number that the smaller result may no longer have.
        /// </summary>
        public async Task SearchAsync()
        {
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }
        /// <summary>
        /// Shared by the search command and the pager callback. It builds the filter from the
        /// search fields, the third-level category and the current page and page size, then
        /// replaces the grid rows and the pager total.
        /// </summary>
        private async Task ReloadAsync()
        {
            if (!IsAllowedToGetData) return;
            var model = new FilterModel
            {
                ItemNumber = SearchItemNumber,
                Barcode = SearchBarcode,
                Country = SearchCountry,
                CategoryName = ThirdCategorySelectedRow?.Value,
                Name = SearchName,
                Tariff = SearchTariff,
                WithoutImage = SearchWithoutImage == false ? null : true,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };

            try
            {
                // Cleared before the first await, so a second call arriving while the request is
                // pending sees false and returns. Each exit below (invalid, empty, success and
                // exception) sets it back to true.
                IsAllowedToGetData = false;
                using var app = await _services.InitializeAsync();
                var response = await app.Item.SearchAsync(model);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetData = true;
                    return;
                }
                // An empty result clears the grid and sets the total to 0, so the pager shows no
                // pages instead of keeping the previous page's rows.
                if (response.Model.Items.Count < 1)
                {
                    ItemGridRow.Clear();
                    Pagination.UpdateTotal(0);
                    IsAllowedToGetData = true;
                    return;
                }

                ItemGridRow.Replace(response.Model.Items.ToIndexs());
                Pagination.UpdateTotal(response.Model.Total);
                IsAllowedToGetData = true;
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(SearchAsync)} ", ItemGridRow, ex);
                IsAllowedToGetData = true;
            }
        }



        /// <summary>
        /// Requires a loaded item and a confirmation. The server's message is shown whether or not
        /// the delete succeeded. Only on success is the selected row removed from the grid and the
        /// detail fields cleared.
        /// </summary>
        public async Task DeleteAsync()
        {
            try
            {
                if (ItemId == Guid.Empty)
                {
                    _services.DisplayMessage(Messages.SelectItem);
                    return;
                }
                if (!_services.Confirm(Messages.ConfirmDelete))
                {
                    return;
                }

                using var app = await _services.InitializeAsync();

                var response = await app.Item.DeleteAsync(ItemId);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                // Removes the row object held in ItemSelectedRow. ClearAsync then sets that
                // selection to null, which also turns IsCanEdit off.
                ItemGridRow.Remove(ItemSelectedRow);
                await ClearAsync();
            }
            catch (Exception exception)
            {
                _services.LogError($"ItemI / {nameof(DeleteAsync)} ", ItemId, exception);
                await ClearAsync();
            }
        }


        /// <summary>
        /// Started from the ItemSelectedRow setter. It fetches the full item by the row's id and
        /// copies it into the detail properties. Unlike the public overload, it does not load
        /// barcodes.
        /// </summary>
        private async void OnGridRowChange()
        {
            try
            {
                if (ItemSelectedRow == null)
                {
                    return;
                }
                Response<ExtendOutputModel> response;
                // The app session is disposed as soon as the lookup returns. Setting the
                // properties below needs no open session.
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Item.FindAsync(ItemSelectedRow.ItemId);
                }

                // If the item is not found, ClearAsync is called, which sets ItemSelectedRow to
                // null. That re-enters this method through the setter, and the null check above
                // makes that second run return at once.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(Messages.ItemNotFound);
                    await ClearAsync();
                    return;
                }

                ItemId = response.Model.Id;
                BoxesBalaita = response.Model.BoxesBalaita;
                Boxescontainer20 = response.Model.Boxescontainer20;
                Boxescontainer40 = response.Model.Boxescontainer40;
                CategoryName = response.Model.CategoryName;
                Country = response.Model.Country;
                Image = _services.ToImage(response.Model.Image);
                MinimumQuantity = response.Model.MinimumQuantity;
                Name = response.Model.Name;
                // Assigning the level here also updates VisibleNewBoxBarcode through that
                // property's setter.
                SelectedSizelevel = response.Model.Sizelevel;
                Tariff = response.Model.Tariff;
                Weightbox = response.Model.Weightbox;
                ItemNumber = response.Model.ItemNumber;
                IsMovement = response.Model.IsMovement;
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / {nameof(OnGridRowChange)} ", ItemSelectedRow, exception);
            }
        }

        /// <summary>
        /// Loads an item by id without touching ItemSelectedRow, so IsCanEdit keeps its current
        /// value. Once the details are filled, it also loads the item's current barcodes.
        /// </summary>
        public async Task OnGridRowChange(Guid id)
        {
            try
            {
                Response<ExtendOutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Item.FindAsync(id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(Messages.ItemNotFound);
                    await ClearAsync();
                    return;
                }

                ItemId = response.Model.Id;
                BoxesBalaita = response.Model.BoxesBalaita;
                Boxescontainer20 = response.Model.Boxescontainer20;
                Boxescontainer40 = response.Model.Boxescontainer40;
                CategoryName = response.Model.CategoryName;
                Country = response.Model.Country;
                Image = _services.ToImage(response.Model.Image);
                MinimumQuantity = response.Model.MinimumQuantity;
                Name = response.Model.Name;
                SelectedSizelevel = response.Model.Sizelevel;
                Tariff = response.Model.Tariff;
                Weightbox = response.Model.Weightbox;
                ItemNumber = response.Model.ItemNumber;
                IsMovement = response.Model.IsMovement;

                // Runs only after the item was found, so the barcode fields are never filled for
                // an item whose details failed to load.
                await LoadCurrentBarcodesAsync(id);
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / {nameof(OnGridRowChange)} ", ItemSelectedRow, exception);
            }
        }

        /// <summary>
        /// Loads the current barcodes for an item, defaulting the pieces barcode to the piece-level
        /// measure unit (Quantity &lt;= 1) and the boxes barcode to a box-level one (Quantity &gt; 1).
        /// </summary>
        public async Task LoadCurrentBarcodesAsync(Guid itemId)
        {
            // An empty id returns without a server call and leaves both barcode fields as they
            // were.
            if (itemId == Guid.Empty) return;
            try
            {
                Response<List<ItemMeasureUnitBarcodsModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Item.GetItemBarcodesAsync(itemId);
                }

                // An invalid or empty response also leaves both barcode fields unchanged.
                if (!response.IsValid || response.Model == null)
                {
                    return;
                }

                List<ItemMeasureUnitBarcodsModel> units = response.Model;
                // With several units, the piece unit is the first with Quantity at most 1 and the
                // box unit is the first with Quantity above 1. Example: units with quantities 1
                // and 12 give piece 1 and box 12. A single unit is always taken as the piece unit,
                // whatever its quantity. Two units that both have quantity above 1 give no piece
                // unit, so NewPieceBarcode becomes null.
                var pieceUnit = units.Count > 1 ? units.FirstOrDefault(u => u.Quantity <= 1) : units.FirstOrDefault();
                var boxUnit = units.Count > 1 ? units.FirstOrDefault(u => u.Quantity > 1) : null;

                NewPieceBarcode = DefaultBarcodeOf(pieceUnit);
                // A single-unit item has no box barcode, so the field is set to null.
                NewBoxBarcode = units.Count > 1 ? DefaultBarcodeOf(boxUnit) : null;
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / {nameof(LoadCurrentBarcodesAsync)} ", itemId, exception);
            }
        }

        /// <summary>
        /// Returns the value of the unit's first barcode marked IsDefault. The result is null when
        /// the unit is null, has no barcode list, or has no default barcode.
        /// </summary>
        private static string? DefaultBarcodeOf(ItemMeasureUnitBarcodsModel? unit)
        {
            return unit?.MeasureUnitBarcods?
                .FirstOrDefault(b => b.IsDefault)?.Value;
        }

        /// <summary>
        /// Resets the detail fields and the row selection, then clears the error state in
        /// _services. Fields not assigned here, such as ItemNumber, IsMovement and the two
        /// new-barcode values, keep their last values.
        /// </summary>
        public async Task ClearAsync()
        {
            ItemId = Guid.Empty;
            Name = null;
            Country = null;
            Weightbox = 0;
            Boxescontainer20 = 0;
            Boxescontainer40 = 0;
            Image = null;
            Tariff = null;
            MinimumQuantity = 0;
            BoxesBalaita = 0;
            // None hides the box barcode field through the SelectedSizelevel setter.
            SelectedSizelevel = SizeLevel.None;
            CategoryName = null;
            // This goes through the ItemSelectedRow setter, so IsCanEdit becomes false and the
            // detail loader returns at once on null.
            ItemSelectedRow = null;
            _image = null;
            _services.ClearErrors();
            // Awaits an already completed task, so the method still fits the Task-returning
            // signature its callers await.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets every search field and category choice, then runs the search command. SearchAsync
        /// then starts again from page one with the empty filter.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            SearchBarcode = null;
            SearchCountry = null;
            SearchFirstClass = null;
            SearchItemNumber = 0;
            SearchName = null;
            SearchTariff = null;
            SearchWithoutImage = false;
            SortOptions = SortType.None;
            // Setting the category choices to null triggers no child-category load, because those
            // setters only load for a non-null value.
            FirstCategorySelectedRow = null;
            SecondCategorySelectedRow = null;
            ThirdCategorySelectedRow = null;
            await SearchCommand.ExecuteAsync();
        }

        #endregion

        /// <summary>
        /// Asks for the target path before showing the loading indicator, so cancelling the dialog
        /// has no visible effect. The inner finally closes the indicator on every path after it
        /// opens, including an invalid response, which returns with no message.
        /// </summary>
        public async Task ExportAsync()
        {
            try
            {
                var path = _services.ShowExportDiloge();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return;
                }

                await _services.Loading();
                try
                {
                    using var app = await _services.InitializeAsync();
                    var response = await app.Item.ExportAsync();

                    if (!response.IsValid)
                    {
                        return;
                    }

                    // The conversion and the file writing below run through Task.Run, so they do
                    // not block the UI thread while a large list is processed.
                    var exportitems = await Task.Run(() => response.Model.OutputModel.ToExport());

                    if (exportitems.Count < 1)
                    {
                        _services.DisplayMessage(Messages.NoDataToExport);
                        return;
                    }
                    await Task.Run(() => ExportImportExecl.CreateStokInvoicExcel(exportitems, path));
                    _services.DisplayMessage(Messages.CreatedExcelSheet);
                }
                finally
                {
                    _services.EndLoading();
                }
            }
            catch (Exception exception)
            {
                _services.EndLoading();
                _services.LogError("Item / IndexViewModel / ExportAsync", exception: exception);
            }

        }

        /// <summary>
        /// Runs the Excel import through _services.SafeExcuteAsync.
        /// </summary>
        private async Task ImportAsync()
        {
            await _services.SafeExcuteAsync(ImportSaveAsync);
        }

        /// <summary>
        /// Reads the chosen worksheet from row 2 on, treating row 1 as a header. Each row that
        /// parses becomes an import model tagged with its sheet row number, and each row that fails
        /// is recorded with a translated reason. Everything is then sent in one call through
        /// CreateRanageAsync.
        /// </summary>
        private async Task ImportSaveAsync()
        {
            List<ImportInputModel> importModels = new();
            int read = 0;
            try
            {

                var path = _services.ShowEmportDiloge();

                // Only an empty string from the dialog counts as a cancel here.
                if (path == "")
                {
                    return;
                }
                await _services.Loading();
                try
                {
                    ExcelWorksheet? worksheet = _exportImportExecl.UploadExcel(path);
                    if (worksheet is null)
                    {
                        return;
                    }

                    var totalRows = worksheet.Dimension.Rows;
                    var parseFailedRows = new List<SkippedImportRowModel>();

                    for (int row = 2; row <= totalRows; row++)
                    {
                        // A null model means the row could not be parsed. Such rows are counted
                        // with the server's skips in the final report instead of stopping the
                        // import.
                        var model = await _validation.CreateExportModel(worksheet, row);

                        if (model is null)
                        {
                            parseFailedRows.Add(new SkippedImportRowModel
                            {
                                RowNumber = row,
                                Reason = TranslationSource.Instance["ImportRowParseFailedReason"]
                            });
                            continue;
                        }
                        // The sheet row number is written to both the parsed model and the
                        // converted input, so rows skipped on the server can be reported against
                        // their row in the sheet.
                        model.Index = row;

                        var input = model.Import();
                        input.Index = row;
                        importModels.Add(input);
                    }

                    // Reached when every data row failed to parse, or when the sheet has only the
                    // header row.
                    if (importModels.Count() == 0)
                    {
                        _services.DisplayMessage(Messages.ExcelFileIsEmpty);
                        return;
                    }

                    // Counts every data row, including those that failed to parse. Example: a
                    // sheet of 11 rows gives read = 10, and if 2 rows failed, 8 models are sent
                    // and the summary reports the server's count out of 10.
                    read = totalRows - 1;
                    // No internal loading is requested because the indicator opened above stays up
                    // until the finally below.
                    await CreateRanageAsync(importModels, read, parseFailedRows);
                }
                finally
                {
                    _services.EndLoading();
                }
            }
            catch (Exception exception)
            {
                _services.EndLoading();
                _services.LogError($"Item / IndexViewModel / ImportAsync ", importModels, exception);
            }

        }

        // ─────────────────────────────────────────────────────────────────────
        //  Import from Trader System database
        // ─────────────────────────────────────────────────────────────────────

        /// <summary>Imports the items of the trader system database found on the server picked in the server dialog.</summary>
        private async Task SafeImportFromTraderSystemAsync()
        {
            await _services.SafeExcuteAsync(ImportFromTraderSystemAsync);
        }

        /// <summary>
        /// Runs in this order: check the connection service, confirm, take the category, pick a
        /// server, connect, find the trader database, fetch its rows and group them into items. The
        /// loading indicator is then closed before CreateRanageAsync opens its own with the item
        /// count. Any early return shows a translated message.
        /// </summary>
        private async Task ImportFromTraderSystemAsync()
        {
            if (_jalnolixConnect == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["TraderServiceNotRegistered"]);
                return;
            }
            if (!_services.Confirm(TranslationSource.Instance["ConfirmImportItemsFromTrader"]))
            {
                return;
            }

            // Imported items get the third-level category chosen when the import starts, or null
            // if none is chosen.
            string? importCategoryName = ThirdCategorySelectedRow?.Value;
            string? dataSource = _services.GetDataSource();
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                return;
            }

            // Builds a connection that uses Windows integrated authentication, trusts the server
            // certificate, and inserts the picked data source as it is.
            string connectionString = "Data Source=" + dataSource + ";Integrated Security=True;TrustServerCertificate=True;";

            // Assigned only inside the try block. The null check before CreateRanageAsync covers
            // the paths that return before it is set.
            List<ImportInputModel> importModels = null!;
            int rowCount = 0;
            try
            {
                await _services.Loading(TranslationSource.Instance["ConnectingToTraderDatabase"]);
                try
                {
                    string? tradeDbName = await _jalnolixConnect.ResolveTraderSystemDatabaseAsync(connectionString);
                    if (string.IsNullOrWhiteSpace(tradeDbName))
                    {
                        _services.DisplayMessage(TranslationSource.Instance["TraderDatabaseNotFound"]);
                        return;
                    }

                    List<ImportTraderSystemItem> traderItems = await _jalnolixConnect.GetTraderSystemItemsAsync(connectionString, tradeDbName);
                    if (traderItems == null || traderItems.Count == 0)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["NoItemsInTraderDatabase"]);
                        return;
                    }

                    // Keeps the raw row count from before grouping, so the summary compares
                    // created items with source rows. Example: 5 rows describing 2 items report
                    // the server's count out of 5.
                    rowCount = traderItems.Count;
                    importModels = BuildImportInputModels(traderItems, importCategoryName);
                    if (importModels.Count == 0)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["NoValidItemsToImport"]);
                        return;
                    }
                }
                finally
                {
                    // Closed before creation starts so that CreateRanageAsync can show its own
                    // indicator with the number of items.
                    _services.EndLoading();
                }

                if (importModels != null && importModels.Count > 0)
                {
                    await CreateRanageAsync(importModels, rowCount, new List<SkippedImportRowModel>(), useInternalLoading: true);
                }
            }
            catch (Exception exception)
            {
                _services.EndLoading();
                _services.LogError($"Item / IndexViewModel / {nameof(ImportFromTraderSystemAsync)}", exception: exception);
            }
        }

        /// <summary>Shapes the flat trader rows into <see cref="ImportInputModel"/> items: one item per distinct item name, with one measure unit per unit name.</summary>
        private static List<ImportInputModel> BuildImportInputModels(List<ImportTraderSystemItem> rows, string? categoryName)
        {
            // One import item is built per group of trader rows that share a trimmed item name.
            var result = new List<ImportInputModel>();
            // Rows with a blank item name are dropped. Grouping uses the trimmed name with the
            // default case-sensitive comparison, so " Pen" and "Pen" merge while "pen" stays a
            // separate item.
            foreach (IGrouping<string, ImportTraderSystemItem> group in rows.Where(r => !string.IsNullOrWhiteSpace(r.ItemName))
                                                                             .GroupBy(r => r.ItemName.Trim()))
            {
                // Within one item, rows are grouped by trimmed unit name, with a null unit treated
                // as empty. An empty key gets the fixed default unit name below.
                List<MeasureUnitImportInputModel> measureUnits = group.GroupBy(r => (r.UnitName ?? string.Empty).Trim())
                                                           .Select(g =>
                                                           {
                                                               // The first row of each unit group supplies the
                                                               // prices, exchange rate and main barcode. Later rows
                                                               // in the group contribute only their barcodes.
                                                               ImportTraderSystemItem first = g.First();
                                                               // Additional barcodes come from the rows after the
                                                               // first. Blank ones are dropped, the rest are
                                                               // trimmed, and exact duplicates are removed with an
                                                               // ordinal comparison.
                                                               List<string> additionalBarcodes = g.Skip(1)
                                                                                                  .Select(x => x.Barcode)
                                                                                                  .Where(b => !string.IsNullOrWhiteSpace(b))
                                                                                                  .Select(b => b.Trim())
                                                                                                  .Distinct(StringComparer.Ordinal)
                                                                                                  .ToList();
                                                               // Quantity is the exchange rate raised to at least 1
                                                               // and then truncated to an int. Examples: 12.7 gives
                                                               // 12, and 0 or 0.5 gives 1. ThirdPrice is always 0.
                                                               return new MeasureUnitImportInputModel
                                                               {
                                                                   MeasureUnitName = string.IsNullOrWhiteSpace(g.Key) ? "قطعة" : g.Key,
                                                                   Price = first.SalesPrice,
                                                                   Quantity = (int)Math.Max(1m, first.ExchangeRate),
                                                                   Barcode = string.IsNullOrWhiteSpace(first.Barcode) ? null : first.Barcode.Trim(),
                                                                   AdditionalBarcodes = additionalBarcodes,
                                                                   LastPurchasePrice = first.PurchasePrice,
                                                                   SecondPrice = first.WholesalePrice,
                                                                   ThirdPrice = 0m
                                                               };
                                                           })
                                                           .ToList();

                // IsDeffrentMeasureUnit is true only when the rows named more than one distinct
                // unit.
                result.Add(new ImportInputModel
                {
                    Name = group.Key,
                    CategoryName = categoryName,
                    IsDeffrentMeasureUnit = measureUnits.Count > 1,
                    ItemMeagerUnit = measureUnits,
                });
            }
            return result;
        }

        /// <summary>
        /// Sends all models to the server in one call, then shows a summary of created rows against
        /// rowCount. When anything was skipped, it adds a breakdown and offers to save the skipped
        /// rows. Example: CountRow 8 of 10, with 1 server skip and 1 parse failure, gives
        /// totalSkipped 2, and the parse failure is added to the validation-failed figure.
        /// </summary>
        private async Task CreateRanageAsync(List<ImportInputModel> importModels, int rowCount, List<SkippedImportRowModel> parseFailedRows, bool useInternalLoading = false)
        {
            try
            {
                // The app session is opened before the optional indicator, and it stays open
                // through the message, the skipped-row export and the reload below.
                using var app = await _services.InitializeAsync();
                if (useInternalLoading)
                    await _services.Loading(string.Format(TranslationSource.Instance["CreatingImportedItemsFormat"], importModels.Count));
                Response<AddRangeOutPutModel> response;
                try
                {
                    response = await app.Item.CreateRanageAsync(importModels);
                }
                finally { if (useInternalLoading) _services.EndLoading(); }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var message = string.Format(Messages.VlidQuantityRow, response.Model.CountRow, rowCount);
                int clientSkipped = parseFailedRows.Count;
                var totalSkipped = response.Model.TotalSkipped + clientSkipped;
                if (totalSkipped > 0)
                {
                    message += Environment.NewLine + Environment.NewLine +
                               string.Format(Messages.ImportSkipReasons,
                                   totalSkipped,
                                   response.Model.SkippedDuplicateName,
                                   response.Model.SkippedDuplicateMeasureUnit,
                                   response.Model.SkippedDuplicateBarcodeWithinItem,
                                   response.Model.SkippedValidationFailed + clientSkipped,
                                   response.Model.SkippedCategoryNotFound);
                }
                _services.DisplayMessage(message);
                if (totalSkipped > 0)
                {
                    // Merges the parse failures with the server's skipped rows and sorts them by
                    // row number, so the saved file follows the source order. For the trader
                    // import the parse-failure list is empty.
                    var allRows = new List<SkippedImportRowModel>(parseFailedRows);
                    allRows.AddRange(response.Model.SkippedRows);
                    allRows = allRows.OrderBy(r => r.RowNumber).ToList();
                    PromptAndExportSkippedRows(allRows);
                }
                // Reloads the grid only after a valid response. An invalid response returns above
                // with the grid unchanged.
                await LoadAsync();
            }
            catch (Exception exception)
            {
                _services.LogError($"Item / IndexViewModel / CreatRangeAsync ", importModels, exception);
            }
        }

        /// <summary>
        /// Offers to save the skipped rows to an Excel file whose suggested name includes the
        /// current time. Cancelling the dialog returns silently, and an error is logged without
        /// being rethrown.
        /// </summary>
        private void PromptAndExportSkippedRows(List<SkippedImportRowModel> rows)
        {
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Title = TranslationSource.Instance["SaveSkippedItemsDialogTitle"],
                    Filter = "Excel Files (*.xlsx)|*.xlsx",
                    FileName = $"SkippedItems_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx"
                };
                if (saveFileDialog.ShowDialog() != true)
                    return;
                IxdaLor.ERP.Wpf.Helpers.Excel.ExportImportExecl.CreateSkippedImportExcel(rows, saveFileDialog.FileName);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["SkippedItemsFileSavedFormat"], rows.Count, saveFileDialog.FileName));
            }
            catch (Exception exception)
            {
                _services.LogError("Item / IndexViewModel / PromptAndExportSkippedRows ", exception: exception);
            }
        }


        /// <summary>
        /// Fills AllItemRows with every item as report rows. An invalid response shows the server
        /// message, and an empty list shows a no-result message. In both cases the previous
        /// contents are kept.
        /// </summary>
        public async Task GetAllItemAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();


                var response = await app.Item.GatAllItemAsync();


                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                if(response.Model.Count < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    return;
                }

                AllItemRows.Replace(response.Model.ToReports());

            }
            catch (Exception exception)
            {
                _services.LogError("Item / GatAllItemAsync ", ItemGridRow, exception);
            }

        }
        /// <summary>
        /// Runs the fast-menu assignment through _services.SafeExcuteAsync.
        /// </summary>
        private async Task AddItemToFastMenuAsync()
        {
            await _services.SafeExcuteAsync(AddItemToFastMenuSaveAsync);
        }
        /// <summary>
        /// Adds every checked grid row to the chosen fast menu as an id and name pair. Only rows of
        /// the page now loaded can be included, because ItemGridRow holds one page. On success
        /// every row is unchecked and the detail fields are cleared.
        /// </summary>
        private async Task AddItemToFastMenuSaveAsync()
        {
            try
            {
                // Stops with a message when no row is checked, before the fast-menu selection is
                // checked.
                if (this.ItemGridRow.Where(c => c.IsSelected).ToList().Count == 0)
                {
                    _services.DisplayMessage(Messages.EmptyGroupItemList);
                    return;
                }
                if (FastMenuSelectRow == null)
                {
                    _services.DisplayMessage(Messages.SelectFastMenu);
                    return;
                }

                var model = new InputModel
                {
                    FastMenuId = FastMenuSelectRow.Key,
                    Items = this.ItemGridRow.Where(x => x.IsSelected).Select(i => new KeyValuePair { Key = i.ItemId, Value = i.Name }).ToList()
                };
                Response response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.FastMenu.CreateFastMenuAsync(model);
                }

                // The server's message is shown whether or not the request succeeded. The
                // checkboxes are kept when it fails, so the user can retry.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;

                foreach (var item in ItemGridRow)
                {
                    item.IsSelected = false;
                }
                 await ClearAsync();
            }

            catch (Exception exception)
            {
                _services.LogError("Item  / IndexViewModel / AddItemToFastMenu", exception: exception);
            }
        }

        /// <summary>
        /// Runs barcode creation through _services.SafeExcuteAsync.
        /// </summary>
        private async Task SafeCreateNewBarcodeAsync()
        {
            await _services.SafeExcuteAsync(ShortCreateAsync);
        }

        /// <summary>
        /// Needs a loaded item. It sends the item id with the piece barcode and the box barcode,
        /// which may be null for single-unit items. Only success raises CloseFrom, and a failure
        /// shows the server message and keeps the form open.
        /// </summary>
        private async Task ShortCreateAsync()
        {

            if (ItemId == Guid.Empty)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            try
            {
                Response response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Item.CreateNewBarcodeAsync(ItemId, NewPieceBarcode, NewBoxBarcode);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                CloseFrom?.Invoke(this, null);
            }
            catch (Exception exception)
            {
                _services.LogError("Item / IndexViewModel / CreateNewBarcodeAsync ", ItemId, exception);
            }
        }



        #region Permissions

        /// <summary>
        /// Each predicate asks the current user at call time, so a change in the user's permissions
        /// is picked up the next time a command checks whether it can run.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.CreateItem);
        }

        private bool CanEdit()
        {
            return _currentUser.HasPermission(Core.EnumPermission.EditItem);
        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(Core.EnumPermission.DeleteItem);
        }

        private bool CanView()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ViewItem);
        }

        #endregion

        /// <summary>
        /// Raised with a null event argument only after a new barcode has been created.
        /// </summary>
        public event EventHandler CloseFrom;
    }
}
