/*
 * A supplier ledger screen. Typing into AccountSearchValue starts FilterAccountAsync, which fills
 * AccountRows. The chosen account then drives SearchAsync, which loads the ledger, turns each
 * entry into a LedgerEntryRow and recomputes the totals and closing balance through UpdateTotals.
 * For the selected row, the user can open the matching document report window through
 * GetOperationDetailsAsync, or see a short modified/cancelled notice through ShowEditHistoryAsync.
 * Every service call opens its own app scope with autoSave off and disposes it when done.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Account.Report;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport.V2
{
    /// <summary>
    /// Holds the filter inputs, the ledger rows and the computed totals; the constructor creates
    /// all three commands.
    /// </summary>
    public class IndexViewModelV2 : NotifyPropertyChanged
    {
        /// <summary>
        /// Opens app scopes for service calls and is also used to show messages and log errors.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Only CanExecute checks this user, so only the search command depends on its permissions.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModelV2()
        {
            _services = new ERPServices();
            // The period starts on the first day of the current month at midnight, for example the
            // 1st when the screen opens on the 17th.
            _startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).Date;
            // Only SearchCommand has a CanExecute guard; the other two commands run without a
            // permission check.
            SearchCommand = new RelayCommand(SearchAsync, CanExecute);
            GetOperationDetailsCommand = new RelayCommand(GetOperationDetailsAsync);
            ShowEditHistoryCommand = new RelayCommand(ShowEditHistoryAsync);
        }

        /// <summary>
        /// Runs the default constructor first so the commands and dates are set, then makes the
        /// given account the only row and selects it; no search starts automatically.
        /// </summary>
        public IndexViewModelV2(KeyValuePair preselectedAccount) : this()
        {
            AccountRows.Add(preselectedAccount);
            // AccountRows was empty, so First() is the account just added.
            AcountSelectedRow = AccountRows.First();
        }

        #region Properties

        private ObservableCollection<LedgerEntryRow> _entries = new();
        /// <summary>
        /// Assigning a new collection recomputes the totals. Clear and Replace on the existing
        /// collection do not pass through this setter, which is why SearchAsync calls UpdateTotals
        /// itself.
        /// </summary>
        public ObservableCollection<LedgerEntryRow> Entries
        {
            get => _entries;
            set
            {
                _entries = value;
                OnPropertyChange(nameof(Entries));
                UpdateTotals();
            }
        }

        private LedgerEntryRow _selectedEntry;
        public LedgerEntryRow SelectedEntry
        {
            get => _selectedEntry;
            set
            {
                _selectedEntry = value;
                OnPropertyChange(nameof(SelectedEntry));
            }
        }

        /// <summary>
        /// Only SearchAsync assigns this; UpdateTotals falls back to it when there are no rows.
        /// </summary>
        private decimal _openingBalance;
        public decimal OpeningBalance
        {
            get => _openingBalance;
            private set { _openingBalance = value; OnPropertyChange(nameof(OpeningBalance)); }
        }

        private decimal _totalCreditor;
        public decimal TotalCreditor
        {
            get => _totalCreditor;
            private set { _totalCreditor = value; OnPropertyChange(nameof(TotalCreditor)); }
        }

        private decimal _totalDebtor;
        public decimal TotalDebtor
        {
            get => _totalDebtor;
            private set { _totalDebtor = value; OnPropertyChange(nameof(TotalDebtor)); }
        }

        /// <summary>
        /// Copied from the last row's Balance when rows exist; it is not recomputed from the
        /// opening balance and the totals.
        /// </summary>
        private decimal _closingBalance;
        public decimal ClosingBalance
        {
            get => _closingBalance;
            private set { _closingBalance = value; OnPropertyChange(nameof(ClosingBalance)); }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;
            set { _startDate = value; OnPropertyChange(nameof(StartDate)); }
        }

        /// <summary>
        /// Includes the current time of day, not midnight.
        /// </summary>
        private DateTime _endDate = DateTime.Now;
        public DateTime EndDate
        {
            get => _endDate;
            set { _endDate = value; OnPropertyChange(nameof(EndDate)); }
        }

        private string _accountSearchValue;
        public string AccountSearchValue
        {
            get => _accountSearchValue;
            set
            {
                // Repeated writes of the same text do nothing, so they trigger no lookup.
                if (_accountSearchValue != value)
                {
                    _accountSearchValue = value;
                    OnPropertyChange(nameof(AccountSearchValue));
                    // Blank or whitespace text never triggers a lookup, and the existing
                    // AccountRows stay as they are.
                    if (!string.IsNullOrWhiteSpace(_accountSearchValue))
                    {
                        // No lookup runs when the text equals the selected account's Value.
                        if (AcountSelectedRow?.Value != value)
                        {
                            // GetAwaiter() does not wait, so the lookup runs without being
                            // awaited. Errors are caught inside FilterAccountAsync, and each
                            // lookup that completes replaces AccountRows in the order it finishes.
                            FilterAccountAsync().GetAwaiter();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Key is sent as SupplierId in the ledger filter.
        /// </summary>
        private ObservableCollection<KeyValuePair> _accountRows = new();
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get => _accountRows;
            set { _accountRows = value; OnPropertyChange(nameof(AccountRows)); }
        }

        /// <summary>
        /// When this is null, SearchAsync stops right after clearing the grid.
        /// </summary>
        private KeyValuePair _accountSelectedRow;
        public KeyValuePair AcountSelectedRow
        {
            get => _accountSelectedRow;
            set
            {
                _accountSelectedRow = value;
                OnPropertyChange(nameof(AcountSelectedRow));
            }
        }

        #endregion

        #region Commands

        public RelayCommand SearchCommand { get; }
        public RelayCommand GetOperationDetailsCommand { get; }
        public RelayCommand ShowEditHistoryCommand { get; }

        #endregion

        #region Operations

        /// <summary>
        /// Clears the grid, opening balance and totals first, so a failed or rejected query leaves
        /// empty results rather than the previous supplier's rows.
        /// </summary>
        public async Task SearchAsync()
        {
            Entries.Clear();
            OpeningBalance = decimal.Zero;
            // Recomputes with the zeroed opening balance, so the closing balance also shows 0
            // while the grid is empty.
            UpdateTotals();

            // Checked after the clearing, so having no account selected leaves an empty grid and
            // zero totals.
            if (AcountSelectedRow == null)
                return;

            var model = new Core.Models.Supplier.SupplierReport.FilterModel
            {
                SupplierId = AcountSelectedRow.Key,
                StartDate = StartDate,
                EndDate = EndDate
            };

            try
            {
                Response<Core.Models.Supplier.SupplierReport.SupplierLedgerResult> response;
                // The scope is disposed before the response is handled. With autoSave off, nothing
                // is saved by it.
                using (var app = await _services.InitializeAsync(autoSave: false))
                {
                    response = await app.Supplier.GetSupplierLedgerAsync(model);
                }

                // The service's message is shown and the grid stays empty.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Set before UpdateTotals because the empty case copies it. For example, an
                // opening balance of 500 with no entries gives a closing balance of 500.
                OpeningBalance = response.Model.OpeningBalance;
                // Service order is kept, so the last row here is the one whose Balance becomes the
                // closing balance.
                var rows = response.Model.Entries.Select(LedgerEntryRow.FromModel).ToList();
                Entries.Replace(rows);
                UpdateTotals();
            }
            catch (Exception ex)
            {
                // Logs the filter model with the exception; the user gets no message from this
                // screen.
                _services.LogError("SupplierReportV2 / SearchAsync", model, ex);
            }
        }

        private async Task FilterAccountAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(autoSave: false);
                // Sends the current AccountSearchValue, read when the call is made, to the account
                // filter on the purchase invoice service.
                var response = await app.PurchaseInvoice.FilterAccountMAsync(AccountSearchValue);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Fills the existing collection instead of assigning a new one, so bindings to
                // AccountRows keep the same instance.
                AccountRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                // No model is logged, only the exception.
                _services.LogError("SupplierReportV2 / FilterAccountAsync", null, ex);
            }
        }

        public async Task GetOperationDetailsAsync()
        {
            // With no row selected, the user is asked to choose a ledger row first.
            if (SelectedEntry == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            // Rows with operation number 0 are ignored without any message.
            if (SelectedEntry.OperationNumber == 0)
                return;

            try
            {
                // One scope serves whichever branch runs and is disposed when the method exits,
                // including on the early returns inside the switch.
                using var app = await _services.InitializeAsync(autoSave: false);

                // Each family maps to a lookup by operation number and a report window opened with
                // Show, so the ledger screen stays usable.
                switch (SelectedEntry.Family)
                {
                    case OperationFamily.SalesInvoice:
                        var sales = await app.AccountTreeReport.GetSalesInvoiceAsync(SelectedEntry.OperationNumber);
                        // A null model opens nothing and shows no message, unlike the two manual
                        // branches below.
                        if (sales.Model != null)
                            new SalesInvoiceReport(sales.Model).Show();
                        break;

                    case OperationFamily.PurchaseInvoice:
                        var purchase = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(SelectedEntry.OperationNumber);
                        if (purchase.Model != null)
                            new PurchasInvoiceReport(purchase.Model).Show();
                        break;

                    case OperationFamily.ReceiptVoucher:
                        // Receipt and exchange vouchers share the same lookup and window; only the
                        // VoucherType passed in tells them apart.
                        var receipt = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Receive, SelectedEntry.OperationNumber);
                        if (receipt.Model != null)
                            new VoucherReport(receipt.Model).Show();
                        break;

                    case OperationFamily.ExchangeVoucher:
                        var exchange = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Exchange, SelectedEntry.OperationNumber);
                        if (exchange.Model != null)
                            new VoucherReport(exchange.Model).Show();
                        break;

                    case OperationFamily.RecoveredPurchase:
                        var recoveredPurchase = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(SelectedEntry.OperationNumber);
                        if (recoveredPurchase.Model != null)
                            new RecoveredPurchaseReport(recoveredPurchase.Model).Show();
                        break;

                    case OperationFamily.RecoveredSale:
                        var recoveredSale = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(SelectedEntry.OperationNumber);
                        if (recoveredSale.Model != null)
                            new RecoveredSaleReport(recoveredSale.Model).Show();
                        break;

                    case OperationFamily.ManualRecoveredSale:
                        // Manual returns are found through their list query filtered by Number,
                        // and the first match is used.
                        var reponseSales = await app.ManualRecoveredSales.IndexAsync(new Core.Models.ManualRecoveredSales.FilterModel() { Number = SelectedEntry.OperationNumber });
                        var manualSales = reponseSales.IsValid ? reponseSales.Model.FirstOrDefault() : null;

                        // Both an invalid response and an empty result end here with the not-found
                        // message.
                        if (manualSales == null)
                        {
                            _services.DisplayMessage(Core.Resources.Messages.GeneralNotFound);
                            return;
                        }

                        // The report window is given that screen's own view model, so its details
                        // must be loaded before the window is shown.
                        var manualSaleViewModel = new ViewModel.ManualRecoveredSales.IndexViewModel() { SelectedManualRecoveredSale = manualSales };
                        await manualSaleViewModel.LoadSelectedDetailsAsync();
                        new ManualRecoveredSaleReport(manualSaleViewModel).Show();
                        break;

                    case OperationFamily.ManualRecoveredPurchase:
                        var responsePurchase = await app.ManualRecoveredPurchases.IndexAsync(new Core.Models.ManualRecoveredPurchases.FilterModel() { Number = SelectedEntry.OperationNumber });
                        var manualPurchase = responsePurchase.IsValid ? responsePurchase.Model.FirstOrDefault() : null;

                        if (manualPurchase == null)
                        {
                            _services.DisplayMessage(Core.Resources.Messages.GeneralNotFound);
                            return;
                        }

                        var manualPurchaseViewModel = new ViewModel.ManualRecoveredPurchases.IndexViewModel() { SelectedManualRecoveredPurchase = manualPurchase };
                        await manualPurchaseViewModel.LoadSelectedDetailsAsync();
                        new ManualRecoveredPurchaseReport(manualPurchaseViewModel).Show();
                        break;

                    // Covers families without a branch above, such as StartedBalance,
                    // InterBranchTransfer and AccountTransfer.
                    default:
                        _services.DisplayMessage(TranslationSource.Instance["NoDocumentForOperationTypeMessage"]);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the selected entry as context for the error.
                _services.LogError("SupplierReportV2 / GetOperationDetailsAsync", SelectedEntry, ex);
            }
        }

        public async Task ShowEditHistoryAsync()
        {
            if (SelectedEntry == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            // Only rows flagged as modified or cancelled produce the notice.
            if (!SelectedEntry.WasModified && !SelectedEntry.IsCancelled)
            {
                _services.DisplayMessage(TranslationSource.Instance["NoModificationsOnDocumentMessage"]);
                return;
            }

            // The number prefix is followed by one status text, and cancelled wins over modified.
            // A row that is both cancelled and modified reads as cancelled.
            string message = string.Format(TranslationSource.Instance["DocumentNumberPrefixFormat"], SelectedEntry.OperationNumber)
                + (SelectedEntry.IsCancelled ? TranslationSource.Instance["DocumentCancelledText"] : TranslationSource.Instance["DocumentModifiedText"]);

            _services.DisplayMessage(message);
            // Awaits a task that is already complete; nothing in this method is truly
            // asynchronous.
            await Task.CompletedTask;
        }

        private void UpdateTotals()
        {
            // With no rows, both totals are 0 and the closing balance equals the opening balance.
            if (Entries == null || Entries.Count == 0)
            {
                TotalCreditor = 0;
                TotalDebtor = 0;
                ClosingBalance = OpeningBalance;
                return;
            }

            // Plain sums over all rows, for example creditor amounts of 100 and 50 give a
            // TotalCreditor of 150.
            TotalCreditor = Entries.Sum(e => e.Creditor);
            TotalDebtor = Entries.Sum(e => e.Debtor);
            // Relies on the service's row order and running balances. Rows with balances 300 then
            // 250 give a closing balance of 250.
            ClosingBalance = Entries.Last().Balance; // آخر رصيد في الكشف
        }

        private bool CanExecute()
        {
            // Enables the search command only for users who have the supplier report view
            // permission.
            return _currentUser.HasPermission(Core.EnumPermission.SupplierReportViewAccess);
        }

        #endregion
    }

    /// <summary>
    /// A display row for one ledger entry, built by FromModel. Its properties are plain
    /// auto-properties, so they send no change notifications.
    /// </summary>
    public class LedgerEntryRow : NotifyPropertyChanged
    {
        public Guid OperationId { get; set; }
        public int OperationNumber { get; set; }
        public OperationFamily Family { get; set; }
        public DateTime Date { get; set; }
        public decimal Creditor { get; set; }
        public decimal Debtor { get; set; }
        public decimal Balance { get; set; }
        public bool WasModified { get; set; }
        public bool IsCancelled { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// اسم العملية للعرض في DataGrid
        /// </summary>
        public string FamilyDisplay
        {
            // Most families use a translation key, while the two manual return families use the
            // Titles resources. Any unlisted family falls back to the generic "other" text.
            get
            {
                return Family switch
                {
                    OperationFamily.SalesInvoice => TranslationSource.Instance["SalesInvoiceTitle"],
                    OperationFamily.PurchaseInvoice => TranslationSource.Instance["PurchaseInvoiceTitle"],
                    OperationFamily.ReceiptVoucher => TranslationSource.Instance["ReceiptVoucherTitle"],
                    OperationFamily.ExchangeVoucher => TranslationSource.Instance["ExchangeVoucherTitle"],
                    OperationFamily.RecoveredSale => TranslationSource.Instance["RecoveredSaleTitle"],
                    OperationFamily.RecoveredPurchase => TranslationSource.Instance["RecoveredPurchaseTitle"],
                    OperationFamily.ManualRecoveredSale => Titles.ManualRecoveredSale,
                    OperationFamily.ManualRecoveredPurchase => Titles.ManualRecoveredPurchase,
                    OperationFamily.StartedBalance => TranslationSource.Instance["StartedBalanceTitle"],
                    OperationFamily.InterBranchTransfer => TranslationSource.Instance["InterBranchTransferTitle"],
                    OperationFamily.AccountTransfer => TranslationSource.Instance["AccountTransferTitle"],
                    _ => TranslationSource.Instance["OperationFamilyOther"]
                };
            }
        }

        /// <summary>
        /// حالة المستند: ملغى / معدّل / عادي
        /// </summary>
        public string StatusDisplay
        {
            get
            {
                // Cancelled is checked before modified, and an ordinary row gets an empty string.
                if (IsCancelled)
                    return TranslationSource.Instance["LedgerStatusCancelled"];
                if (WasModified)
                    return TranslationSource.Instance["LedgerStatusModified"];
                return "";
            }
        }

        /// <summary>
        /// Copies each field of the service entry one to one and is used by SearchAsync through
        /// Select.
        /// </summary>
        public static LedgerEntryRow FromModel(Core.Models.Supplier.SupplierReport.SupplierLedgerEntry e)
        {
            return new LedgerEntryRow
            {
                OperationId = e.OperationId,
                OperationNumber = e.OperationNumber,
                Family = e.Family,
                Date = e.Date,
                Creditor = e.Creditor,
                Debtor = e.Debtor,
                Balance = e.Balance,
                WasModified = e.WasModified,
                IsCancelled = e.IsCancelled,
                Note = e.Note,
            };
        }
    }

}
