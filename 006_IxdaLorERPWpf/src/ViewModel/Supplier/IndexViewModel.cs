/*
 * A WPF view model for the supplier list screen. It holds the search filters, a paged grid of
 * suppliers, delete, an Excel import, and three imports from external SQL Server sources that also
 * post opening balances. The constructor binds each command to a method and gates it with a
 * permission check. LoadAsync fills the grid and the country list from an unfiltered preload.
 * IndexAsync and the pager both end in ReloadAsync, which builds a FilterModel from the filter
 * properties and Pagination, and uses IsAllowedToGetData to stop overlapping reloads. Every
 * backend call opens an app from _services.InitializeAsync in a using block, and results are
 * applied only after that block closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.Supplier;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Validations.Customers;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ImportTraderSystem;
using IxdaLor.ERP.Core.Shared;


namespace IxdaLor.ERP.Wpf.ViewModel.Supplier
{

    /// <summary>
    /// Every property setter below raises OnPropertyChange with its own name, so bound controls
    /// refresh after any assignment, including ones made from code such as ClearSearchAsync.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        readonly ERPServices _services;
        /// <summary>
        /// Reads the spreadsheet chosen in ImportAsync.
        /// </summary>
        readonly ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Turns one spreadsheet row into an ImportExcelModel, or into null when the row is not
        /// imported.
        /// </summary>
        readonly CustomerValidation _validation;
        /// <summary>
        /// Used by all three external imports, both to check or resolve the source database and to
        /// fetch supplier rows from it.
        /// </summary>
        private readonly Connect _jalnolixConnect;

        /// <summary>
        /// Supplies the permission checks behind CanView and CanDelete, and the user id written
        /// with imported opening balances.
        /// </summary>
        readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
		
        SupplierGridRow? _selectedSuplier;
        ObservableCollection<SupplierGridRow> _SuplierGrid = new ObservableCollection<SupplierGridRow>();
        string? _nameS;
        int _numberS;
        private KeyValuePair? _selectedSearchCountry;
        private KeyValuePair? _selectedSearchCity;
        /// <summary>
        /// The country list is replaced by LoadAsync. The city list is refilled in place each time
        /// a country is chosen.
        /// </summary>
        private ObservableCollection<KeyValuePair> _searchCountriesRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _searchCitiesRows = new ObservableCollection<KeyValuePair>();

        /// <summary>
        /// Starts true so the first search can run. ReloadAsync sets it to false while a request is
        /// in flight and sets it back to true on every path after its guard.
        /// </summary>
        private bool _isAllowedToGetData = true;

		
        /// <summary>
        /// Built with ReloadAsync as its callback. ReloadAsync reads CurrentPage and PageSize back
        /// from it and updates its total after each load.
        /// </summary>
        public PaginationState Pagination { get; }

		/// <summary>
		/// Throws ArgumentNullException when connect is null. The commands are created last, after
		/// the services they call are ready.
		/// </summary>
		public IndexViewModel(IWindow window, Connect connect)
		{
			_services = new ERPServices(window);
            _validation = new CustomerValidation();
            _exportImportExecl = new ExportImportExecl();
            _jalnolixConnect = connect ?? throw new ArgumentNullException(nameof(connect));
            Pagination = new PaginationState(ReloadAsync);

            // Search goes through IndexAsync, not ReloadAsync, so every new search starts from
            // page one.
            SearchCommand = new RelayCommand(IndexAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            // Only delete is gated by SupplierDelete. Every other command, the imports included,
            // needs only SupplierView.
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
            ImportCommand = new RelayCommand(ImportAsync, CanView);
            // The three external imports run through Safe* wrappers, which hand the work to
            // _services.SafeExcuteAsync.
            ImportFromJalnolixWithBalanceCommand = new RelayCommand(SafeImportFromJalnolixWithBalanceAsync, CanView);
            ImportFromTraderSystemWithBalanceCommand = new RelayCommand(SafeImportFromTraderSystemWithBalanceAsync, CanView);
            ImportFromShwehdiSoftWithBalanceCommand = new RelayCommand(SafeImportFromShwehdiSoftWithBalanceAsync, CanView);
        }

        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand ImportCommand { get; }
        public RelayCommand ImportFromJalnolixWithBalanceCommand { get; }
        public RelayCommand ImportFromTraderSystemWithBalanceCommand { get; }
        public RelayCommand ImportFromShwehdiSoftWithBalanceCommand { get; }

        /// <summary>
        /// The loads change this collection in place with Replace and Clear instead of calling this
        /// setter, so the grid keeps the same collection instance.
        /// </summary>
        public ObservableCollection<SupplierGridRow> SupplierRows
        {
            get => _SuplierGrid;
            set
            {
                _SuplierGrid = value;
                OnPropertyChange(this, nameof(SupplierRows));
            }
        }

        /// <summary>
        /// DeleteAsync reads the selection and sets it back to null after a successful delete.
        /// </summary>
        public SupplierGridRow? SelectedSupplier
        {
            get => _selectedSuplier;
            set
            {
                _selectedSuplier = value;
                OnPropertyChange(this, nameof(SelectedSupplier));
            }
        }

        /// <summary>
        /// Name filter copied into FilterModel.Name. ClearSearchAsync sets it to null.
        /// </summary>
        public string? NameS
        {
            get => _nameS;
            set
            {
                _nameS = value;
                OnPropertyChange(this, nameof(NameS));
            }
        }

        /// <summary>
        /// Number filter copied into FilterModel.Number. ClearSearchAsync resets it to 0.
        /// </summary>
        public int NumberS
        {
            get => _numberS;
            set
            {
                _numberS = value;
                OnPropertyChange(this, nameof(NumberS));
            }
        }

        public ObservableCollection<KeyValuePair> SearchCountriesRows
        {
            get => _searchCountriesRows;
            set
            {
                _searchCountriesRows = value;
                OnPropertyChange(this, nameof(SearchCountriesRows));
            }
        }

        public KeyValuePair? SelectedSearchCountry
        {
            get => _selectedSearchCountry;
            set
            {
                _selectedSearchCountry = value;
                OnPropertyChange(this, nameof(SelectedSearchCountry));
                // The city fetch is fire-and-forget: the setter returns before the cities arrive,
                // and errors are handled inside OnSelectedSearchCountryChange. A null country
                // skips the fetch, and the currently selected city is not touched here.
                if (SelectedSearchCountry != null)
                    _ = OnSelectedSearchCountryChange().ConfigureAwait(false);
            }
        }

        public ObservableCollection<KeyValuePair> SearchCitiesRows
        {
            get => _searchCitiesRows;
            set
            {
                _searchCitiesRows = value;
                OnPropertyChange(this, nameof(SearchCitiesRows));
            }
        }

        /// <summary>
        /// Passed to the server as FilterModel.City.
        /// </summary>
        public KeyValuePair? SelectedSearchCity
        {
            get => _selectedSearchCity;
            set
            {
                _selectedSearchCity = value;
                OnPropertyChange(this, nameof(SelectedSearchCity));
            }
        }
        /// <summary>
        /// Bindable, so the view can react while a reload is running.
        /// </summary>
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(this, nameof(IsAllowedToGetData));
            }
        }

        /// <summary>
        /// Fetches the unfiltered preload: a page of suppliers, the country list and the total
        /// count. If the response is not valid, its message is shown and the grid and lists stay as
        /// they were. Exceptions are only logged, not shown.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<PreloadModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Supplier.IndexAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }


                SupplierRows.Replace(response.Model.Suppliers.ToGridRows());
                // A new collection is assigned rather than edited in place, so the setter's
                // notification tells the view to rebind the country list.
                SearchCountriesRows = new ObservableCollection<KeyValuePair>(response.Model.Countries);
                // Model.Count is the total used by the pager, not the number of rows just loaded.
                Pagination.UpdateTotal(response.Model.Count);
            }
            catch (Exception error)
            {
                _services.LogError("Supplier / LoadAsync ", " LoadAsync ", error);
            }
        }

		/// <summary>
		/// Moving to page one first keeps a narrower search from asking for a page that the new
		/// result no longer has.
		/// </summary>
		public async Task IndexAsync()
		{
            Pagination.ResetToFirstPage();
			await ReloadAsync();
		}

	    /// <summary>
	    /// Returns at once while another reload is running, so a page change and a search can't
	    /// overlap. On an invalid response, on success and on an exception, the flag is set back to
	    /// true.
	    /// </summary>
	    private async Task ReloadAsync()
	    {
            if (!IsAllowedToGetData)
                return;


            // The filter is captured before any await, so edits made to the filters during the
            // request are not used until the next reload.
            var searchModel = new FilterModel()
            {
                Name = this.NameS,
                Number = this.NumberS,
                Country = this.SelectedSearchCountry,
                City = this.SelectedSearchCity,
				CurrentPage = Pagination.CurrentPage,
				PageSize = Pagination.PageSize
			};
            try
            {
                IsAllowedToGetData = false;
                Response<IndexModel> response;
                using (var app = await _services.InitializeAsync())
                {
                     response = await app.Supplier.IndexAsync(searchModel);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetData = true;
                    return;
                }

                // An empty page clears the grid and sets the total to 0 without reading
                // response.Model.Count. Otherwise the rows are replaced and the pager gets the
                // server's full count. For example, 45 matches with a page size of 20 return 20
                // rows and a total of 45.
                if (response.Model.Suppliers.Count < 1)
                {
                    SupplierRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    SupplierRows.Replace(response.Model.Suppliers.ToGridRows());
                    Pagination.UpdateTotal(response.Model.Count);
                }
                IsAllowedToGetData = true;
            }
            catch (Exception e)
            {
                // Logs the filter that failed.
                _services.LogError(" Supplier / IndexAsync ", searchModel, e);
                IsAllowedToGetData = true;
            }
        }

		/// <summary>
		/// Needs a selection and a confirmation before it calls the server. The server's message is
		/// shown whether or not the delete worked.
		/// </summary>
		public async Task DeleteAsync()
        {
	        if (SelectedSupplier == null)
	        {
		        _services.DisplayMessage(Messages.SelectSuplier);
		        return;
	        }

            if (!_services.Confirm(Messages.ConfirmDelete))
                return;

            try
            {
                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response =  await app.Supplier.DeleteAsync(SelectedSupplier.Id);
                }

                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                // Only the local row is removed. The grid is not reloaded, and the pager total
                // stays as it was.
                SupplierRows.Remove(SelectedSupplier);


                SelectedSupplier = null;
            }
            catch (Exception e)
            {
                _services.LogError("Supplier / DeleteAsync ", SelectedSupplier, e);
            }
        }

        /// <summary>
        /// Restores every filter to its empty value and reloads through LoadAsync, which does not
        /// check IsAllowedToGetData. The country list is therefore fetched again as well.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            NameS = null;
            NumberS = 0;
            // Setting the country to null does not fetch cities (see the setter), so the city list
            // is cleared by hand on the next line, with the selected city.
            SelectedSearchCountry = null;
            SearchCitiesRows.Clear();
            SelectedSearchCity = null;
            // LoadAsync uses the unfiltered preload, which is the first page, so the pager goes
            // back to page one as well.
            Pagination.ResetToFirstPage();
            await LoadAsync();
        }

        /// <summary>
        /// Refills the city list for the chosen country. On an invalid response its message is
        /// shown and the old cities stay. Exceptions are logged together with the country.
        /// </summary>
        private async Task OnSelectedSearchCountryChange()
        {
            try
            {
                Response<List<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync())
                {
                     // The country is read after InitializeAsync completes, so the selection at
                     // that moment is the one sent.
                     response = await app.Place.GetPlaces(SelectedSearchCountry!.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Replaced in place, so SearchCitiesRows keeps the same collection instance.
                SearchCitiesRows.Replace(response.Model);

            }
            catch (Exception e)
            {
                _services.LogError("Supplier / OnSelectedSearchCountryChange ", SelectedSearchCountry, e);
            }
        }
        /// <summary>
        /// Reads supplier rows from a chosen spreadsheet and creates them on the server in one
        /// batch call. It returns without a message when no file is chosen or the sheet can't be
        /// read. Exceptions from the batch call are logged, not shown.
        /// </summary>
        protected async Task ImportAsync()
        {
            var pathFile = _services.ShowEmportDiloge();
            if (pathFile == "")
                return;

            var sheet = _exportImportExecl.UploadExcel(pathFile);

            var importModels = new List<ImportExcelModel>();

            if (sheet == null)
                return;
            


            // Dimension.Rows is the last used row, and row 1 holds the headers.
            var totalRows = sheet.Dimension.Rows;
            
            // Data starts at row 2 and runs up to totalRows. For example, a header plus 10 data
            // rows gives totalRows = 11 and loop values 2 to 11. Rows for which CreateImportModel
            // returns null are skipped.
            for (var i = 2; i <= totalRows; i++)
            {
                var model = await _validation.CreateImportModel(sheet, i);
                if (model != null)
                    importModels.Add(model);
            }


                try
                {
                    Response<int> countRow;
                    using (var app = await _services.InitializeAsync())
                    {
                        countRow = await app.Supplier.CreateListAsync(importModels);

                    }
                    // An invalid response ends the import without any message.
                    if (!countRow.IsValid)
                        return;

                    // Shows the created count from the server next to totalRows.
                    _services.DisplayMessage(
                        string.Format(Messages.VlidQuantityRow, countRow.Model.ToString(), totalRows.ToString()));
                }
                catch (Exception e)
                {
                    _services.LogError("Supplier / ImportAsync ", null, e);
                }
        }

        /// <summary>
        /// Runs in a fixed order: confirm, pick a server, check that the database exists, fetch
        /// suppliers (isCustomer: false), create them, post opening balances, then refresh. Each
        /// failed step shows its own message and stops the steps after it. The one exception is a
        /// failed balance post, which still refreshes. Exceptions are logged and shown with their
        /// message.
        /// </summary>
        private async Task ImportFromJalnolixWithBalanceAsync()
        {
            try
            {
                if (!_services.Confirm(TranslationSource.Instance["SupplierImportJalnolixConfirm"]))
                    return;

                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }
                // Windows authentication of the current user. No database name is set in the
                // string.
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                if (!_jalnolixConnect.PharmacyDatabaseIsExist(connectionString))
                {
                    _services.DisplayMessage(TranslationSource.Instance["MarketingDatabaseNotFound"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["SupplierFetchingFromJalnolix"]);
                // Fetches supplier rows only, not customer rows.
                var suppliers = await _jalnolixConnect.GetAllCustomersSimpleAsync(connectionString, isCustomer: false);

                if (suppliers == null || !suppliers.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["SupplierNoneFoundInJalnolix"]);
                    return;
                }

                // Rows with a blank name or a Number of 0 or less are dropped. For example, a row
                // with Number 0 is not created.
                var importModels = suppliers
                    .Where(s => !string.IsNullOrWhiteSpace(s.Name) && s.Number > 0)
                    .Select(s => new ImportExcelModel
                    {
                        Name = s.Name,
                        PhoneNumber = s.PhoneNumber ?? string.Empty,
                        SecondPhoneNumber = s.SecondPhoneNumber ?? string.Empty
                    })
                    .ToList();

                if (!importModels.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["SupplierNoValidRowsToImport"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["SupplierImportInProgress"]);
                // A failed insert returns here, so no balances are posted and the grid is not
                // refreshed.
                using (var app = await _services.InitializeAsync())
                {
                    var countRow = await app.Supplier.CreateListAsync(importModels);
                    if (!countRow.IsValid)
                    {
                        _services.DisplayMessage(countRow);
                        return;
                    }
                    var message = string.Format(TranslationSource.Instance["SupplierImportedCountOfTotal"], countRow.Model, importModels.Count);
                    _services.DisplayMessage(message);
                }

                _services.DisplayMessage(TranslationSource.Instance["OpeningBalanceEntryInProgress"]);
                var userId = _currentUser.Id;
                using (var app = await _services.InitializeAsync())
                {
                    // Receives the full fetched list, not only the rows kept by the filter above.
                    // The description holds the source name and today's date in yyyy-MM-dd form.
                    var openingResponse = await app.StartedBalances.AddOpeningBalanceFromImportedSuppliersAsync(suppliers, userId, description: $"رصيد افتتاحي من Jalnolix - {DateTime.Now:yyyy-MM-dd}");
                    if (!openingResponse.IsValid)
                    {
                        _services.DisplayMessage(openingResponse); 
                    }
                    else
                    {
                        var balanceMsg = string.Format(TranslationSource.Instance["SupplierOpeningBalanceEnteredCount"], openingResponse.Model);
                        _services.DisplayMessage(balanceMsg);
                    }
                }

               
                // Reloads from page one with the current filters, so the new suppliers show up.
                await IndexAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Supplier / ImportFromJalnolixWithBalanceAsync", null, e);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["SupplierImportWithBalanceError"], e.Message));
            }
        }

        /// <summary>
        /// Lets _services.SafeExcuteAsync run the import it is given.
        /// </summary>
        private async Task SafeImportFromJalnolixWithBalanceAsync()
        {
            await _services.SafeExcuteAsync(ImportFromJalnolixWithBalanceAsync);
        }

        private async Task SafeImportFromTraderSystemWithBalanceAsync()
        {
            await _services.SafeExcuteAsync(ImportFromTraderSystemWithBalanceAsync);
        }

        /// <summary>
        /// Does the same job as the Jalnolix import, but resolves a database name on the server
        /// instead of checking a fixed one. It also shows a loading indicator for the whole run and
        /// reports one summary message at the end.
        /// </summary>
        private async Task ImportFromTraderSystemWithBalanceAsync()
        {
            try
            {
                if (!_services.Confirm(TranslationSource.Instance["SupplierImportTraderSystemConfirm"]))
                    return;

                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                // The loading indicator opens before the inner try, and its finally closes it
                // again on every early return.
                await _services.Loading(TranslationSource.Instance["TraderSystemConnecting"]);
                try
                {
                    // An empty or whitespace name means no matching database was found on the
                    // server.
                    var databaseName = await _jalnolixConnect.ResolveTraderSystemDatabaseAsync(connectionString);
                    if (string.IsNullOrWhiteSpace(databaseName))
                    {
                        _services.DisplayMessage(TranslationSource.Instance["TraderSystemDatabaseNotFoundOnServer"]);
                        return;
                    }

                    var traderSuppliers = await _jalnolixConnect.GetTraderSystemSuppliersAsync(connectionString, databaseName);
                    // A null list and an empty list are treated the same way.
                    if (traderSuppliers == null || traderSuppliers.Count == 0)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["SupplierNoneFoundInTraderSystem"]);
                        return;
                    }

                    // Unlike the Jalnolix and ShwehdiSoft paths, Number is not checked here, so
                    // any row that has a name is imported.
                    var importModels = traderSuppliers
                        .Where(s => !string.IsNullOrWhiteSpace(s.Name))
                        .Select(s => new ImportExcelModel
                        {
                            Name = s.Name,
                            PhoneNumber = s.PhoneNumber ?? string.Empty,
                            SecondPhoneNumber = s.SecondPhoneNumber ?? string.Empty
                        })
                        .ToList();

                    if (!importModels.Any())
                    {
                        _services.DisplayMessage(TranslationSource.Instance["SupplierNoValidRowsToImport"]);
                        return;
                    }

                    Response<int> response;
                    using (var app = await _services.InitializeAsync())
                    {
                        response = await app.Supplier.CreateListAsync(importModels);
                    }
                    // A failed insert returns before any balances are posted. The finally still
                    // ends the loading indicator.
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    // Balances are mapped into ImportJalnolixCustomer so that the same
                    // opening-balance service can be reused. Every trader row is passed on,
                    // including rows with no name that were skipped in the insert above.
                    var balanceImports = traderSuppliers.Select(s => new ImportJalnolixCustomer
                    {
                        Name = s.Name,
                        PhoneNumber = s.PhoneNumber,
                        SecondPhoneNumber = s.SecondPhoneNumber,
                        Email = s.Email,
                        Address = s.Address,
                        Note = s.Note,
                        StartDate = s.StartDate,
                        Number = s.Number,
                        Balance = s.Balance,
                        BalanceEdit = s.BalanceEdit,
                        TotalDebit = s.TotalDebit,
                        TotalCredit = s.TotalCredit
                    }).ToList();

                    Response<int> openingResponse;
                    using (var app = await _services.InitializeAsync())
                    {
                        // Uses the current user's id, and a description with today's date in
                        // yyyy-MM-dd form.
                        openingResponse = await app.StartedBalances.AddOpeningBalanceFromImportedSuppliersAsync(
                            balanceImports,
                            _currentUser.Id,
                            description: $"رصيد افتتاحي من منظومة التاجر - {DateTime.Now:yyyy-MM-dd}");
                    }

                    // The indicator is closed before the result is shown. EndLoading then runs
                    // again in the finally and can run a third time in the catch.
                    _services.EndLoading();
                    if (!openingResponse.IsValid)
                        _services.DisplayMessage(openingResponse);
                    else
                        _services.DisplayMessage(string.Format(TranslationSource.Instance["SupplierImportedWithBalanceSummary"], response.Model, openingResponse.Model));

                    // Refreshes from page one whether or not the balance post succeeded.
                    await IndexAsync();
                }
                finally
                {
                    _services.EndLoading();
                }
            }
            catch (Exception e)
            {
                // Covers exceptions thrown before the inner try is reached.
                _services.EndLoading();
                _services.LogError("Supplier / ImportFromTraderSystemWithBalanceAsync", null, e);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["SupplierImportTraderSystemError"], e.Message));
            }
        }

        /// <summary>
        /// Same steps as the Jalnolix import: confirm, pick a server, check the database, fetch,
        /// create, post balances, refresh. The existence check and the fetch are the ShwehdiSoft
        /// versions, and the errors are reported with ShwehdiSoft messages.
        /// </summary>
        private async Task ImportFromShwehdiSoftWithBalanceAsync()
        {
            try
            {
                if (!_services.Confirm(TranslationSource.Instance["SupplierImportShwehdiSoftConfirm"]))
                    return;

                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                if (!_jalnolixConnect.ShwehdiSoftDatabaseIsExist(connectionString))
                {
                    _services.DisplayMessage(TranslationSource.Instance["ShwehdiSoftDatabaseNotFound"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["SupplierFetchingFromShwehdiSoft"]);
                // Fetches supplier rows only, not customer rows.
                var suppliers = await _jalnolixConnect.GetAllCustomersFromShwehdiSoftAsync(connectionString, isCustomer: false);

                if (suppliers == null || !suppliers.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["SupplierNoneFoundInShwehdiSoft"]);
                    return;
                }

                // Drops rows with a blank name or a Number of 0 or less, as the Jalnolix import
                // does.
                var importModels = suppliers
                    .Where(s => !string.IsNullOrWhiteSpace(s.Name) && s.Number > 0)
                    .Select(s => new ImportExcelModel
                    {
                        Name = s.Name,
                        PhoneNumber = s.PhoneNumber ?? string.Empty,
                        SecondPhoneNumber = s.SecondPhoneNumber ?? string.Empty
                    })
                    .ToList();

                if (!importModels.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["SupplierNoValidRowsToImport"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["SupplierImportInProgress"]);
                // A failed insert returns here, so no balances are posted and the grid is not
                // refreshed.
                using (var app = await _services.InitializeAsync())
                {
                    var countRow = await app.Supplier.CreateListAsync(importModels);
                    if (!countRow.IsValid)
                    {
                        _services.DisplayMessage(countRow);
                        return;
                    }
                    var message = string.Format(TranslationSource.Instance["SupplierImportedCountOfTotal"], countRow.Model, importModels.Count);
                    _services.DisplayMessage(message);
                }

                _services.DisplayMessage(TranslationSource.Instance["OpeningBalanceEntryInProgress"]);
                var userId = _currentUser.Id;
                using (var app = await _services.InitializeAsync())
                {
                    // Gets every fetched supplier, including rows that were filtered out of the
                    // insert.
                    var openingResponse = await app.StartedBalances.AddOpeningBalanceFromImportedSuppliersAsync(suppliers, userId, description: $"رصيد افتتاحي من ShwehdiSoftDB - {DateTime.Now:yyyy-MM-dd}");
                    if (!openingResponse.IsValid)
                    {
                        _services.DisplayMessage(openingResponse);
                    }
                    else
                    {
                        var balanceMsg = string.Format(TranslationSource.Instance["SupplierOpeningBalanceEnteredCount"], openingResponse.Model);
                        _services.DisplayMessage(balanceMsg);
                    }
                }

                // Reloads from page one even when the balance post failed.
                await IndexAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Supplier / ImportFromShwehdiSoftWithBalanceAsync", null, e);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["SupplierImportShwehdiSoftError"], e.Message));
            }
        }

        private async Task SafeImportFromShwehdiSoftWithBalanceAsync()
        {
            await _services.SafeExcuteAsync(ImportFromShwehdiSoftWithBalanceAsync);
        }

        /// <summary>
        /// Only the delete command uses this check.
        /// </summary>
        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.SupplierDelete);
        }

        /// <summary>
        /// Used by every command except delete.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.SupplierView);
        }
    }

}
