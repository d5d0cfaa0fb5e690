/*
 * Backs an account tree report screen that has two separate flows. LoadAsync reads a trial balance
 * and inventory figures for the chosen department and derives the summary totals, the net capital
 * and the liquidity ratio from fixed account numbers. SearchAsync and ReloadAsync run a paged
 * account search built from the filter properties and the string given to the constructor, and
 * fill OtherCreditorRows and the column totals. Only the string constructor creates Pagination,
 * SearchCommand and ClearSearchCommand. The parameterless constructor instead starts loading
 * departments for main-department users. IsAllowedToGetData is lowered while a search runs, and
 * any reload that starts in that time is dropped.
 */
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
using OutputModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport.OutputModel;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.AccountTreeReport;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// One service object per view model. Each call opens a scoped app through InitializeAsync
        /// inside a using block and reads the response only after that app is disposed.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Shared current user, used for the main-department check and the permission that enables
        /// both commands.
        /// </summary>
        private readonly ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;

        private decimal _inventoryAsAveragePrice;
        private decimal _inventoryAsLastPrice;
        private decimal _totalOfPortProcedurePurchaseInvoice;
        /// <summary>
        /// Collections that are refilled are changed in place with Replace or Clear, so a view
        /// bound to the original instance stays attached.
        /// </summary>
        private ObservableCollection<TrialBalanceModel> _trialBalance = new ObservableCollection<TrialBalanceModel>();

        private ObservableCollection<OtherCreditorGridRow> _otherCreditorRows = new ObservableCollection<OtherCreditorGridRow>();
        private OtherCreditorGridRow _otherCreditorSelectedRow;
        private decimal _assets;
        private decimal _liabilities;
        private decimal _suppliers;
        private decimal _customers;
        private decimal _expenses;
        private decimal _cash;
        private decimal _bank;
        private decimal _inventoryAsRealPrice;
        private decimal _fixedAssets;
        private decimal _netCapital;
        private decimal _liquidityRatio;
        private ObservableCollection<RecentOperationModel> _latestOperations = new ObservableCollection<RecentOperationModel>();
        private bool _isNewDesign = true;
        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _selectedDepartment;

        /// <summary>
        /// Passed unchanged into every search filter as OtherCreditors.
        /// </summary>
        public string _otherCreditors;
        public PaginationState Pagination { get; }

        public ObservableCollection<KeyValuePair> Departments
        {
            get => _departments;
            set
            {
                _departments = value;
                OnPropertyChange(nameof(Departments));
            }
        }

        public KeyValuePair SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                _selectedDepartment = value;
                OnPropertyChange(nameof(SelectedDepartment));
            }
        }

        public bool IsMainDepartment => _currentUser.IsMainDepartment;

        /// <summary>
        /// Returns null when the user is not in the main department, nothing is selected, or the
        /// selection's key is Guid.Empty. Otherwise it returns the selected key, so only
        /// main-department users can narrow LoadAsync to one department.
        /// </summary>
        private Guid? GetSelectedDepartmentId()
        {
            if (!_currentUser.IsMainDepartment || SelectedDepartment == null || SelectedDepartment.Key == Guid.Empty)
            {
                return null;
            }

            return SelectedDepartment.Key;
        }

        /// <summary>
        /// Fills Departments once. An invalid or empty response leaves the current list as it is,
        /// and an exception is logged without showing a message.
        /// </summary>
        private async Task LoadDepartmentsAsync()
        {
            try
            {
                Response<List<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Department.IndexAsync();
                }

                if (!response.IsValid || response.Model is null)
                {
                    return;
                }

                // Replaces the contents of the existing collection instead of assigning a new one,
                // so the Departments setter and its notification are not involved.
                Departments.Replace(response.Model);
            }
            catch (Exception e)
            {
                _services.LogErrorWithoutDisplayMessage("AccountTreeReport / LoadDepartmentsAsync", null, e);
            }
        }

        public IndexViewModel()
        {
            _services = new ERPServices();
            if (_currentUser.IsMainDepartment)
            {
                // Not awaited: the constructor returns at once and the list fills in later. Errors
                // are caught inside LoadDepartmentsAsync.
                _ = LoadDepartmentsAsync();
            }
        }

        public IndexViewModel(string otherCreditors)
        {
            _services = new ERPServices();
            _otherCreditors = otherCreditors;
            // Pagination receives ReloadAsync as its callback, so paging fetches the current page
            // without resetting to the first one.
            Pagination = new PaginationState(ReloadAsync);
            // Both commands are enabled only while CanView holds, which requires the account tree
            // access permission.
            SearchCommand = new RelayCommand(SearchAsync, CanView);

            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
        }

        public RelayCommand SearchCommand { get; }

        public RelayCommand ClearSearchCommand { get; }

        public decimal InventoryAsAveragePrice
        {
            get => _inventoryAsAveragePrice;
            set
            {
                _inventoryAsAveragePrice = value;
                OnPropertyChange(nameof(InventoryAsAveragePrice));
            }
        }

        public decimal InventoryAsLastPrice
        {
            get => _inventoryAsLastPrice;
            set
            {
                _inventoryAsLastPrice = value;
                OnPropertyChange(nameof(InventoryAsLastPrice));
            }
        }

        public decimal InventoryAsRealPrice
        {
            get => _inventoryAsRealPrice;
            set
            {
                _inventoryAsRealPrice = value;
                OnPropertyChange(nameof(InventoryAsRealPrice));
            }
        }

        public decimal TotalOfPortProcedurePurchaseInvoice
        {
            get => _totalOfPortProcedurePurchaseInvoice;
            set
            {
                _totalOfPortProcedurePurchaseInvoice = value;
                OnPropertyChange(nameof(TotalOfPortProcedurePurchaseInvoice));
            }
        }

        public decimal Assets
        {
            get => _assets;
            set
            {
                _assets = value;
                OnPropertyChange(nameof(Assets));
            }
        }

        public decimal Liabilities
        {
            get => _liabilities;
            set
            {
                _liabilities = value;
                OnPropertyChange(nameof(Liabilities));
            }
        }

        public decimal Suppliers
        {
            get => _suppliers;
            set
            {
                _suppliers = value;
                OnPropertyChange(nameof(Suppliers));
            }
        }

        public decimal Customers
        {
            get => _customers;
            set
            {
                _customers = value;
                OnPropertyChange(nameof(Customers));
            }
        }

        public decimal Expenses
        {
            get => _expenses;
            set
            {
                _expenses = value;
                OnPropertyChange(nameof(Expenses));
            }
        }

        public decimal Cash
        {
            get => _cash;
            set
            {
                _cash = value;
                OnPropertyChange(nameof(Cash));
            }
        }

        public decimal Bank
        {
            get => _bank;
            set
            {
                _bank = value;
                OnPropertyChange(nameof(Bank));
            }
        }

        public decimal FixedAssets
        {
            get => _fixedAssets;
            set
            {
                _fixedAssets = value;
                OnPropertyChange(nameof(FixedAssets));
            }
        }

        public decimal NetCapital
        {
            get => _netCapital;
            set
            {
                _netCapital = value;
                OnPropertyChange(nameof(NetCapital));
            }
        }

        public decimal LiquidityRatio
        {
            get => _liquidityRatio;
            set
            {
                _liquidityRatio = value;
                OnPropertyChange(nameof(LiquidityRatio));
            }
        }

        public ObservableCollection<RecentOperationModel> LatestOperations
        {
            get => _latestOperations;
            set
            {
                _latestOperations = value;
                OnPropertyChange(nameof(LatestOperations));
            }
        }

        public bool IsNewDesign
        {
            get => _isNewDesign;
            set
            {
                _isNewDesign = value;
                // IsOldDesign and ToggleDesignText are derived from this flag, so each must be
                // re-announced or its binding would go stale.
                OnPropertyChange(nameof(IsNewDesign));
                OnPropertyChange(nameof(IsOldDesign));
                OnPropertyChange(nameof(ToggleDesignText));
            }
        }

        public bool IsOldDesign => !_isNewDesign;

        public string ToggleDesignText => _isNewDesign
            ? TranslationSource.Instance["ShowOldDesignButton"]
            : TranslationSource.Instance["ShowNewDesignButton"];

        public ObservableCollection<TrialBalanceModel> TrialBalance
        {
            get => _trialBalance;
            set
            {
                _trialBalance = value;
                OnPropertyChange(nameof(TrialBalance));
            }
        }

        public ObservableCollection<OtherCreditorGridRow> OtherCreditorRows
        {
            get => _otherCreditorRows;
            set
            {
                _otherCreditorRows = value;
                OnPropertyChange(nameof(OtherCreditorRows));
            }
        }

        public OtherCreditorGridRow OtherCreditorSelectedRow
        {
            get => _otherCreditorSelectedRow;
            set
            {
                _otherCreditorSelectedRow = value;
                OnPropertyChange(nameof(OtherCreditorSelectedRow));
            }
        }

        #region Search
        private decimal _totalDebit;
        public decimal TotalDebit
        {
            get => _totalDebit;
            set
            {
                _totalDebit = value;
                OnPropertyChange(nameof(TotalDebit));
            }
        }

        private decimal _totalCredit;
        public decimal TotalCredit
        {
            get => _totalCredit;
            set
            {
                _totalCredit = value;
                OnPropertyChange(nameof(TotalCredit));
            }
        }

        private decimal _totalBalance;
        public decimal TotalBalance
        {
            get => _totalBalance;
            set
            {
                _totalBalance = value;
                OnPropertyChange(nameof(TotalBalance));
            }
        }

        private decimal _totalPercentage;
        public decimal TotalPercentage
        {
            get => _totalPercentage;
            set
            {
                _totalPercentage = value;
                OnPropertyChange(nameof(TotalPercentage));
            }
        }

        private string? _searchName;
        public string? SearchName
        {
            get => _searchName;
            set
            {
                _searchName = value;
                OnPropertyChange(nameof(SearchName));
            }
        }

        private DateTime _endDate = DateTime.Now;
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChange(nameof(EndDate));
            }
        }

        private DateTime _startDate = DateTime.Now;
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange(nameof(StartDate));
            }
        }

        private bool _isMoreThanZero;
        public bool IsMoreThanZero
        {
            get => _isMoreThanZero;
            set
            {
                _isMoreThanZero = value;
                OnPropertyChange(nameof(IsMoreThanZero));
            }
        }
        /// <summary>
        /// The sort order is stored as an enum and exposed to the view as an int index, for example
        /// a selected index of 0 casts back to the enum member with value 0.
        /// </summary>
        private AccountReportOrderBy _orderBy = AccountReportOrderBy.Number;
        public int OrderByIndex
        {
            get => (int)_orderBy;
            set
            {
                // Setting the same index again does nothing, which avoids a repeated search.
                if ((int)_orderBy == value) return;
                _orderBy = (AccountReportOrderBy)value;
                OnPropertyChange(nameof(OrderByIndex));
                // Any real change restarts the search from page 1. The call is not awaited, so the
                // setter returns before the results arrive.
                _ = SearchAsync();
            }
        }

        #endregion

        /// <summary>
        /// False while ReloadAsync is fetching. ReloadAsync returns at once when it is false, so a
        /// second request during a fetch is dropped, not queued.
        /// </summary>
        private bool _isAllowedToGetData = true;
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(nameof(IsAllowedToGetData));
            }
        }

        /// <summary>
        /// Loads the dashboard figures for GetSelectedDepartmentId(). An invalid response shows its
        /// message and keeps every earlier value, while an exception is logged.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<OutputModel> response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.AccountTreeReport.LoadAccountTreeReportAsync(GetSelectedDepartmentId());
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The null-forgiving operator assumes that a valid response always carries a
                // model.
                InventoryAsAveragePrice = response.Model!.InventoryAsAveragePrice;
                InventoryAsLastPrice = response.Model!.InventoryAsLastPrice;
                TotalOfPortProcedurePurchaseInvoice = response.Model!.TotalOfPortProcedurePurchaseInvoice;
                InventoryAsRealPrice = response.Model!.InventoryAsRealPrice;

                var trialBalance = response.Model.TrialBalance;

                // Accounts are matched by exact number string. FirstOrDefault takes the first
                // match, and an account that is missing leaves its figure at 0.
                var suppliers = trialBalance.Where(a => a.Number == "20101").FirstOrDefault();

                Suppliers = suppliers?.Balance ?? 0;

                var customers = trialBalance.Where(a => a.Number == "10301").FirstOrDefault();

                Customers = customers?.Balance ?? 0;

                var assets = trialBalance.Where(a => a.Number == "201").FirstOrDefault();

                // This must run after Suppliers is set, because it subtracts it: a balance of -500
                // on account "201" with Suppliers at -200 gives Assets of -300.
                Assets = (assets?.Balance ?? 0) - Suppliers;

                var liabilities = trialBalance.Where(a => a.Number == "103").FirstOrDefault();
                // This uses the same pattern as Assets, so Customers must be set first: account
                // "103" minus Customers.
                Liabilities = (liabilities?.Balance ?? 0) - Customers;

                var expenses = trialBalance.Where(a => a.Number == "4").FirstOrDefault();
                Expenses = expenses?.Balance ?? 0;


                var cash = trialBalance.Where(a => a.Number == "10201").FirstOrDefault();
                Cash = cash?.Balance ?? 0;
                var bank = trialBalance.Where(a => a.Number == "10202").FirstOrDefault();
                Bank = bank?.Balance ?? 0;
                var fixedAssets = trialBalance.Where(a => a.Number == "101").FirstOrDefault();
                FixedAssets = fixedAssets?.Balance ?? 0;
                // Since Assets and Liabilities already exclude Suppliers and Customers, adding all
                // four here gives back the full balances of "201" and "103". The sum is therefore
                // FixedAssets + InventoryAsRealPrice + Cash + Bank + balance("103") +
                // balance("201").
                NetCapital = FixedAssets + InventoryAsRealPrice + Cash + Bank + Customers + Liabilities + Suppliers + Assets;
                // Cash, bank and real-price inventory, plus the balance of "103" only when that
                // balance is positive.
                decimal cashBankInventory = Cash + Bank + InventoryAsRealPrice + Math.Max(0, Customers + Liabilities);
                // The negated balance of "201", counted only when it is negative. For example a
                // balance of -1000 gives 1000, and a positive balance gives 0.
                decimal supplierAssetsDebt = Math.Max(0, -(Suppliers + Assets));
                // The ratio is a percentage rounded to a whole number: 1500 over 1000 gives 150.
                // With no debt it is 100 if cashBankInventory is positive and 0 otherwise, so it
                // never divides by zero.
                LiquidityRatio = supplierAssetsDebt > 0 ? Math.Round((cashBankInventory / supplierAssetsDebt) * 100, 0) : (cashBankInventory > 0 ? 100 : 0);

                // Latest Operations
                LatestOperations.Replace(response.Model.LatestOperations);
            }
            catch (Exception e)
            {
                _services.LogError("AccountTreeReport / LoadAsync ", null, e);
            }
        }
        /// <summary>
        /// Used by SearchCommand and by OrderByIndex. It goes back to page 1 first so a new filter
        /// never opens on a later page.
        /// </summary>
        public async Task SearchAsync()
        {
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }

        /// <summary>
        /// Fetches the current page using the filters as they are at call time. The fetch does not
        /// start while another one is in progress.
        /// </summary>
        private async Task ReloadAsync()
        {
            if (!IsAllowedToGetData) return;
            // Built before the try block so that the same filter can be passed to LogError if the
            // call throws.
            var model = new AccountFilterModel
            {
                EndDate = EndDate,
                NameOrNumber = SearchName,
                StartDate = StartDate,
                IsMoreThanZero = IsMoreThanZero,
                OtherCreditors = _otherCreditors,
                OrderBy = _orderBy,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };

            try
            {
                // Lowered before the request and raised again on each exit: after an invalid
                // response, after success, and in the catch.
                IsAllowedToGetData = false;

                Response<PaginationModel<AccountOutputModel>> response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.AccountTreeReport.SearchAsync(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetData = true;
                    return;
                }

                // Zero results clear the rows and reset every total and the page count, without
                // reading Data.
                if (response.Model!.Total < 1)
                {
                    OtherCreditorRows.Clear();
                    Pagination.UpdateTotal(0);
                    TotalDebit = 0;
                    TotalCredit = 0;
                    TotalBalance = 0;
                    TotalPercentage = 0;
                }
                else
                {
                    // ToGrids turns the returned accounts into grid rows, and Replace keeps the
                    // bound collection instance.
                    OtherCreditorRows.Replace(response.Model.Data!.ToGrids());
                    TotalDebit = response.Model.TotalDebtor ?? 0;
                    TotalCredit = response.Model.TotalCreditor ?? 0;
                    TotalBalance = response.Model.TotalBalance ?? 0;
                    // Credit as a percentage of the absolute balance, rounded to 3 decimals: 250
                    // over |-1000| gives 25.000. A zero balance gives 0 instead of dividing by
                    // zero.
                    TotalPercentage = TotalBalance == 0 ? 0 : Math.Round((TotalCredit / Math.Abs(TotalBalance)) * 100, 3);
                    Pagination.UpdateTotal(response.Model.Total);
                }

                IsAllowedToGetData = true;
            }
            catch (Exception e)
            {
                _services.LogError("AccountTreeReport / SearchAsync", model, e);
                IsAllowedToGetData = true;
            }
        }

        /// <summary>
        /// Resets every filter and clears the results without running a search. It completes
        /// synchronously, because the only await is on a task that is already complete.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            SearchName = null;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            IsMoreThanZero = false;

            // Writes the field directly and raises the notification by hand, because the
            // OrderByIndex setter would start a new search.
            _orderBy = AccountReportOrderBy.Number;
            OnPropertyChange(nameof(OrderByIndex));

            Pagination.ResetToFirstPage();
            Pagination.UpdateTotal(0);
            OtherCreditorRows.Clear();

            TotalDebit = 0;
            TotalCredit = 0;
            TotalBalance = 0;
            TotalPercentage = 0;

            // Reopens the gate even if a fetch is still running at this point.
            IsAllowedToGetData = true;
            await Task.CompletedTask;
        }

        private bool CanView() => _currentUser.HasPermission(EnumPermission.Account_Tree_Access);
    }
}
