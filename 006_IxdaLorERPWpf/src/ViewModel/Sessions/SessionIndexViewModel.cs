/*
 * Drives a WPF screen that searches work sessions, lists the operations recorded in a selected
 * session, and opens report windows for them. A search builds a filter from the bound properties
 * and the current page, then calls `app.Sessions` through a service context created per call and
 * disposed afterwards. The results replace the bound collections. The session list and the detail
 * list each have their own PaginationState, whose reload callback is the matching Reload method,
 * and their own busy flag that blocks overlapping fetches. The detail methods depend on
 * SelectedSession, so a session must be chosen in the list before details or reports can load.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.SessionDetails;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Sessions.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SessionIndexViewModel: NotifyPropertyChanged
    {
        /// <summary>
        /// Creates a fresh application context on each InitializeAsync call, and also shows
        /// messages and logs errors for every method here.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// The shared signed-in user supplies the UserId sent with each session search and the
        /// permission checked by CanView.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private string _userName;
        private ObservableCollection<SessionOutPutModel> _sessionRows = new();
        private SessionOutPutModel _selectedSession;
        /// <summary>
        /// Both dates start at the moment the view model is built, so the first search sends that
        /// moment as both bounds until the user changes them.
        /// </summary>
        private DateTime? _startDate = DateTime.Now;
        private DateTime? _endDate = DateTime.Now;
        public PaginationState Pagination { get; }
        public PaginationState SessionDetailsPagination { get; }
        /// <summary>
        /// Busy flag for the session list, set to false while a fetch runs. It is restored to true
        /// on every exit path of ReloadAsync (invalid response, success or exception), or later
        /// searches would be ignored for good.
        /// </summary>
        private bool _isAllowedToGetData = true;
        /// <summary>
        /// The same kind of busy flag as IsAllowedToGetData, kept separately so the session list
        /// and detail list can load independently.
        /// </summary>
        private bool _isAllowedToGeSessionDetailstData = true;
        private ObservableCollection<SessionDetailOutputModel> _sessionDetailRows = new();
        private string _paymentAccountName;
        private SessionDetailOutputModel _sessionDetailSelectedRow;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRows = new();
        public SessionIndexViewModel()
        {
            _services = new ERPServices();
            // Each pager gets its reload method as a callback, so changing page re-runs the search
            // with the stored filters and skips the reset-to-first-page step that the Search
            // methods perform.
            Pagination = new PaginationState(ReloadAsync);
            SessionDetailsPagination = new PaginationState(ReloadSessionDetailsAsync);
            // Every command except GetOperationDetailsCommand is enabled only while CanView grants
            // the SessionSearch permission.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            SearchSessionDetailCommand = new RelayCommand(SearchSessionDetailAsync, CanView);
            PrintSessionReportCommand = new RelayCommand(PrintSessionReportAsync, CanView);
            ClearCommand = new RelayCommand(ClearAsync, CanView);
            ClearSessionDetailCommand = new RelayCommand(ClearSessionDetailAsync, CanView);
            // No CanExecute is given, so opening an operation's report is never disabled by the
            // permission check.
            GetOperationDetailsCommand = new RelayCommand(GetOperationDetailsAsync);
        }
        public RelayCommand SearchCommand { get; }
        public RelayCommand SearchSessionDetailCommand { get; }
        public RelayCommand PrintSessionReportCommand { get; }
        public RelayCommand ClearCommand { get; }
        public RelayCommand ClearSessionDetailCommand { get; }
        public RelayCommand GetOperationDetailsCommand { get; }

        public ObservableCollection<SessionOutPutModel> SessionRows
        {
            get { return _sessionRows; }
            set { _sessionRows = value;OnPropertyChange(this, nameof(SessionRows)); }
        }
        public SessionOutPutModel SelectedSession
        {
            get { return _selectedSession; }
            set { _selectedSession = value;OnPropertyChange(this, nameof(SelectedSession)); }
        }

        public ObservableCollection<SessionDetailOutputModel> SessionDetailRows
        {
            get { return _sessionDetailRows; }
            set { _sessionDetailRows = value; OnPropertyChange(this, nameof(SessionDetailRows)); }
        }
        public SessionDetailOutputModel SessionDetailSelectedRow
        {
            get { return _sessionDetailSelectedRow; }
            set { _sessionDetailSelectedRow = value; OnPropertyChange(this, nameof(SessionDetailSelectedRow)); }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRows
        {
            get { return _sessionDetailReportRows; }
            set { _sessionDetailReportRows = value; OnPropertyChange(this, nameof(SessionDetailReportRows)); }
        }
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; OnPropertyChange(this, nameof(UserName)); }
        }
        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value; OnPropertyChange(this, nameof(StartDate)); }
        }
        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChange(this, nameof(EndDate)); }
        }
        public string PaymentAccountName
        {
            get { return _paymentAccountName; }
            set { _paymentAccountName = value; OnPropertyChange(this, nameof(PaymentAccountName)); }
        }

        /// <summary>
        /// Exposed as a bindable property, presumably so the view can reflect that a session fetch
        /// is in progress.
        /// </summary>
        public bool IsAllowedToGetData
        {
            get { return _isAllowedToGetData; }
            set { _isAllowedToGetData = value; OnPropertyChange(this, nameof(IsAllowedToGetData)); }
        }
        public bool IsAllowedToGeSessionDetailstData
        {
            get { return _isAllowedToGeSessionDetailstData; }
            set { _isAllowedToGeSessionDetailstData = value; OnPropertyChange(this, nameof(IsAllowedToGeSessionDetailstData)); }
        }

        /// <summary>
        /// Opens the report window that matches the selected detail row's operation type. It
        /// fetches the document by OperationNumber through `app.AccountTreeReport`. Operation types
        /// not listed in the switch do nothing. A response whose Model is null opens no window and
        /// shows no message.
        /// </summary>
        public async Task GetOperationDetailsAsync()
        {
            // With no row selected, the user is told to select one, and no service context is
            // created.
            if (SessionDetailSelectedRow == null)
            {
                _services.DisplayMessage(Messages.IsSelected);
                return;
            }
            try
            {
                using (var app = await _services.InitializeAsync())
                {

                    var operationNo = SessionDetailSelectedRow.OperationNumber;

                    switch (SessionDetailSelectedRow.OperationType)
                    {
                        // Sale bills and sale returns both resolve to a sales invoice lookup by
                        // the same number and share one report window.
                        case OperationType.SaleBill:
                        case OperationType.SaleInvoiceRetur:
                            var salesInvoice = await app.AccountTreeReport.GetSalesInvoiceAsync(operationNo);
                            if (salesInvoice.Model != null)
                            {
                                var salesInvoiceReportWindow = new SalesInvoiceReport(salesInvoice.Model);
                                salesInvoiceReportWindow.Show();
                            }
                            break;
                        case OperationType.PurchaseBill:
                            var purchaseInvoice = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(operationNo);
                            if (purchaseInvoice.Model != null)
                            {
                                var purchaseInvoiceReportWindow = new PurchasInvoiceReport(purchaseInvoice.Model);
                                purchaseInvoiceReportWindow.Show();
                            }
                            break;

                        // Output and input operations both load a voucher with the same call, and
                        // only the VoucherType differs: Exchange for output and Receive for input.
                        case OperationType.OutPut:
                            var outPut = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Exchange, operationNo);
                            if (outPut.Model != null)
                            {
                                var outPutVocherReportWindow = new VoucherReport(outPut.Model);
                                outPutVocherReportWindow.Show();
                            }
                            break;

                        case OperationType.InPut:
                            var inPut = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Receive, operationNo);
                            if (inPut.Model != null)
                            {
                                var inPutVocherReportWindow = new VoucherReport(inPut.Model);
                                inPutVocherReportWindow.Show();
                            }
                            break;

                        case OperationType.RecoveredPurchase:
                            var recoveredPurchase = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(operationNo);
                            if (recoveredPurchase.Model != null)
                            {
                                var recoveredPurchaseInvoiceReportWindow = new RecoveredPurchaseReport(recoveredPurchase.Model);
                                recoveredPurchaseInvoiceReportWindow.Show();
                            }
                            break;

                        case OperationType.RecoveredSale:
                            var recoveredSale = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(operationNo);
                            if (recoveredSale.Model != null)
                            {
                                var recoveretInvoiceReportWindow = new RecoveredSaleReport(recoveredSale.Model);
                                recoveretInvoiceReportWindow.Show();
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or the window creation is logged and not shown to the
                // user, so a failed open leaves the screen unchanged.
                _services.LogError("Account / SearchAccountDetailAsync", null, ex);
            }
        }
        /// <summary>
        /// When both dates are set, it checks them with DateTimeHelper.CompareDate and stops with a
        /// message if that reports a conflict. A missing date on either side skips the check
        /// entirely.
        /// </summary>
        public async Task SearchAsync()
        {
            if (StartDate.HasValue)
            {
                if (EndDate.HasValue && DateTimeHelper.CompareDate(StartDate, EndDate))
                {
                    _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                    return;
                }
            }
            // The page is reset before reloading because ReloadAsync reads Pagination.CurrentPage.
            // If a user is on page 3 and searches with new filters, the request starts again at
            // the first page instead of asking for page 3 of a possibly shorter result.
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }
        /// <summary>
        /// Loads one page of sessions for the current filters, and is also called directly by the
        /// pager. If a fetch is already running it returns at once, without queuing, so a second
        /// click during a load is dropped.
        /// </summary>
        private async Task ReloadAsync()
        {
            if (!IsAllowedToGetData)
            {
                return;
            }
            // The filter is built from the current property values before the busy flag is set, so
            // edits made while the request is in flight affect only the next search.
            var filterModel = new SessionFilterModel()
            {
                UserId = _currentUser.Id,
                UserName = UserName,
                StartDate = StartDate,
                EndDate = EndDate,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };
            try
            {
                IsAllowedToGetData = false;
                using (var app = await _services.InitializeAsync())
                {
                    var info = await app.Sessions.SearchAsync(filterModel);
                    // A failed validation shows the service's message and leaves the current rows
                    // and total as they were.
                    if (!info.IsValid)
                    {
                        _services.DisplayMessage(info);
                        IsAllowedToGetData = true;
                        return;
                    }
                    // Count() enumerates Data to test for emptiness. An empty result clears the
                    // existing bound collection in place and sets the total to 0, so the pager
                    // shows no pages.
                    if (info.Model.Data.Count() < 1)
                    {
                        SessionRows.Clear();
                        Pagination.UpdateTotal(0);
                    }
                    else
                    {
                        // A non-empty result replaces the whole collection, and the setter raises
                        // the change notification so the grid rebinds. The pager takes the
                        // server's Total, not the row count of this page.
                        SessionRows = new ObservableCollection<SessionOutPutModel>(info.Model.Data);
                        Pagination.UpdateTotal(info.Model.Total);
                    }

                    IsAllowedToGetData = true;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SessionIndexViewModel / SearchAsync ", null, ex);
                IsAllowedToGetData = true;
            }
        }
        /// <summary>
        /// Requires a selected session, then starts its details from the first page for the same
        /// reason SearchAsync resets its pager.
        /// </summary>
        public async Task SearchSessionDetailAsync()
        {
            if (SelectedSession == null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }
            SessionDetailsPagination.ResetToFirstPage();
            await ReloadSessionDetailsAsync();
        }
        /// <summary>
        /// Loads one page of operations for SelectedSession, filtered by PaymentAccountName. It
        /// follows the same busy-flag and empty-result rules as ReloadAsync, applied to the detail
        /// collection and pager.
        /// </summary>
        private async Task ReloadSessionDetailsAsync()
        {
            if (!IsAllowedToGeSessionDetailstData)
            {
                return;
            }
            // Returns silently, unlike SearchSessionDetailAsync, because this path is also reached
            // from pager callbacks where no prompt is wanted.
            if (SelectedSession == null)
            {
                return;
            }
            var filterModel = new SessionDetailFilterModel()
            {
                SessionId = SelectedSession.Id,
                PaymentAccountName = PaymentAccountName,
                CurrentPage = SessionDetailsPagination.CurrentPage,
                PageSize = SessionDetailsPagination.PageSize,
            };
            try
            {
                IsAllowedToGeSessionDetailstData = false;
                using (var app = await _services.InitializeAsync())
                {
                    var info = await app.Sessions.SearchSessionDetailAsync(filterModel);
                    if(!info.IsValid)
                    {
                        _services.DisplayMessage(info);
                        IsAllowedToGeSessionDetailstData = true;
                        return;
                    }
                    // An empty page clears SessionDetailRows in place and zeroes the detail
                    // pager's total. Otherwise the collection is replaced and the server total is
                    // used.
                    if (info.Model.Data.Count() < 1)
                    {
                        SessionDetailRows.Clear();
                        SessionDetailsPagination.UpdateTotal(0);
                    }
                    else
                    {
                        SessionDetailRows = new ObservableCollection<SessionDetailOutputModel>(info.Model.Data);
                        SessionDetailsPagination.UpdateTotal(info.Model.Total);
                    }

                    IsAllowedToGeSessionDetailstData = true;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SessionIndexViewModel / SearchSessionDetailAsync ", null, ex);
                IsAllowedToGeSessionDetailstData = true;
            }
        }

        /// <summary>
        /// Fetches the selected session's report and flattens its PaymentAccounts into grid rows
        /// with the ToGrid extension. An invalid response shows a message and keeps the previous
        /// report rows.
        /// </summary>
        public async Task DisplaySessionReportAsync()
        {
            if (SelectedSession == null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Sessions.GetSessionReportAsync(SelectedSession.Id);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    // Assigning a new collection through the property raises the change
                    // notification, so a bound grid picks up the new rows.
                    SessionDetailReportRows =
                        new ObservableCollection<SessionDetailGridRow>(response.Model.PaymentAccounts.ToGrid());
                }
              
            }
            catch (Exception ex)
            {
                _services.LogError("SessionIndexViewModel / DisplaySessionReportAsync ",null, ex);
            }
          
        }

        /// <summary>
        /// Fetches the same session report as DisplaySessionReportAsync, but passes the model to
        /// the SessionReport view instead of filling the grid rows.
        /// </summary>
        public async Task PrintSessionReportAsync()
        {
            if(SelectedSession == null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Sessions.GetSessionReportAsync(SelectedSession.Id);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    // The SessionReport instance is built from the fetched model while the service
                    // context is still open.
                    new SessionReport(response.Model);
                }
             
            }
            catch (Exception ex)
            {
                _services.LogError("SessionIndexViewModel / PrintSessionReportAsync ",null, ex);
            }
        }
        /// <summary>
        /// Empties the user-name filter and both dates, then searches. Because the dates are now
        /// null, the date check in SearchAsync is skipped and every date is included.
        /// </summary>
        private async Task ClearAsync()
        {
            UserName = string.Empty;
            StartDate = null;
            EndDate = null;
            await SearchAsync();
        }

        /// <summary>
        /// Clears only the payment-account filter and re-runs the detail search. With no session
        /// selected, this ends in the select-session message.
        /// </summary>
        private async Task ClearSessionDetailAsync()
        {
            PaymentAccountName = string.Empty;
            await SearchSessionDetailAsync();
        }
        /// <summary>
        /// Used as the CanExecute of the search, print and clear commands. It only checks the
        /// SessionSearch permission and does not look at the busy flags.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.SessionSearch);
        }
    }
}
