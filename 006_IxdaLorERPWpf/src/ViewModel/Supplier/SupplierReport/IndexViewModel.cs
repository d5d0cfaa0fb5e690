/*
 * Builds a supplier account statement for a WPF screen: the user picks a supplier account, the
 * supplier's transactions for a date range are fetched, and each one becomes a grid row with
 * creditor, debtor and running-balance columns. SearchAsync stores the service rows in a cache and
 * records the dates it asked for. ApplySortAndBalance then orders that cache, assigns each row to
 * the creditor or debtor side by operation type, accumulates the balance, and keeps only rows
 * inside the recorded dates. UpdateTotals sums whatever rows are visible. From a selected row the
 * user can open a report window, open an edit tab, or cancel some operation types, and the visible
 * rows can be exported to an Excel file on the desktop.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Excels;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.Workspace;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using TalroNex.MVVM.ViewModel;

using ManualRecoveredSaleOutputModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.OutputModel;
using ManualRecoveredSaleFilterModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.FilterModel;
using ManualRecoveredPurchaseOutputModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.OutputModel;
using ManualRecoveredPurchaseFilterModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.FilterModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Shared current-user instance; every permission check in the commands and in CanExcute
        /// goes through it.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private readonly ERPServices _services;
        private readonly ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Both dates start at the moment of construction; only the account constructor moves the
        /// start back to the first day of the month.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private string _accountSeacrchValue;
        private KeyValuePair _accountSelectedRow;
        private ObservableCollection<KeyValuePair> _accountRows = new ObservableCollection<KeyValuePair>();
        private decimal _totalCreditor;
        private decimal _totalDebtor;
        private ObservableCollection<OutputModelGridRow> _transactions = new();
        private OutputModelGridRow _selectedTransaction;
        /// <summary>
        /// Unsorted, unfiltered rows from the last successful search; re-sorting reads this cache
        /// instead of calling the service again.
        /// </summary>
        private List<OutputModel> _rawTransactions = new();
        /// <summary>
        /// Dates of the request that filled _rawTransactions; the grid filter uses these rather
        /// than StartDate/EndDate, so changing the date pickers has no effect until the next
        /// search.
        /// </summary>
        private DateTime _appliedStartDate;
        private DateTime _appliedEndDate;
        /// <summary>
        /// 0 (the default) and any value other than 1 order rows by Date; only 1 orders them by
        /// EntryDate.
        /// </summary>
        private int _selectedSortIndex;

        /// <summary>
        /// Opens the statement preset to one account: the list holds just that account, it is
        /// selected, and the period runs from midnight on day 1 of the current month to the moment
        /// of construction.
        /// </summary>
        public IndexViewModel(KeyValuePair keyValuePair)
        {
            _services = new ERPServices();
            _exportImportExecl = new ExportImportExecl();
            AccountRows.Add(keyValuePair);
            // First() cannot fail here because the account was added on the line above.
            AcountSelectedRow = AccountRows.First();
            _startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).Date;

            SearchCommand = new RelayCommand(SearchAsync, CanExcute);
            ExportExcelCommand = new RelayCommand(ExportToExcelAsync, CanExportExcel);
            GetOperationDetailsCommand = new RelayCommand(GetOperationDetailsAsync);
            EditOperationCommand = new RelayCommand(EditOperationAsync);
            DeleteOperationCommand = new RelayCommand(DeleteOperationAsync);
            // The grid is still empty, so this sets both totals to zero and raises their change
            // notifications.
            UpdateTotals();
        }

        /// <summary>
        /// No account is selected and StartDate stays at construction time, so SearchAsync clears
        /// the grid and returns until an account is chosen.
        /// </summary>
        public IndexViewModel()
        {
            _services = new ERPServices();
            _exportImportExecl = new ExportImportExecl();
            SearchCommand = new RelayCommand(SearchAsync, CanExcute);
            ExportExcelCommand = new RelayCommand(ExportToExcelAsync, CanExportExcel);
            GetOperationDetailsCommand = new RelayCommand(GetOperationDetailsAsync);
            EditOperationCommand = new RelayCommand(EditOperationAsync);
            DeleteOperationCommand = new RelayCommand(DeleteOperationAsync);
            UpdateTotals();
        }
        /// <summary>
        /// Only assigning a whole new collection recomputes totals here; Clear and Replace change
        /// the collection in place, so their callers run UpdateTotals themselves.
        /// </summary>
        public ObservableCollection<OutputModelGridRow> Transactions
        {
            get { return _transactions; }
            set
            {
                _transactions = value;
                OnPropertyChange();
                UpdateTotals();
            }
        }
        public OutputModelGridRow SelectedTransaction
        {
            get { return _selectedTransaction; }
            set
            {
                _selectedTransaction = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Set only through UpdateTotals, as the sum of Creditor over the visible rows.
        /// </summary>
        public decimal TotalCreditor
        {
            get { return _totalCreditor; }
            private set
            {
                _totalCreditor = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Set only through UpdateTotals, as the sum of Debtor over the visible rows.
        /// </summary>
        public decimal TotalDebtor
        {
            get { return _totalDebtor; }
            private set
            {
                _totalDebtor = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// An unchanged value returns early, so no re-sort happens; a new value re-sorts and
        /// re-balances the cached rows without a new request.
        /// </summary>
        public int SelectedSortIndex
        {
            get { return _selectedSortIndex; }
            set
            {
                if (_selectedSortIndex == value)
                {
                    return;
                }

                _selectedSortIndex = value;
                OnPropertyChange();
                ApplySortAndBalance();
            }
        }
        /// <summary>
        /// Read when building the search filter and the Excel period line; changing it does not
        /// refilter the current grid.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChange();
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// A lookup runs only for non-blank text that differs from the selected row's Value, so
        /// text equal to the current selection does not query again. Blank text leaves the current
        /// list as it is. The lookup is not awaited, so the setter returns before AccountRows
        /// changes.
        /// </summary>
        public string? AccountSeacrchValue
        {
            get { return _accountSeacrchValue; }
            set
            {
                if (AccountSeacrchValue != value)
                {
                    _accountSeacrchValue = value;
                    OnPropertyChange();

                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue))
                    {
                        if (AcountSelectedRow?.Value != value)
                        {
                            FilterAccountAsync().GetAwaiter();
                        }
                    }
                }
            }
        }
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get { return _accountRows; }
            set
            {
                _accountRows = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Key supplies SupplierId for the search; Value appears in the export file name and on the
        /// sheet's supplier line.
        /// </summary>
        public KeyValuePair AcountSelectedRow
        {
            get { return _accountSelectedRow; }
            set
            {
                _accountSelectedRow = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Search is enabled only with the statement permission and Export only while the grid has
        /// rows; the other three commands have no can-execute and check selection and permissions
        /// inside their methods.
        /// </summary>
        public RelayCommand SearchCommand { get; }
        public RelayCommand ExportExcelCommand { get; }
        public RelayCommand GetOperationDetailsCommand { get; }
        public RelayCommand EditOperationCommand { get; }
        public RelayCommand DeleteOperationCommand { get; }

        /// <summary>
        /// Clears the grid, the cached rows and the totals first, so a failed or rejected request
        /// leaves an empty statement and not the previous supplier's rows.
        /// </summary>
        public async Task SearchAsync()
        {
            Transactions.Clear();
            _rawTransactions = new List<OutputModel>();
            UpdateTotals();

            // Reached after clearing, so with no account the screen shows an empty statement with
            // zero totals.
            if (AcountSelectedRow == null)
            {
                return;
            }

            // Only the account key and the current picker dates go to the service; sorting and
            // balancing happen locally afterward.
            FilterModel model = new()
            {
                SupplierId = AcountSelectedRow.Key,
                StartDate = this.StartDate,
                EndDate = this.EndDate
            };

            try
            {
                Response<List<OutputModel>> response;
                // The ERPApp instance is disposed as soon as the call returns, and only the
                // response is used after that.
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.Supplier.GetAllSupplierTransactionReportAsync(model);
                }

                // An invalid response shows its message and leaves the grid empty from the
                // clearing above; the applied dates keep their previous values.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The applied dates are recorded only on success, so the date filter always
                // matches the rows in the cache.
                _rawTransactions = response.Model.ToList();
                _appliedStartDate = model.StartDate;
                _appliedEndDate = model.EndDate;
                ApplySortAndBalance();
            }
            catch (Exception ex)
            {
                // Any exception is logged together with the filter model, and the grid stays
                // cleared.
                _services.LogError(" ProfitReport / IndexViewModel / SearchAsync ", model, ex);
            }
        }

        /// <summary>
        /// Rebuilds the grid from _rawTransactions. It orders the rows, maps each one to a creditor
        /// and a debtor amount, adds creditor minus debtor to a running balance, and only then
        /// drops rows outside the applied dates. Because of that order, any returned row dated
        /// before the applied start still moves the balance of the first visible row but is left
        /// out of the totals.
        /// </summary>
        private void ApplySortAndBalance()
        {
            // With nothing cached, the grid and totals are reset and no balance is computed.
            if (_rawTransactions == null || _rawTransactions.Count == 0)
            {
                Transactions.Clear();
                UpdateTotals();
                return;
            }

            // Id breaks ties between rows on the same date, so the running balance comes out the
            // same each time for equal dates.
            IOrderedEnumerable<OutputModel> orderedItems = SelectedSortIndex != 1
                ? _rawTransactions.OrderBy(x => x.Date).ThenBy(x => x.Id)
                : _rawTransactions.OrderBy(x => x.EntryDate).ThenBy(x => x.Id);

            // The balance restarts at zero on every rebuild, so switching the sort order gives a
            // balance sequence for the new order rather than continuing the old one.
            decimal runningBalance = decimal.Zero;
            var balanceRows = new List<OutputModelGridRow>(_rawTransactions.Count);

            foreach (var item in orderedItems)
            {
                decimal creditor = 0;
                decimal debtor = 0;

                // Amounts are mapped in pairs. PurchaseBill and RecoveredSale put Value on the
                // creditor side and Paid on the debtor side. SaleBill and RecoveredPurchase do the
                // reverse. Each voucher type fills a single side.
                switch (item.OperationType)
                {
                    // Example: a purchase bill with Value 1000 and Paid 400 gives creditor 1000
                    // and debtor 400, so the balance rises by 600.
                    case OperationType.PurchaseBill:
                        creditor = item.Value;
                        debtor = item.Paid;
                        break;
                    // Example: a sale bill with Value 500 and Paid 200 gives creditor 200 and
                    // debtor 500, so the balance falls by 300.
                    case OperationType.SaleBill:
                        creditor = item.Paid;
                        debtor = item.Value;
                        break;
                    case OperationType.RecoveredSale:
                        creditor = item.Value;
                        debtor = item.Paid;
                        break;
                    case OperationType.RecoveredPurchase:
                        creditor = item.Paid;
                        debtor = item.Value;
                        break;
                    // A creditor voucher only raises the balance by its Value; the debit voucher
                    // below only lowers it.
                    case OperationType.CreditorVoucher:
                        creditor = item.Value;
                        debtor = 0;
                        break;
                    case OperationType.DebitVoucher:
                        creditor = 0;
                        debtor = item.Value;
                        break;
                    // The sign of ActualValue picks the side. An ActualValue of 150 is creditor
                    // 150, and -150 is debtor 150; either way the running balance changes by
                    // ActualValue itself.
                    case OperationType.InventoryAudit:


                        if (item.ActualValue >= 0)
                        {
                            creditor = item.ActualValue;
                            debtor = 0;
                        }
                        else
                        {
                            creditor = 0;
                            debtor = Math.Abs(item.ActualValue);
                        }
                        break;
                    // Every type not listed above, including the two manual recovered types, uses
                    // the same ActualValue sign rule as an inventory audit.
                    default:

                        if (item.ActualValue >= 0)
                        {
                            creditor = item.ActualValue;
                            debtor = 0;
                        }
                        else
                        {
                            creditor = 0;
                            debtor = Math.Abs(item.ActualValue);
                        }
                        break;
                }

                // Example sequence from zero: a purchase bill netting +600, then a debit voucher
                // of 250, leaves a balance of 600 and then 350.
                runningBalance += creditor - debtor;

                // The row keeps the raw Value and Paid alongside the derived Creditor and Debtor,
                // so later steps such as totals and export read the derived sides, not the raw
                // amounts.
                balanceRows.Add(new OutputModelGridRow
                {
                    Date = item.Date,
                    EntryDate = item.EntryDate,
                    OperationNumber = item.OperationNumber,
                    OperationType = item.OperationType,
                    Id = item.Id,
                    Note = item.Note,
                    Paid = item.Paid,
                    Value = item.Value,
                    Balance = runningBalance,
                    Remain = item.Remain,
                    ActualValue = item.ActualValue,
                    Creditor = creditor,
                    Debtor = debtor
                });
            }

            // Filtering compares calendar days only. With applied dates from day 1 to day 31, a
            // row on day 31 at 23:00 stays visible, while a row on the last day of the previous
            // month still counts in the balance but is hidden.
            Transactions.Replace(balanceRows
                .Where(t => t.Date.Date >= _appliedStartDate.Date && t.Date.Date <= _appliedEndDate.Date)
                .ToList());
            // Totals cover the visible rows only, so hidden rows affect Balance but not
            // TotalCreditor or TotalDebtor.
            UpdateTotals();
        }

        /// <summary>
        /// Looks up accounts matching the search text through the purchase-invoice service. On
        /// success the whole account list is replaced; an invalid response shows its message and
        /// keeps the old list.
        /// </summary>
        private async Task FilterAccountAsync()
        {
            try
            {
                using (ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.PurchaseInvoice.FilterAccountMAsync(AccountSeacrchValue);

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    AccountRows.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged without a payload and the account list stays as it was.
                _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, ex);
            }
        }
        /// <summary>
        /// Opens a report window for the selected row, using its operation number and type. If a
        /// fetch returns no model, no window opens and no message is shown. The manual recovered
        /// types show a not-found message instead.
        /// </summary>
        public async Task GetOperationDetailsAsync()
        {
            if (SelectedTransaction == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            // A row without an operation number returns silently, before any service is created.
            if (SelectedTransaction.OperationNumber is not int operationNumber)
            {
                return;
            }

            try
            {
                // One ERPApp instance serves the whole switch and is disposed after the chosen
                // window has been shown.
                using (ERPApp app = await _services.InitializeAsync())
                {
                    switch (SelectedTransaction.OperationType)
                    {
                        case OperationType.SaleBill:
                            {
                                var response = await app.AccountTreeReport.GetSalesInvoiceAsync(operationNumber);
                                if (response.Model is not null)
                                {
                                    SalesInvoiceReport reportView = new(response.Model);
                                    reportView.Show();
                                }
                                break;
                            }
                        case OperationType.PurchaseBill:
                            {
                                var purchaseInvoiceResponse = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(operationNumber);
                                if (purchaseInvoiceResponse.Model is not null)
                                {
                                    PurchasInvoiceReport purchaseInvoiceReport = new(purchaseInvoiceResponse.Model);
                                    purchaseInvoiceReport.Show();
                                }
                                break;
                            }
                        // A creditor voucher row is fetched with VoucherType.Debit and a debit
                        // voucher row with VoucherType.Credit; the edit path below uses the same
                        // pairing.
                        case OperationType.CreditorVoucher:
                            {
                                var debitVoucherResponse = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Debit, operationNumber);
                                if (debitVoucherResponse.Model is not null)
                                {
                                    VoucherReport voucherReport = new(debitVoucherResponse.Model);
                                    voucherReport.Show();
                                }
                                break;
                            }
                        case OperationType.DebitVoucher:
                            {
                                var creditVoucherResponse = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Credit, operationNumber);
                                if (creditVoucherResponse.Model is not null)
                                {
                                    VoucherReport creditVoucherReport = new(creditVoucherResponse.Model);
                                    creditVoucherReport.Show();
                                }
                                break;
                            }
                        case OperationType.RecoveredPurchase:
                            {
                                var recoveredPurchaseResponse = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(operationNumber);
                                if (recoveredPurchaseResponse.Model is not null)
                                {
                                    RecoveredPurchaseReport recoveredPurchaseReport = new(recoveredPurchaseResponse.Model);
                                    recoveredPurchaseReport.Show();
                                }
                                break;
                            }
                        case OperationType.RecoveredSale:
                            {
                                var recoveredSaleResponse = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(operationNumber);
                                if (recoveredSaleResponse.Model is not null)
                                {
                                    RecoveredSaleReport recoveredSaleReport = new(recoveredSaleResponse.Model);
                                    recoveredSaleReport.Show();
                                }
                                break;
                            }
                        // Manual recovered rows are first resolved from their number to a full
                        // record. The details are then loaded into a fresh view model before the
                        // report window is built from it.
                        case OperationType.ManualRecoveredSale:
                            {
                                var model = await FindManualRecoveredSaleAsync(app, operationNumber);
                                if (model is null)
                                {
                                    _services.DisplayMessage(Messages.GeneralNotFound);
                                    break;
                                }

                                var manualSaleViewModel = new ManualRecoveredSales.IndexViewModel
                                {
                                    SelectedManualRecoveredSale = model
                                };
                                await manualSaleViewModel.LoadSelectedDetailsAsync();
                                View.ManualRecoveredSales.Report.ManualRecoveredSaleReport manualSaleReport = new(manualSaleViewModel);
                                manualSaleReport.Show();
                                break;
                            }
                        case OperationType.ManualRecoveredPurchase:
                            {
                                var model = await FindManualRecoveredPurchaseAsync(app, operationNumber);
                                if (model is null)
                                {
                                    _services.DisplayMessage(Messages.GeneralNotFound);
                                    break;
                                }

                                var manualPurchaseViewModel = new ManualRecoveredPurchases.IndexViewModel
                                {
                                    SelectedManualRecoveredPurchase = model
                                };
                                await manualPurchaseViewModel.LoadSelectedDetailsAsync();
                                View.ManualRecoveredPurchases.Report.ManualRecoveredPurchaseReport manualPurchaseReport = new(manualPurchaseViewModel);
                                manualPurchaseReport.Show();
                                break;
                            }
                        // Any other operation type, such as an inventory audit, shows a translated
                        // not-supported message.
                        default:
                            _services.DisplayMessage(TranslationSource.Instance["OperationTypeNotSupportedForView"]);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The selected row is logged with the exception; any window already shown stays
                // open.
                _services.LogError("SupplierReport / GetOperationDetailsAsync", SelectedTransaction, ex);
            }
        }
        /// <summary>
        /// Opens or focuses an edit tab for the selected row. Each tab key combines a kind prefix
        /// with the row Id, so a second edit of the same record selects the existing tab instead of
        /// opening another.
        /// </summary>
        public async Task EditOperationAsync()
        {
            Guid guid = default;

            if (SelectedTransaction == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            // The check passes if the user holds any one of these five edit permissions, whichever
            // operation type is selected.
            if (!_currentUser.HasPermission(EnumPermission.EditPurchaseInvoice) &&
                !_currentUser.HasPermission(EnumPermission.EditSaleInvoice) &&
                !_currentUser.HasPermission(EnumPermission.EditVoucher) &&
                !_currentUser.HasPermission(EnumPermission.EditManualRecoverdSales) &&
                !_currentUser.HasPermission(EnumPermission.EditManualRecoverdPurchases))
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            guid = SelectedTransaction.Id;

            try
            {
                switch (SelectedTransaction.OperationType)
                {
                    case OperationType.CreditorVoucher:
                        {
                            // Both voucher kinds use the same VoucherEdit prefix, so their tabs
                            // share a key space keyed only by Id.
                            string voucherKey = $"VoucherEdit:{guid}";
                            var voucherTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == voucherKey);
                            if (voucherTab != null)
                            {
                                // Focusing an existing tab returns directly, so no reload of the
                                // statement happens on this path.
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = voucherTab;
                                return;
                            }
                            TabHost.Open(voucherKey,
                                new View.Voucher.VoucherForm(guid, VoucherType.Debit),
                                SelectedTransaction.StrOperationType,
                                true);
                            break;
                        }
                    case OperationType.DebitVoucher:
                        {
                            string voucherKey = $"VoucherEdit:{guid}";
                            var voucherTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == voucherKey);
                            if (voucherTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = voucherTab;
                                return;
                            }
                            TabHost.Open(voucherKey,
                                new View.Voucher.VoucherForm(guid, VoucherType.Credit),
                                SelectedTransaction.StrOperationType,
                                true);
                            break;
                        }
                    case OperationType.SaleBill:
                        {
                            string saleKey = $"SalesInvoiceEdit:{guid}";
                            var saleTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == saleKey);
                            if (saleTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = saleTab;
                                return;
                            }
                            TabHost.Open(saleKey,
                                SalesFormFactory.CreateForEdit(guid),
                                TranslationSource.Instance["SalesTabTitleSpaced"],
                                true);
                            break;
                        }
                    case OperationType.PurchaseBill:
                        {
                            string purchaseKey = $"PurchaseInvoiceEdit:{guid}";
                            var purchaseTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == purchaseKey);
                            if (purchaseTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = purchaseTab;
                                return;
                            }
                            // The purchase form gets its own new invoice-list view model, and its
                            // CloseRequested event is wired to the tab's close handler through the
                            // callback.
                            var purchaseForm = OpenViewHelper.CreatePurchaseInvoiceView(guid, false, new PurchaseInvoices.IndexViewModel(null));
                            TabHost.Open(purchaseKey,
                                purchaseForm,
                                TranslationSource.Instance["EditPurchaseInvoiceTabTitle"],
                                closeEventHandler => purchaseForm.CloseRequested += closeEventHandler,
                                true);
                            break;
                        }
                    case OperationType.RecoveredSale:
                        {
                            string recoveredSaleKey = $"RecoveredSaleEdit:{guid}";
                            var recoveredSaleTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == recoveredSaleKey);
                            if (recoveredSaleTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = recoveredSaleTab;
                                return;
                            }
                            TabHost.Open(recoveredSaleKey,
                                new View.RecoveredSales.RecoveredSalesEditForm(guid),
                                TranslationSource.Instance["EditRecoveredSaleTabTitle"],
                                true);
                            break;
                        }
                    case OperationType.ManualRecoveredSale:
                        {
                            string manualSaleKey = $"ManualRecoveredSaleEdit:{guid}";
                            var manualSaleTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == manualSaleKey);
                            if (manualSaleTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = manualSaleTab;
                                return;
                            }
                            // Manual recovered forms are also built with a fresh list view model
                            // and wired for closing the same way as the purchase form.
                            var manualSaleForm = new View.ManualRecoveredSales.ManualRecoveredSaleForm(guid, new ManualRecoveredSales.IndexViewModel());
                            TabHost.Open(manualSaleKey,
                                manualSaleForm,
                                TranslationSource.Instance["EditManualRecoveredSaleTabTitle"],
                                closeEventHandler => manualSaleForm.CloseRequested += closeEventHandler,
                                true);
                            break;
                        }
                    case OperationType.ManualRecoveredPurchase:
                        {
                            string manualPurchaseKey = $"ManualRecoveredPurchaseEdit:{guid}";
                            var manualPurchaseTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == manualPurchaseKey);
                            if (manualPurchaseTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = manualPurchaseTab;
                                return;
                            }
                            var manualPurchaseForm = new View.ManualRecoveredPurchases.ManualRecoveredPurchaseForm(guid, new ManualRecoveredPurchases.IndexViewModel());
                            TabHost.Open(manualPurchaseKey,
                                manualPurchaseForm,
                                TranslationSource.Instance["EditManualRecoveredPurchaseTabTitle"],
                                closeEventHandler => manualPurchaseForm.CloseRequested += closeEventHandler,
                                true);
                            break;
                        }
                    case OperationType.RecoveredPurchase:
                        {
                            string recoveredPurchaseKey = $"RecoveredPurchaseEdit:{guid}";
                            var recoveredPurchaseTab = TabPanelViewModel.Current?.WorkspaceTabs?.FirstOrDefault(t => t.Key == recoveredPurchaseKey);
                            if (recoveredPurchaseTab != null)
                            {
                                TabPanelViewModel.Current!.SelectedWorkspaceTab = recoveredPurchaseTab;
                                return;
                            }
                            TabHost.Open(recoveredPurchaseKey,
                                new View.RecoveredPurchases.RecoveredPurchaseForm(guid),
                                TranslationSource.Instance["EditRecoveredPurchaseInvoiceTabTitle"],
                                true);
                            break;
                        }
                    // Unsupported types return before the reload, so the statement is left
                    // unchanged.
                    default:
                        _services.DisplayMessage(TranslationSource.Instance["OperationTypeNotSupportedForEdit"]);
                        return;
                }

                // Reached only after a new tab has been opened; the statement is then fetched
                // again with the current account and dates.
                await SearchAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("SupplierReport / EditOperationAsync", SelectedTransaction, ex);
            }
        }

        /// <summary>
        /// Cancels or deletes the selected operation after permission and confirmation checks. Only
        /// voucher, sale-bill and purchase-bill rows are handled, and the statement reloads only
        /// when the service reports success.
        /// </summary>
        public async Task DeleteOperationAsync()
        {
            if (SelectedTransaction == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            // Either delete permission is enough, whether the row is a voucher, a sale or a
            // purchase.
            if (!_currentUser.HasPermission(EnumPermission.DeletePurchaseInvoice) &&
                !_currentUser.HasPermission(EnumPermission.DeleteSaleInvoice))
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            // Declining the confirmation exits before any service is created.
            if (!_services.Confirm(TranslationSource.Instance["ConfirmCancelOperation"]))
            {
                return;
            }

            Guid id = SelectedTransaction.Id;

            try
            {
                using (ERPApp erpApp = await _services.InitializeAsync())
                {
                    Response response;
                    switch (SelectedTransaction.OperationType)
                    {
                        // Both voucher kinds go through one cancel call, which also receives the
                        // active session id and the current user's id.
                        case OperationType.CreditorVoucher:
                        case OperationType.DebitVoucher:
                            response = await erpApp.Vouchers.CancelVoucherAsync(id, ERPSettingProperty.ActiveSessionId, _currentUser.Id);
                            break;
                        // Sale bills are cancelled through the recovered-sales service with the
                        // active session id.
                        case OperationType.SaleBill:
                            response = await erpApp.RecoveredSales.CancelSalesInvoiceAsync(id, ERPSettingProperty.ActiveSessionId);
                            break;
                        case OperationType.PurchaseBill:
                            response = await erpApp.PurchaseInvoice.DeleteAsync(id);
                            break;
                        // Other types show a not-supported message and return without any service
                        // call.
                        default:
                            _services.DisplayMessage(TranslationSource.Instance["OperationTypeNotSupportedForDelete"]);
                            return;
                    }
                    // The response message is shown on success and on failure alike; only success
                    // triggers the reload.
                    _services.DisplayMessage(response);
                    if (response.IsValid)
                    {
                        await SearchAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SupplierReport / DeleteOperationAsync", SelectedTransaction, ex);
            }
        }
        /// <summary>
        /// Finds a manual recovered sale by number through the list query. It returns null when the
        /// response is invalid or nothing matches, and the first match when there are several.
        /// </summary>
        private static async Task<ManualRecoveredSaleOutputModel?> FindManualRecoveredSaleAsync(ERPApp app, int number)
        {
            var result = await app.ManualRecoveredSales.IndexAsync(new ManualRecoveredSaleFilterModel
            {
                Number = number
            });

            return result.IsValid ? result.Model?.FirstOrDefault() : null;
        }

        /// <summary>
        /// Same lookup as the sale helper, for manual recovered purchases.
        /// </summary>
        private static async Task<ManualRecoveredPurchaseOutputModel?> FindManualRecoveredPurchaseAsync(ERPApp app, int number)
        {
            var result = await app.ManualRecoveredPurchases.IndexAsync(new ManualRecoveredPurchaseFilterModel
            {
                Number = number
            });

            return result.IsValid ? result.Model?.FirstOrDefault() : null;
        }

        /// <summary>
        /// Exports the visible grid rows, in their displayed order, to a new workbook on the user's
        /// desktop. Every outcome ends in a message; no exception leaves this method.
        /// </summary>
        public async Task ExportToExcelAsync()
        {
            try
            {
                if (Transactions == null || Transactions.Count == 0)
                {
                    _services.DisplayMessage(TranslationSource.Instance["NoDataToExportShort"]);
                    return;
                }

                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The timestamp has second resolution, so exports made in different seconds get
                // distinct file names.
                string fileName = $"تقرير المورد - {AcountSelectedRow?.Value} - {DateTime.Now:yyyy-MM-dd-HH-mm-ss}.xlsx";
                string fullPath = Path.Combine(desktopPath, fileName);

                // An empty or missing desktop path stops the export with a message before any file
                // is written.
                if (!Directory.Exists(desktopPath))
                {
                    _services.DisplayMessage(TranslationSource.Instance["DesktopAccessDenied"]);
                    return;
                }

                try
                {
                    // A snapshot of the grid is passed along with the current totals, so the total
                    // row matches what the screen shows.
                    CreateSupplierTransactionsExcel(Transactions.ToList(), fullPath, TotalCreditor, TotalDebtor);

                    // The file's existence is checked after saving and decides between the success
                    // and failure messages.
                    if (File.Exists(fullPath))
                    {
                        _services.DisplayMessage(string.Format(TranslationSource.Instance["ExportSucceededToPathFormat"], fullPath));
                    }
                    else
                    {
                        _services.DisplayMessage(TranslationSource.Instance["FileSaveErrorCheckWritePermission"]);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Write-permission failures get their own message, caught before the broader
                    // IOException and Exception handlers.
                    _services.DisplayMessage(TranslationSource.Instance["DesktopSavePermissionDenied"]);
                }
                catch (IOException ioEx)
                {
                    _services.DisplayMessage(string.Format(TranslationSource.Instance["FileAccessErrorFormat"], ioEx.Message));
                }
                catch (Exception fileEx)
                {
                    _services.DisplayMessage(string.Format(TranslationSource.Instance["ExcelFileCreateErrorFormat"], fileEx.Message));
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner block, such as resolving the desktop path,
                // and shows the exception text.
                _services.DisplayMessage(string.Format(TranslationSource.Instance["ExportErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// Writes the sheet layout. Rows 1 and 2 hold the supplier and period lines, row 3 holds
        /// the column headings, and data starts at row 4, followed by a total row. Example: three
        /// transactions fill rows 4 to 6 and put the totals on row 7.
        /// </summary>
        private void CreateSupplierTransactionsExcel(List<OutputModelGridRow> transactions, string path, decimal totalCreditor, decimal totalDebtor)
        {
            // The folder is created if it is absent, so the package can save to the path.
            var directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var excel = new OfficeOpenXml.ExcelPackage(new FileInfo(path)))
            {
                var sheet = excel.Workbook.Worksheets.Add(TranslationSource.Instance["SupplierReportSheetName"]);

                // Column 1 holds dates and is wider; columns 2 to 6 hold type, credit, debit,
                // balance and number.
                sheet.Column(1).Width = 20;
                sheet.Column(2).Width = 15;
                sheet.Column(3).Width = 15;
                sheet.Column(4).Width = 15;
                sheet.Column(5).Width = 15;
                sheet.Column(6).Width = 15;

                sheet.Cells[1, 1].ToNewStyle(string.Format(TranslationSource.Instance["SupplierReportSupplierLineFormat"], AcountSelectedRow?.Value), System.Drawing.Color.LightGray, 25);
                // The period line formats StartDate and EndDate through the translated format
                // string.
                sheet.Cells[2, 1].ToNewStyle(string.Format(TranslationSource.Instance["SupplierReportPeriodLineFormat"], this.StartDate, this.EndDate), System.Drawing.Color.LightGray, 25);
                sheet.Cells[3, 1].ToNewStyle(TranslationSource.Instance["SupplierReportDateColumn"], System.Drawing.Color.SkyBlue, 25);
                sheet.Cells[3, 2].ToNewStyle(TranslationSource.Instance["TransactionTypeLabel"], System.Drawing.Color.SkyBlue, 25);
                sheet.Cells[3, 3].ToNewStyle(TranslationSource.Instance["SupplierReportCreditColumn"], System.Drawing.Color.SkyBlue, 25);
                sheet.Cells[3, 4].ToNewStyle(TranslationSource.Instance["SupplierReportDebitColumn"], System.Drawing.Color.SkyBlue, 25);
                sheet.Cells[3, 5].ToNewStyle(TranslationSource.Instance["SupplierReportBalanceColumn"], System.Drawing.Color.SkyBlue, 25);
                sheet.Cells[3, 6].ToNewStyle(TranslationSource.Instance["SupplierReportTransactionNumberColumn"], System.Drawing.Color.SkyBlue, 25);

                int row = 4;
                foreach (var trans in transactions)
                {
                    // All values are written as formatted text, so amounts appear with two
                    // decimals and group separators as the current culture renders "N2".
                    sheet.Cells[row, 1].ToNewStyle(trans.Date.ToString("dd/MM/yyyy"), System.Drawing.Color.White, 25);
                    sheet.Cells[row, 2].ToNewStyle(trans.StrOperationType, System.Drawing.Color.White, 25);
                    sheet.Cells[row, 3].ToNewStyle(trans.Creditor.ToString("N2"), System.Drawing.Color.White, 25);
                    sheet.Cells[row, 4].ToNewStyle(trans.Debtor.ToString("N2"), System.Drawing.Color.White, 25);
                    sheet.Cells[row, 5].ToNewStyle(trans.Balance.ToString("N2"), System.Drawing.Color.White, 25);
                    sheet.Cells[row, 6].ToNewStyle(trans.OperationNumber.ToString(), System.Drawing.Color.White, 25);
                    row++;
                }

                // The total row sits right after the last data row, and its Balance cell is left
                // empty because a sum of running balances has no meaning.
                if (transactions.Any())
                {
                    sheet.Cells[row, 2].ToNewStyle(TranslationSource.Instance["SupplierReportTotalRowLabel"], System.Drawing.Color.LightGray, 25);
                    sheet.Cells[row, 3].ToNewStyle(totalCreditor.ToString("N2"), System.Drawing.Color.LightGreen, 25);
                    sheet.Cells[row, 4].ToNewStyle(totalDebtor.ToString("N2"), System.Drawing.Color.LightCoral, 25);
                    sheet.Cells[row, 5].ToNewStyle("", System.Drawing.Color.LightGray, 25);
                }

                // Saving writes the package to the FileInfo path given to the constructor.
                excel.Save();
            }
        }

        #region CanExcute

        /// <summary>
        /// Enables Search only for users who can view supplier account statements.
        /// </summary>
        private bool CanExcute()
        {
            return _currentUser.HasPermission(EnumPermission.ViewSupplierAccountsStatement);
        }

        /// <summary>
        /// Enables Export only while the grid has at least one row.
        /// </summary>
        private bool CanExportExcel()
        {
            return Transactions != null && Transactions.Count > 0;
        }

        #endregion

        #region Techniqal_Methods
        /// <summary>
        /// Recomputes both totals from the visible rows, or sets both to zero when the grid is
        /// empty or null. Example: rows with creditor 1000 and 0 and debtor 400 and 250 give
        /// TotalCreditor 1000 and TotalDebtor 650.
        /// </summary>
        private void UpdateTotals()
        {
            if (Transactions == null || Transactions.Count == 0)
            {
                TotalCreditor = 0;
                TotalDebtor = 0;
                return;
            }

            TotalCreditor = Transactions.Sum(t => t.Creditor);
            TotalDebtor = Transactions.Sum(t => t.Debtor);
        }

        #endregion
    }
}
