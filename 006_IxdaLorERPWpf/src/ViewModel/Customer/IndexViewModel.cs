/*
 * Backs the customer list screen: it holds the grid rows, the search fields, the pagination state
 * and commands to delete, search, clear, import from Excel and import from three external SQL
 * Server databases with opening balances. Each call to the application services opens a
 * short-lived scope with _services.InitializeAsync(false) inside a using block, and each returned
 * Response is checked with IsValid before the grid is touched. Searching and paging both go
 * through ReloadAsync, which builds a FilterModel from the search properties and the pagination
 * state, while LoadAsync and ClearSearchAsync fetch the list without a filter. The
 * IsAllowedToGetData flag keeps ReloadAsync from starting a second request while one is running.
 * The three external imports share one order of steps: confirm, pick a server, find the database,
 * fetch, create the customers, post opening balances, then reload the grid.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.Customers;
using IxdaLor.ERP.Wpf.Extentions.Customer;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using TalroNex.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Window-bound helper used for messages, confirmations, logging and opening application
        /// scopes. The constructor creates it before anything else because DepartmentFilter needs
        /// it.
        /// </summary>
        private ERPServices _services;

        /// <summary>
        /// Read once when the view model is built. CanDelete and CanView check its permissions, and
        /// the opening-balance calls pass its Id.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private readonly ExportImportExecl _exportImportExecl;
        private readonly CustomerValidation _validation;
        /// <summary>
        /// Reads customers from the external databases for all three import methods. The
        /// constructor rejects null.
        /// </summary>
        private readonly Connect _jalnolixConnect;

        /// <summary>
        /// LoadAsync and ReloadAsync update this collection in place through Replace and Clear
        /// instead of the setter, so the grid keeps the same collection instance.
        /// </summary>
        private ObservableCollection<CustomerGridRow> _customerRows = new ObservableCollection<CustomerGridRow>();
        private CustomerGridRow _selectedCustomer;
        private string _searchName;
        /// <summary>
        /// Zero is the value ClearSearchAsync resets to. It is sent to the server as is in
        /// FilterModel.Number.
        /// </summary>
        private int _searchNumber;
        private string _searchPhoneNumber;
        /// <summary>
        /// Starts true, and ClearSearchAsync sets it back to true, so an unfiltered search asks for
        /// completed data by default.
        /// </summary>
        private bool _searchIsCompletedData = true;

        /// <summary>
        /// True while no ReloadAsync request is running. ReloadAsync sets it to false after
        /// building its filter, and sets it back to true on each exit after that: an invalid
        /// response, success, or an exception.
        /// </summary>
        private bool _isAllowedToGetData = true;

        /// <summary>
        /// Built with ReloadAsync as its argument, so the page state and the reload that reads
        /// CurrentPage and PageSize are tied together.
        /// </summary>
        public PaginationState Pagination { get; }

        public IndexViewModel(IWindow window, Connect connect)
        {
            _services = new ERPServices(window);
            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            // The department filter starts loading without being awaited. The constructor returns
            // at once, and any failure of that task is not observed here.
            _ = DepartmentFilter.LoadAsync();
            _validation = new CustomerValidation();
            _exportImportExecl = new ExportImportExecl();
            // A null connect throws ArgumentNullException. By then _services and DepartmentFilter
            // already exist and their load has started.
            _jalnolixConnect = connect ?? throw new ArgumentNullException(nameof(connect));

            // Pagination must exist before any command can run, because SearchAsync and
            // ClearSearchAsync call ResetToFirstPage on it.
            Pagination = new PaginationState(ReloadAsync);

            // Delete is gated by the CustomerDelete permission. Every other command below is gated
            // by CustomerView.
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            ImportCommand = new RelayCommand(ImportAsync, CanView);
            // The three external-import commands bind to the Safe wrappers, so each import also
            // runs through _services.SafeExcuteAsync.
            ImportFromJalnolixWithBalanceCommand = new RelayCommand(SafeImportFromJalnolixWithBalanceAsync, CanView);
            ImportFromShwehdiSoftWithBalanceCommand = new RelayCommand(SafeImportFromShwehdiSoftWithBalanceAsync, CanView);
            ImportFromTraderSystemWithBalanceCommand = new RelayCommand(SafeImportFromTraderSystemWithBalanceAsync, CanView);
        }

        public DepartmentFilterContext DepartmentFilter { get; }

        public RelayCommand DeleteCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        public RelayCommand ImportCommand { get; }
        /// <summary>
        /// Imports Customers from the marketing database (Jalnolix) and registers opening balance for them
        /// in the open (active) accounting period.
        /// </summary>
        public RelayCommand ImportFromJalnolixWithBalanceCommand { get; }
        /// <summary>
        /// Imports Customers from the ShwehdiSoftDB database and registers opening balance for them
        /// in the open (active) accounting period.
        /// </summary>
        public RelayCommand ImportFromShwehdiSoftWithBalanceCommand { get; }
        /// <summary>
        /// Imports Customers from the Trader System database and registers opening balance for them
        /// in the open (active) accounting period.
        /// </summary>
        public RelayCommand ImportFromTraderSystemWithBalanceCommand { get; }

        public ObservableCollection<CustomerGridRow> CustomerRows
        {
            get => _customerRows;
            set
            {
                _customerRows = value;
                OnPropertyChange(this, nameof(CustomerRows));
            }
        }

        public CustomerGridRow SelectedCustomer
        {
            get => _selectedCustomer;
            set
            {
                _selectedCustomer = value;
                OnPropertyChange(this, nameof(SelectedCustomer));
            }
        }

        public string SearchName
        {
            get => _searchName;
            set
            {
                _searchName = value;
                OnPropertyChange(this, nameof(SearchName));
            }
        }

        public int SearchNumber
        {
            get => _searchNumber;
            set
            {
                _searchNumber = value;
                OnPropertyChange(this, nameof(SearchNumber));
            }
        }

        public string SearchPhoneNumber
        {
            get => _searchPhoneNumber;
            set
            {
                _searchPhoneNumber = value;
                OnPropertyChange(this, nameof(SearchPhoneNumber));
            }
        }

        public bool SearchIsCompletedData
        {
            get => _searchIsCompletedData;
            set
            {
                _searchIsCompletedData = value;
                OnPropertyChange(this, nameof(SearchIsCompletedData));
            }
        }

        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(this, nameof(IsAllowedToGetData));
            }
        }

        public async Task LoadAsync()
        {
           // Loads the customer list with no filter. It does not check IsAllowedToGetData or
           // CanView.
           try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.Customers.LoadAsync();
                    if (!response.IsValid)
                    {
                        // On an invalid response the message is shown and the grid and total are
                        // left as they were.
                        _services.DisplayMessage(response);
                        return;
                    }
                    CustomerRows.Replace(response.Model.Customers.ToGrids());
                    // The total comes from the server, not from the row count, so the pager counts
                    // pages over all customers and not just those on the current page.
                    Pagination.UpdateTotal(response.Model.Total);
                }
            }
           catch (Exception ex)
           {
                // Exceptions are only logged here. No message is shown to the user.
                _services.LogError("Customer / LoadAsync", null, ex);
           }
        }
        private async Task DeleteAsync()
        {
            // A selection is required before anything else. Nothing is confirmed or sent when the
            // grid has no selected row.
            if (SelectedCustomer is null)
            {
                _services.DisplayMessage(Messages.SelectCustomer);
                return;
            }
            if (!_services.Confirm(Messages.ConfirmDelete)) return;

            try
            {
                Response response;

                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.DeleteAsync(SelectedCustomer.Id);
                }
                // The server's message is shown whether the delete succeeded or failed. Only a
                // valid response removes the row.
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                // The row is removed from the local collection. No reload follows, so the pager
                // total is not changed here.
                CustomerRows.Remove(SelectedCustomer);
                SelectedCustomer = null;
            }
            catch (Exception ex)
            {
                // SelectedCustomer is still set at this point, because it is cleared only after a
                // successful delete, so the log gets the row that failed.
                _services.LogError("Customer / DeleteAsync ", SelectedCustomer, ex);
            }
        }
        public async Task SearchAsync()
        {
            // Going back to page one means a narrower search doesn't ask for a page past its
            // results. For example, from page 5 a search that matches one page of customers loads
            // page 1, not page 5.
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }

        private async Task ReloadAsync()
        {
            // A second call while a request is running is dropped, not queued.
            if (!IsAllowedToGetData) return;
            // The permission is checked again because ReloadAsync is also handed to
            // PaginationState, which does not pass through a command's CanView gate.
            if (!CanView())
                return;
            // The filter is built outside the try block so the catch can log the exact model that
            // was sent.
            var model = new FilterModel
            {
                Name = SearchName,
                Number = SearchNumber,
                PhoneNumber = SearchPhoneNumber,
                IsCompletedData = SearchIsCompletedData,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };

            try
            {
                IsAllowedToGetData = false;

                Response<PreloadModel> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.SearchAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetData = true;
                    return;
                }

                // An empty result clears the grid and sets the total to zero, so the pager doesn't
                // keep the page count of an earlier search.
                if (response.Model.Customers.Count < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    CustomerRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    CustomerRows.Replace(response.Model.Customers.ToGrids());
                    Pagination.UpdateTotal(response.Model.Total);
                }
                IsAllowedToGetData = true;
            }
            catch (Exception ex)
            {
                _services.LogError("Customer / ReloadAsync", model, ex);
                IsAllowedToGetData = true;
            }
        }

        private async Task ClearSearchAsync()
        {
            // These reset the fields to the same values they start with: null name, number 0, null
            // phone, completed data true.
            SearchName = null;
            SearchNumber = 0;
            SearchPhoneNumber = null;
            SearchIsCompletedData = true;
            Pagination.ResetToFirstPage();
            // LoadAsync is called instead of ReloadAsync, so this reload sends no FilterModel and
            // skips the IsAllowedToGetData guard.
            await LoadAsync();
        }

        protected async Task ImportAsync()
        {
            var filePath = _services.ShowEmportDiloge();
            if (filePath == "")
                return;
            // Loads the chosen workbook. A null worksheet stops the import below before any row is
            // read.
            var worksheet = _exportImportExecl.UploadExcel(filePath);
            var importModels = new List<ImportExcelModel>();

            if (worksheet is null)
                return;

            // The loop runs from row 2 to this count inclusive, so row 1 is treated as a header.
            // For example, a sheet with 11 rows gives rows 2 to 11, which is 10 candidates.
            int totalRows = worksheet.Dimension.Rows;

            for (int i = 2; i <= totalRows; i++)
            {
                // The validator returns null for rows it rejects, and those rows are left out of
                // the list sent to the server.
                var model = await _validation.CreateImportModel(worksheet, i);
                if (model is not null)
                    importModels.Add(model);
            }
            try
            {
                Response<int> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.CreateListAsync(importModels);
                }
                if (!response.IsValid)
                    return;

                // Shows the number of customers the server created next to totalRows, which counts
                // the header row too. For example, 8 created from an 11-row sheet shows 8 and 11.
                _services.DisplayMessage(string.Format(Messages.VlidQuantityRow, response.Model.ToString(), totalRows.ToString()));
            }
            catch (Exception ex)
            {
                _services.LogError("Customer / ImportAsync ", null, ex);
            }
        }

        /// <summary>
        /// Both checks read the current user's permissions each time a RelayCommand asks whether it
        /// can run.
        /// </summary>
        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.CustomerDelete);
        private bool CanView() => _currentUser.HasPermission(EnumPermission.CustomerView);

        /// <summary>
        /// Prompts to select the marketing database server, imports all Customers from Jalnolix,
        /// then enters opening balance for them. All entries use the open (active) accounting period.
        /// </summary>
        private async Task ImportFromJalnolixWithBalanceAsync()
        {
            try
            {
                // Declining the confirmation returns before any server is contacted.
                if (!_services.Confirm(TranslationSource.Instance["CustomerImportJalnolixConfirm"]))
                    return;

                // The user picks the server. A null or empty choice stops the import with a prompt
                // message.
                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }

                // The connection string names only the server and no database. It signs in with
                // the current Windows user's credentials and accepts the server certificate
                // without validating its chain.
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                // The expected database is checked for on that server before any customer is read.
                if (!_jalnolixConnect.PharmacyDatabaseIsExist(connectionString))
                {
                    _services.DisplayMessage(TranslationSource.Instance["MarketingDatabaseNotFound"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["CustomerFetchingFromJalnolix"]);
                // calculateBalances asks the fetch to include balance data. The same customer
                // objects are later handed to the opening-balance step.
                var customers = await _jalnolixConnect.GetAllCustomersSimpleAsync(connectionString, calculateBalances: true);
                if (customers is null || !customers.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["CustomerNoneFoundInJalnolix"]);
                    return;
                }

                // Only customers with a non-blank name and a Number above 0 are created, and only
                // the name and both phone numbers are copied. Null phone numbers become empty
                // strings. For example, a customer with Number 0, or a name of only spaces, is
                // skipped.
                var importModels = customers
                    .Where(c => !string.IsNullOrWhiteSpace(c.Name) && c.Number > 0)
                    .Select(c => new ImportExcelModel
                    {
                        Name = c.Name,
                        PhoneNumber = c.PhoneNumber ?? string.Empty,
                        SecondPhoneNumber = c.SecondPhoneNumber ?? string.Empty
                    })
                    .ToList();

                // If the filter removes every customer, nothing is written to the server.
                if (!importModels.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["CustomerNoValidRowsToImport"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["CustomerImportInProgress"]);

                Response<int> importResponse;
                // The customer list is sent in its own scope, and that scope is disposed before
                // the balance step opens a second one.
                using (var app = await _services.InitializeAsync(false))
                {
                    importResponse = await app.Customers.CreateListAsync(importModels);
                }

                // If customer creation fails, no opening balances are attempted.
                if (!importResponse.IsValid)
                {
                    _services.DisplayMessage(importResponse);
                    return;
                }

                var importedCount = importResponse.Model;
                // Shows how many customers were created out of how many were sent. For example, 95
                // out of 100 filtered rows.
                var message = string.Format(TranslationSource.Instance["CustomerImportedCountOfTotal"], importedCount, importModels.Count);
                _services.DisplayMessage(message);

                _services.DisplayMessage(TranslationSource.Instance["OpeningBalanceEntryInProgress"]);
                var userId = _currentUser.Id;
                using (var appForBalance = await _services.InitializeAsync(false))
                {
                    // The label is built from Arabic text, the source name and today's local date
                    // in yyyy-MM-dd form.
                    var createdByName = $"رصيد افتتاحي من Jalnolix - {DateTime.Now:yyyy-MM-dd}";
                    var balanceResponse = await appForBalance.StartedBalances.AddOpeningBalanceFromImportedCustomersAsync(
                        customers,
                        userId,
                        createdByName);

                    // A failed balance step only shows its message. The method still goes on to
                    // reload, so the customers created above appear in the grid.
                    if (!balanceResponse.IsValid)
                    {
                        _services.DisplayMessage(balanceResponse);
                    }
                    else
                    {
                        var countBalance = string.Format(TranslationSource.Instance["CustomerOpeningBalanceEnteredCount"], balanceResponse.Model);
                        _services.DisplayMessage(countBalance);
                    }
                }

                // Reloads without a filter so the newly created customers are shown.
                await LoadAsync();
            }
            catch (Exception ex)
            {
                // Any exception is logged and also shown to the user with its message text.
                _services.LogError("Customer / ImportFromJalnolixWithBalanceAsync", null, ex);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["CustomerImportWithBalanceError"], ex.Message));
            }
        }

        private async Task SafeImportFromJalnolixWithBalanceAsync()
        {
            // Runs the import through SafeExcuteAsync. The import also catches its own exceptions.
            await _services.SafeExcuteAsync(ImportFromJalnolixWithBalanceAsync);
        }

        /// <summary>
        /// Prompts to select the database server, imports all Customers from ShwehdiSoftDB,
        /// then enters opening balance for them. All entries use the open (active) accounting period.
        /// </summary>
        private async Task ImportFromShwehdiSoftWithBalanceAsync()
        {
            try
            {
                // Same confirmation gate as the Jalnolix import: declining returns before any
                // server is contacted.
                if (!_services.Confirm(TranslationSource.Instance["CustomerImportShwehdiSoftConfirm"]))
                    return;

                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }

                // Same server-only connection string, built from the server the user picked.
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                // Same flow as the Jalnolix import, but it checks for the ShwehdiSoftDB database
                // and fetches its customers instead.
                if (!_jalnolixConnect.ShwehdiSoftDatabaseIsExist(connectionString))
                {
                    _services.DisplayMessage(TranslationSource.Instance["ShwehdiSoftDatabaseNotFound"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["CustomerFetchingFromShwehdiSoft"]);
                // calculateBalances is requested here too, and the fetched objects go unchanged to
                // the balance step.
                var customers = await _jalnolixConnect.GetAllCustomersFromShwehdiSoftAsync(connectionString, calculateBalances: true);
                if (customers is null || !customers.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["CustomerNoneFoundInShwehdiSoft"]);
                    return;
                }

                // Same filter as the Jalnolix import: a name and a Number above 0 are required.
                // The balance step below still receives the unfiltered list.
                var importModels = customers
                    .Where(c => !string.IsNullOrWhiteSpace(c.Name) && c.Number > 0)
                    .Select(c => new ImportExcelModel
                    {
                        Name = c.Name,
                        PhoneNumber = c.PhoneNumber ?? string.Empty,
                        SecondPhoneNumber = c.SecondPhoneNumber ?? string.Empty
                    })
                    .ToList();

                if (!importModels.Any())
                {
                    _services.DisplayMessage(TranslationSource.Instance["CustomerNoValidRowsToImport"]);
                    return;
                }

                _services.DisplayMessage(TranslationSource.Instance["CustomerImportInProgress"]);

                Response<int> importResponse;
                using (var app = await _services.InitializeAsync(false))
                {
                    importResponse = await app.Customers.CreateListAsync(importModels);
                }

                if (!importResponse.IsValid)
                {
                    _services.DisplayMessage(importResponse);
                    return;
                }

                var importedCount = importResponse.Model;
                var message = string.Format(TranslationSource.Instance["CustomerImportedCountOfTotal"], importedCount, importModels.Count);
                _services.DisplayMessage(message);

                _services.DisplayMessage(TranslationSource.Instance["OpeningBalanceEntryInProgress"]);
                var userId = _currentUser.Id;
                using (var appForBalance = await _services.InitializeAsync(false))
                {
                    // The label has the same form as the Jalnolix one, with this source name and
                    // today's local date.
                    var createdByName = $"رصيد افتتاحي من ShwehdiSoftDB - {DateTime.Now:yyyy-MM-dd}";
                    var balanceResponse = await appForBalance.StartedBalances.AddOpeningBalanceFromImportedCustomersAsync(
                        customers,
                        userId,
                        createdByName);

                    // A failed balance step shows its message, and the reload below still runs.
                    if (!balanceResponse.IsValid)
                    {
                        _services.DisplayMessage(balanceResponse);
                    }
                    else
                    {
                        var countBalance = string.Format(TranslationSource.Instance["CustomerOpeningBalanceEnteredCount"], balanceResponse.Model);
                        _services.DisplayMessage(countBalance);
                    }
                }

                // Reloads the unfiltered list so the imported customers appear.
                await LoadAsync();
            }
            catch (Exception ex)
            {
                // Any exception is logged and shown with its message, using this source's own
                // error text.
                _services.LogError("Customer / ImportFromShwehdiSoftWithBalanceAsync", null, ex);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["CustomerImportShwehdiSoftError"], ex.Message));
            }
        }

        private async Task SafeImportFromShwehdiSoftWithBalanceAsync()
        {
            // Runs the ShwehdiSoft import through SafeExcuteAsync.
            await _services.SafeExcuteAsync(ImportFromShwehdiSoftWithBalanceAsync);
        }

        private async Task SafeImportFromTraderSystemWithBalanceAsync()
        {
            // Runs the Trader System import through SafeExcuteAsync.
            await _services.SafeExcuteAsync(ImportFromTraderSystemWithBalanceAsync);
        }

        /// <summary>
        /// Imports Customers from the Trader System database and registers opening balance for them
        /// in the open (active) accounting period.
        /// </summary>
        private async Task ImportFromTraderSystemWithBalanceAsync()
        {
            try
            {
                // Declining the confirmation returns before the loading indicator is shown.
                if (!_services.Confirm(TranslationSource.Instance["CustomerImportTraderSystemConfirm"]))
                    return;

                var dataSource = _services.GetDataSource();
                if (string.IsNullOrEmpty(dataSource))
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectDatabaseServerPrompt"]);
                    return;
                }

                // Same server-only connection string as the other two imports. The database name
                // is found separately below.
                var connectionString = $"Data Source={dataSource};Integrated Security=True;TrustServerCertificate=True;";

                // The loading indicator is shown from here on. The inner finally and the outer
                // catch both call EndLoading.
                await _services.Loading(TranslationSource.Instance["TraderSystemConnecting"]);

                // The finally below ends the loading indicator on every exit from this block,
                // including the early returns.
                try
                {
                    // Looks up the database name on the chosen server. A blank result means none
                    // was found, and the import stops.
                    var database = await _jalnolixConnect.ResolveTraderSystemDatabaseAsync(connectionString);
                    if (string.IsNullOrWhiteSpace(database))
                    {
                        _services.DisplayMessage(TranslationSource.Instance["TraderSystemDatabaseNotFoundOnServer"]);
                        return;
                    }

                    // Customers are read from the named database on that server.
                    var traderCustomers = await _jalnolixConnect.GetTraderSystemCustomersAsync(connectionString, database);
                    if (traderCustomers == null || traderCustomers.Count == 0)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["CustomerNoneFoundInTraderSystem"]);
                        return;
                    }

                    // Unlike the other two imports, only a non-blank name is required here. Number
                    // is not checked.
                    var importModels = traderCustomers
                        .Where(c => !string.IsNullOrWhiteSpace(c.Name))
                        .Select(c => new ImportExcelModel
                        {
                            Name = c.Name,
                            PhoneNumber = c.PhoneNumber ?? string.Empty,
                            SecondPhoneNumber = c.SecondPhoneNumber ?? string.Empty
                        })
                        .ToList();

                    if (!importModels.Any())
                    {
                        _services.DisplayMessage(TranslationSource.Instance["CustomerNoValidRowsToImport"]);
                        return;
                    }

                    Response<int> importResponse;
                    using (var app = await _services.InitializeAsync(false))
                    {
                        // Creates the filtered customers in their own scope, before the balance
                        // step.
                        importResponse = await app.Customers.CreateListAsync(importModels);
                    }

                    // If customer creation fails, no balances are posted. The finally still ends
                    // the loading indicator.
                    if (!importResponse.IsValid)
                    {
                        _services.DisplayMessage(importResponse);
                        return;
                    }

                    // Trader records are copied into ImportJalnolixCustomer so the same
                    // opening-balance method can take them. Every fetched customer is passed,
                    // including ones skipped by the name filter above.
                    var balanceImports = traderCustomers
                        .Select(c => new ImportJalnolixCustomer
                        {
                            Name = c.Name,
                            PhoneNumber = c.PhoneNumber,
                            SecondPhoneNumber = c.SecondPhoneNumber,
                            Email = c.Email,
                            Address = c.Address,
                            AllowedValue = c.AllowedValue,
                            Note = c.Note,
                            StartDate = c.StartDate,
                            Number = c.Number,
                            Balance = c.Balance,
                            BalanceEdit = c.BalanceEdit,
                            TotalDebit = c.TotalDebit,
                            TotalCredit = c.TotalCredit
                        })
                        .ToList();

                    Response<int> balanceResponse;
                    using (var appForBalance = await _services.InitializeAsync(false))
                    {
                        var createdByName = $"رصيد افتتاحي من منظومة التاجر - {DateTime.Now:yyyy-MM-dd}";
                        balanceResponse = await appForBalance.StartedBalances.AddOpeningBalanceFromImportedCustomersAsync(
                            balanceImports,
                            _currentUser.Id,
                            createdByName);
                    }

                    // The indicator is closed before the result message is shown. The finally
                    // block calls EndLoading again.
                    _services.EndLoading();

                    if (!balanceResponse.IsValid)
                    {
                        _services.DisplayMessage(balanceResponse);
                    }
                    else
                    {
                        // One summary shows both counts: customers created and balances entered.
                        // For example, 40 and 38.
                        _services.DisplayMessage(string.Format(
                            TranslationSource.Instance["CustomerImportedWithBalanceSummary"],
                            importResponse.Model,
                            balanceResponse.Model));
                    }

                    // Reloads the unfiltered list while still inside the try, so the finally runs
                    // after the reload.
                    await LoadAsync();
                }
                finally
                {
                    _services.EndLoading();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including ones thrown before the indicator was shown,
                // end the loading indicator here, are logged, and are shown with their message.
                _services.EndLoading();
                _services.LogError("Customer / ImportFromTraderSystemWithBalanceAsync", null, ex);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["CustomerImportTraderSystemError"], ex.Message));
            }
        }

    }
}
