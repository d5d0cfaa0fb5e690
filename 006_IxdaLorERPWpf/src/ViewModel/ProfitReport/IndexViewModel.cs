/*
 * Backs a profit report screen. It gathers a date range and an optional department filter into a
 * FilterModel, then asks the ERP services layer for three kinds of result: report totals,
 * per-invoice profits and grouped profits. Each result is copied into notifying properties or
 * bound collections. Every call opens an app session from _services, disposes it when done, and
 * shows the message for an invalid response. Exceptions are logged rather than thrown. The grouped
 * rows can be exported to an Excel file. The invoice rows can be narrowed in place by account-name
 * substrings.
 */
using Microsoft.Win32;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ProfitReports;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using System.Data;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System.ComponentModel;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ProfitReport
{
    /// <summary>
    /// Every property setter raises a change notification through OnPropertyChange, so the view
    /// refreshes as soon as a value is assigned, including the bulk assignments in SearchAsync.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor. Each query method calls InitializeAsync on it to get a
        /// disposable app session, and it also logs errors and displays messages.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// The shared current user. It decides whether department filtering is offered, through
        /// IsMainDepartment, and whether the commands may run, through CanExcute.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Substring filter applied to invoice rows by SearchInGridAsync. It starts null and only
        /// becomes an empty string when a per-invoice or grouping load resets it.
        /// </summary>
        private string targetAccountName;

        public string TargetAccountName
        {
            get { return targetAccountName; }
            set
            {
                targetAccountName = value;
                OnPropertyChange(this, nameof(TargetAccountName));
            }
        }

        private string paymentAccountName;
        public string PaymentAccountName
        {
            get { return paymentAccountName; }
            set
            {
                paymentAccountName = value;
                OnPropertyChange(this, nameof(PaymentAccountName));
            }
        }

        /// <summary>
        /// All four dates start at the moment the view model is built. The grouping pair is a
        /// separate range that GetProfitGroupingAsync and the Excel export use instead of StartDate
        /// and EndDate.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private DateTime _startGroupingDate = DateTime.Now;
        private DateTime _endGroupingDate = DateTime.Now;
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
                // Setting the main start date also resets the grouping start date, so the grouping
                // range follows the main range until the grouping field is edited again
                // afterwards.
                StartGroupingDate = value;
                OnPropertyChange(this, nameof(StartGroupingDate));
                OnPropertyChange(this, nameof(StartDate));
            }
        }
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                // Same coupling as StartDate: a new end date overwrites any grouping end date
                // chosen earlier.
                EndGroupingDate = value;
                OnPropertyChange(this, nameof(EndGroupingDate));
                OnPropertyChange(this, nameof(EndDate));
            }
        }
        public DateTime StartGroupingDate
        {
            get
            {
                return _startGroupingDate;
            }
            set
            {
                _startGroupingDate = value;
                OnPropertyChange(this, nameof(StartGroupingDate));
            }
        }

        public DateTime EndGroupingDate
        {
            get
            {
                return _endGroupingDate;
            }
            set
            {
                _endGroupingDate = value;
                OnPropertyChange(this, nameof(EndGroupingDate));
            }
        }
        #region الفواتير
        /// <summary>
        /// Despite its name, this holds sales invoice models. It is filled by
        /// GetProfitOfEverySalesInvoicesAsync and narrowed by SearchInGridAsync.
        /// </summary>
        private ObservableCollection<SalesInvoiceModel> _purchaseInvoiceRows = new ObservableCollection<SalesInvoiceModel>();
        #endregion

        private ObservableCollection<GeneralExpensesModel> _generalExpensesRows = new ObservableCollection<GeneralExpensesModel>();

        /// <summary>
        /// Report totals. Each one is overwritten field by field from the server model in
        /// SearchAsync. Nothing here computes them; NetProfit included, each value is taken as
        /// returned.
        /// </summary>
        private decimal _salesInvoiceProfit;
        private decimal _purchaseExpenses;
        private decimal _earnedDiscount;
        private decimal _allowedDiscount;
        private decimal _recoveredPurchase;
        private decimal _recoveredSales;
        private decimal _generalExpenses;
        private decimal _netProfit;
        public decimal SalesInvoiceProfit
        {
            get
            {
                return _salesInvoiceProfit;
            }
            set
            {
                _salesInvoiceProfit = value;
                OnPropertyChange(this, nameof(SalesInvoiceProfit));
            }
        }

        public decimal PurchaseExpenses
        {
            get
            {
                return _purchaseExpenses;
            }
            set
            {
                _purchaseExpenses = value;
                OnPropertyChange(this, nameof(PurchaseExpenses));
            }
        }
        public decimal EarnedDiscount
        {
            get
            {
                return _earnedDiscount;
            }
            set
            {
                _earnedDiscount = value;
                OnPropertyChange(this, nameof(EarnedDiscount));
            }
        }
        public decimal AllowedDiscount
        {
            get
            {
                return _allowedDiscount;
            }
            set
            {
                _allowedDiscount = value;
                OnPropertyChange(this, nameof(AllowedDiscount));
            }
        }

        public decimal RecoveredPurchase
        {
            get
            {
                return _recoveredPurchase;
            }
            set
            {
                _recoveredPurchase = value;
                OnPropertyChange(this, nameof(RecoveredPurchase));
            }
        }
        public decimal RecoveredSales
        {
            get
            {
                return _recoveredSales;
            }
            set
            {
                _recoveredSales = value;
                OnPropertyChange(this, nameof(RecoveredSales));
            }
        }
        public decimal GeneralExpenses
        {
            get
            {
                return _generalExpenses;
            }
            set
            {
                _generalExpenses = value;
                OnPropertyChange(this, nameof(GeneralExpenses));
            }
        }
        public decimal NetProfit
        {
            get
            {
                return _netProfit;
            }
            set
            {
                _netProfit = value;
                OnPropertyChange(this, nameof(NetProfit));
            }
        }

        /// <summary>
        /// More totals copied unchanged from the same report model in SearchAsync, covering wages,
        /// sales, purchases, damages, adjustments and the first and last inventory values.
        /// </summary>
        private decimal _wagesAndSalaries;
        private decimal _sales;
        private decimal _purchases;
        private decimal _damages;
        private decimal _adjustments;
        private decimal _firstInventoryDetailAccountingHistory;
        private decimal _lastInventoryDetailAccountingHistory;

        public decimal WagesAndSalaries
        {
            get
            {
                return _wagesAndSalaries;
            }
            set
            {
                _wagesAndSalaries = value;
                OnPropertyChange(this, nameof(WagesAndSalaries));
            }
        }
        public decimal Sales
        {
            get
            {
                return _sales;
            }
            set
            {
                _sales = value;
                OnPropertyChange(this, nameof(Sales));
            }
        }
        public decimal Purchases
        {
            get
            {
                return _purchases;
            }
            set
            {
                _purchases = value;
                OnPropertyChange(this, nameof(Purchases));
            }
        }

        public decimal LastInventoryDetailAccountingHistory
        {
            get
            {
                return _lastInventoryDetailAccountingHistory;
            }
            set
            {
                _lastInventoryDetailAccountingHistory = value;
                OnPropertyChange(this, nameof(LastInventoryDetailAccountingHistory));
            }
        }
        public decimal FirstInventoryDetailAccountingHistory
        {
            get
            {
                return _firstInventoryDetailAccountingHistory;
            }
            set
            {
                _firstInventoryDetailAccountingHistory = value;
                OnPropertyChange(this, nameof(FirstInventoryDetailAccountingHistory));
            }
        }
        public decimal Damages
        {
            get
            {
                return _damages;
            }
            set
            {
                _damages = value;
                OnPropertyChange(this, nameof(Damages));
            }
        }
        public decimal Adjustments
        {
            get
            {
                return _adjustments;
            }
            set
            {
                _adjustments = value;
                OnPropertyChange(this, nameof(Adjustments));
            }
        }

        /// <summary>
        /// Each command gets the same permission check as its can-execute predicate, so a user
        /// without the profit report permission can run none of them.
        /// </summary>
        public IndexViewModel()
        {
            _services = new ERPServices();
            SearchCommand = new RelayCommand(async () => await SearchAsync(), () => CanExcute()); 
            GetProfitGroupingCommand = new RelayCommand(async () => await GetProfitGroupingAsync(), () => CanExcute()); 
            ExportProfitGroupingCommand = new RelayCommand(() => ExportProfitGroupingToExcel(), () => CanExcute());
            if (_currentUser.IsMainDepartment)
            {
                // Started without awaiting, so the constructor returns before departments arrive.
                // Any failure is caught and logged inside LoadDepartmentsAsync instead of reaching
                // the caller. Users outside the main department never load the list.
                LoadDepartmentsAsync();
            }

        }

        private async Task LoadDepartmentsAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var result = await app.Department.IndexAsync();
                // An invalid or empty response leaves Departments as it was, with no message
                // shown. Exceptions are only logged, without display.
                if (!result.IsValid || result.Model == null)
                    return;

                // Fills the existing collection instance rather than assigning a new one, so the
                // setter's notification is not raised here.
                Departments.Replace(result.Model);
            }
            catch (Exception es)
            {
                _services.LogErrorWithoutDisplayMessage("ProfitReport / IndexViewModel / LoadDepartmentsAsync", null, es);
            }
        }

        /// <summary>
        /// Returns null, meaning no department filter, in three cases: the user is not in the main
        /// department, nothing is selected, or the selected key is Guid.Empty. For example, a
        /// main-department user who picks an entry keyed Guid.Empty still gets null. A non-main
        /// user always gets null, whatever SelectedDepartment holds.
        /// </summary>
        private Guid? GetSelectedDepartmentId()
        {
            if (!_currentUser.IsMainDepartment || SelectedDepartment == null || SelectedDepartment.Key == Guid.Empty)
                return null;
            return SelectedDepartment.Key;
        }

        /// <summary>
        /// Builds the same filter that SearchAsync and GetProfitOfEverySalesInvoicesAsync build
        /// inline, from the main dates and not the grouping dates.
        /// </summary>
        public FilterModel CreateFilterModel()
        {
            return new FilterModel
            {
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = GetSelectedDepartmentId(),
                IncludeSubDepartments = IncludeSubDepartments
            };
        }

        #region فواتير البيع الاجمالية
        private ObservableCollection<SalesInvoiceModel> _salesGroupingPaymentRows = new ObservableCollection<SalesInvoiceModel>();
        public ObservableCollection<SalesInvoiceModel> SalesGroupingPaymentRows
        {
            get { return _salesGroupingPaymentRows; }
            set
            {
                _salesGroupingPaymentRows = value;
                OnPropertyChange(this, nameof(SalesGroupingPaymentRows));
            }
        }

        private ObservableCollection<SalesInvoiceModel> _salesGroupingTargetRows = new ObservableCollection<SalesInvoiceModel>();
        public ObservableCollection<SalesInvoiceModel> SalesGroupingTargetRows
        {
            get { return _salesGroupingTargetRows; }
            set
            {
                _salesGroupingTargetRows = value;
                OnPropertyChange(this, nameof(SalesGroupingTargetRows));
            }
        }
        #region الفواتير
        public ObservableCollection<SalesInvoiceModel> PurchaseInvoiceRows
        {
            get { return _purchaseInvoiceRows; }
            set
            {
                _purchaseInvoiceRows = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceRows));
            }
        }
        #endregion
        public ObservableCollection<GeneralExpensesModel> GeneralExpensesRows
        {
            get { return _generalExpensesRows; }
            set
            {
                _generalExpensesRows = value;
                OnPropertyChange(this, nameof(GeneralExpensesRows));
            }
        }
        #endregion
        public ObservableCollection<KeyValuePair> Departments
        {
            get { return _departments; }
            set { _departments = value; OnPropertyChange(this, nameof(Departments)); }
        }
        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();

        public KeyValuePair SelectedDepartment
        {
            get { return _selectedDepartment; }
            set { _selectedDepartment = value; OnPropertyChange(this, nameof(SelectedDepartment)); }
        }
        private KeyValuePair _selectedDepartment;

        public bool IncludeSubDepartments
        {
            get { return _includeSubDepartments; }
            set { _includeSubDepartments = value; OnPropertyChange(this, nameof(IncludeSubDepartments)); }
        }
        private bool _includeSubDepartments;

        public bool IsMainDepartment => _currentUser.IsMainDepartment;

        
        public bool UseLegacyMode { get; set; } 
        public ProfitGroupingMode GroupingMode { get; set; }
        
        #region Commands
        public RelayCommand SearchCommand { get; }
        public RelayCommand GetProfitGroupingCommand { get; }
        public RelayCommand ExportProfitGroupingCommand { get; }
        /// <summary>
        /// Loads the report totals and the general expense rows for the main date range and the
        /// department filter.
        /// </summary>
        public async Task SearchAsync()
        {
            var requestData = new FilterModel
            {
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = GetSelectedDepartmentId(),
                IncludeSubDepartments = IncludeSubDepartments
            };
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.ProfitReport.LoadProfitReportAsync(requestData);
                // On an invalid response, the message is shown and every total keeps its previous
                // value, so the screen may still show an earlier search.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                var model = response.Model;
                SalesInvoiceProfit = model.SalesInvoiceProfit;
                PurchaseExpenses = model.PurchaseExpenses;
                EarnedDiscount = model.EarnedDiscount;
                AllowedDiscount = model.AllowedDiscount;
                RecoveredPurchase = model.RecoveredPurchase;
                RecoveredSales = model.RecoveredSales;
                GeneralExpenses = model.GeneralExpenses;
                NetProfit = model.NetProfit;
                WagesAndSalaries = model.WagesAndSalaries;
                Sales = model.Sales;
                Purchases = model.Purchases;
                Damages = model.Damages;
                Adjustments = model.Adjustments;
                FirstInventoryDetailAccountingHistory = model.FirstInventoryDetailAccountingHistory;
                LastInventoryDetailAccountingHistory = model.LastInventoryDetailAccountingHistory;
                // The expense rows are refilled only after all totals have been assigned. An
                // exception thrown partway leaves some totals updated and others old.
                this.GeneralExpensesRows.Replace(model.AllGeneralExpenses);
            }
            catch (Exception ex)
            {
                // The filter is passed to the logger so the failing request can be seen in the
                // log.
                _services.LogError(" ProfitReport / IndexViewModel / SearchAsync ", requestData, ex);
            }
        }

        /// <summary>
        /// Loads one profit row per sales invoice into PurchaseInvoiceRows. UseLegacyMode picks
        /// which of the two report endpoints answers.
        /// </summary>
        public async Task GetProfitOfEverySalesInvoicesAsync()
        {
            // The name filters are cleared first, so SearchInGridAsync starts from empty
            // substrings, which match every row, on the freshly loaded list.
            TargetAccountName = string.Empty;
            PaymentAccountName = string.Empty;
            var requestData = new FilterModel
            {
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = GetSelectedDepartmentId(),
                IncludeSubDepartments = IncludeSubDepartments
            };
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = UseLegacyMode
                    ? await app.ProfitReport.GetProfitOfEverySalesInvoicesLegacyAsync(requestData)
                    : await app.ProfitReport.GetProfitOfEverySalesInvoicesAsync(requestData);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                this.PurchaseInvoiceRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                // Uses the same log tag as SearchAsync, so log entries from this method carry that
                // tag.
                _services.LogError(" ProfitReport / IndexViewModel / SearchAsync ", requestData, ex);
            }
        }

        /// <summary>
        /// Loads grouped profit rows for the grouping date range into two lists. One is grouped by
        /// payment account and the other by target account.
        /// </summary>
        public async Task GetProfitGroupingAsync()
        {
            TargetAccountName = string.Empty;
            PaymentAccountName = string.Empty;
            var requestData = new FilterModel
            {
                StartDate = StartGroupingDate,
                EndDate = EndGroupingDate,
                DepartmentId = GetSelectedDepartmentId(),
                IncludeSubDepartments = IncludeSubDepartments
            };
            try
            {
                using var app = await _services.InitializeAsync(false);
                // GroupingMode matters only in legacy mode, where ByPaymentAndCustomer selects the
                // payment-and-customer query and any other value selects the by-item query.
                // Outside legacy mode a single endpoint is called whatever GroupingMode holds.
                var response = UseLegacyMode
                    ? (GroupingMode == ProfitGroupingMode.ByPaymentAndCustomer
                        ? await app.ProfitReport.GetProfitGroupingLegacyAsync(requestData)
                        : await app.ProfitReport.GetProfitGroupingByItemLegacyAsync(requestData))
                    : await app.ProfitReport.GetProfitGroupingAsync(requestData);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var items = response.Model;
                // Both lists come from the same response and are refilled together, so they always
                // describe the same grouping date range.
                this.SalesGroupingPaymentRows.Replace(items.SalesGroupingPayment);
                this.SalesGroupingTargetRows.Replace(items.SalesGroupingTarget);
            }
            catch (Exception ex)
            {
                _services.LogError(" ProfitReport / IndexViewModel / SearchAsync ", requestData, ex);
            }
        }

        /// <summary>
        /// Writes both grouping lists to an .xlsx file chosen by the user, then shows the saved
        /// path. The range written is the grouping dates, not the main dates.
        /// </summary>
        public void ExportProfitGroupingToExcel()
        {
            try
            {
                // Export is refused only when both lists are null or empty. One non-empty list is
                // enough, and the other is passed as it is.
                if ((SalesGroupingTargetRows == null || SalesGroupingTargetRows.Count == 0) &&
                    (SalesGroupingPaymentRows == null || SalesGroupingPaymentRows.Count == 0))
                {
                    _services.DisplayMessage(TranslationSource.Instance["NoDataToExportSearchFirst"]);
                    return;
                }

                // The suggested file name embeds the grouping start and end dates as yyyyMMdd
                // digits. The filter limits the dialog to .xlsx files.
                var saveFileDialog = new SaveFileDialog
                {
                    Title = TranslationSource.Instance["SaveInvoiceProfitsDialogTitle"],
                    Filter = "Excel Files (*.xlsx)|*.xlsx",
                    FileName = $"ارباح_الفواتير_{StartGroupingDate:yyyyMMdd}_{EndGroupingDate:yyyyMMdd}.xlsx"
                };
                // ShowDialog returns a nullable bool, so comparing with true treats both a cancel
                // and a null result as a reason to stop without writing.
                if (saveFileDialog.ShowDialog() != true)
                    return;

                ExportImportExecl.CreateProfitGroupingExcel(SalesGroupingTargetRows, SalesGroupingPaymentRows, StartGroupingDate, EndGroupingDate, saveFileDialog.FileName);
                // The saved-path message is built by inserting the file name into a localized
                // format string, and it appears only after the writer returns without throwing.
                _services.DisplayMessage(string.Format(TranslationSource.Instance["FileSavedAtPath"], saveFileDialog.FileName));
            }
            catch (Exception ex)
            {
                _services.LogError("ProfitReport / IndexViewModel / ExportProfitGroupingToExcel", null, ex);
            }
        }

        /// <summary>
        /// Narrows the loaded invoice rows to those whose payment and target account names contain
        /// the two filter strings, with case-sensitive ordinal matching.
        /// </summary>
        public async Task SearchInGridAsync()
        {
            try
            {
                // The filter runs over the current rows, not the last server result. Filtering is
                // therefore cumulative: rows removed by one search stay gone until
                // GetProfitOfEverySalesInvoicesAsync reloads them. If a filter string is still
                // null, or a row's name is null, the call throws and the error is logged.
                var filtered = PurchaseInvoiceRows
                    .Where(c => c.PaymentAccountName.Contains(PaymentAccountName)
                             && c.TargetAccountName.Contains(TargetAccountName))
                    .ToList();

                // ToList has already materialized the matches, so the collection is not enumerated
                // while Replace changes it.
                this.PurchaseInvoiceRows.Replace(filtered);
            }
            catch (Exception ex)
            {
                _services.LogError(" SearchInGridAsync / IndexViewModel / SearchAsync ", "", ex);
            }
        }


        /// <summary>
        /// The single gate for all three commands. It checks the profit report permission on the
        /// shared current user.
        /// </summary>
        private bool CanExcute()
        {
            return _currentUser.HasPermission(EnumPermission.profit_reports_set_resources);
        }
        #endregion
    }

    /// <summary>
    /// Read-only wrapper that turns a drill-down model into display strings. Every property reads
    /// the wrapped model on each access, so nothing is cached.
    /// </summary>
    public class ProfitDrillDetailRow
    {
        private readonly ProfitDrillDetailModel _model;

        public ProfitDrillDetailRow(ProfitDrillDetailModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Formats with the current culture's short date pattern, so the text changes with the
        /// machine's regional settings.
        /// </summary>
        public string StrDate => _model.Date.ToShortDateString();

        /// <summary>
        /// A null operation type gives an empty string instead of null, so bound cells stay blank.
        /// </summary>
        public string StrOperationType => _model.OperationType?.DisplayName() ?? string.Empty;

        /// <summary>
        /// A null document number also gives an empty string. Counterparty, user name and note
        /// below are passed through unchanged and can be null.
        /// </summary>
        public string DocumentNumber => _model.DocumentNumber?.ToString() ?? string.Empty;

        public string CounterpartyName => _model.CounterpartyName;

        public string UserName => _model.UserName;

        public string Note => _model.Note;

        public decimal? Quantity => _model.Quantity;

        public decimal Value => _model.Value;
    }
}
