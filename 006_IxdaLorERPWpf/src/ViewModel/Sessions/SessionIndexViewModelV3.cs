/*
 * Drives a WPF screen that reports what one user did over a chosen time window. It loads the user
 * list, asks the Sessions service for a session report filtered by user and date-time range, and
 * splits the returned rows by OperationType into ten grids, one per kind of operation. Each grid
 * has a row collection, a Visibility flag that is true when that collection has rows, and a
 * selected-row property whose setter opens a report window for the clicked operation through
 * GetOperationDetailsAsync. A busy flag is lowered while a search runs and raised again on every
 * way out. All four commands share one permission check, and each service call opens its own app
 * scope from ERPServices and disposes it.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SessionDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Sessions.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SessionIndexViewModelV3 : NotifyPropertyChanged
    {

        #region Fields
        /// <summary>
        /// Taken from WpfCurrentUser.Shared in the constructor. Its Id picks whose user list
        /// LoadAsync fetches, and its permissions decide CanView.
        /// </summary>
        private readonly ICurrentUser? _currentUser;
        /// <summary>
        /// Created once per view model. Every method calls InitializeAsync on it to get a
        /// disposable app scope, and also uses it to show messages and log errors.
        /// </summary>
        private readonly ERPServices _services;
        private ObservableCollection<SessionOutPutModel>? _sessionRows;
        private ObservableCollection<KeyValuePair>? _userRows;
        private string? _userName;
        private bool _isAllowedToGetData;
        private SessionOutPutModel? _selectedSession;
        /// <summary>
        /// Busy flag for the detail search. SearchSessionDetailAsync sets it to false while its
        /// request is in flight and back to true on every exit path.
        /// </summary>
        private bool _isAllowedToGeSessionDetailstData;
        private ObservableCollection<SessionDetailOutputModel>? _sessionDetailRows;
        private string? _paymentAccountName;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRows;
        /// <summary>
        /// Only the hour, minute and second of these two reach the search. Their date parts are
        /// ignored, because the day comes from _fromDate and _toDate.
        /// </summary>
        private DateTime _fromHour;
        private DateTime _toHour;
        /// <summary>
        /// Only the calendar day of these two is used by SearchSessionDetailAsync. The time of day
        /// comes from the hour fields above.
        /// </summary>
        private DateTime _fromDate;
        private DateTime _toDate;
        private KeyValuePair? _userSelected;
        /// <summary>
        /// One collection per OperationType that the search separates out. Each is replaced
        /// wholesale on a search, never edited in place, and that is what keeps its Visibility flag
        /// in step.
        /// </summary>
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportSaleBillRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRecoveredSaleRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportPurchaseBillRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRecoveredPurchaseRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportExchangeVoucherRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportReceiptVoucherRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportUpdateSaleBillRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportUpdatePurchaseBillRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportCancelReceiptVoucherRows;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportCancelExchangeVoucherRows;
        /// <summary>
        /// The row the user picked in each grid. Setting one to a non-null row opens the report
        /// window for that row's operation.
        /// </summary>
        private SessionDetailGridRow? _sessionDetailReportSaleBillSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportRecoveredSaleSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportPurchaseBillSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportRecoveredPurchaseSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportExchangeVoucherSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportReceiptVoucherSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportUpdateSaleBillSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportUpdatePurchaseBillSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportCancelReceiptVoucherSelectedRow;
        private SessionDetailGridRow? _sessionDetailReportCancelExchangeVoucherSelectedRow;
        #endregion

        #region Ctor 
        public SessionIndexViewModelV3()
        {
            _currentUser = WpfCurrentUser.Shared;
            _sessionRows = new ObservableCollection<SessionOutPutModel>();
            _userRows = new ObservableCollection<KeyValuePair>();
            _isAllowedToGetData = true;
            _isAllowedToGeSessionDetailstData = true;
            _sessionDetailRows = new ObservableCollection<SessionDetailOutputModel>();
            _sessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>();
            var dateTime = DateTime.Now;
            // The default window is today from 00:00:00 to 23:59:59. FromDate and ToDate hold
            // today's date, and FromHour and ToHour supply the times. AddHours(0) leaves midnight
            // unchanged.
            _fromHour = dateTime.Date.AddHours(0);
            dateTime = DateTime.Now;
            _toHour = dateTime.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            _sessionDetailReportSaleBillRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportRecoveredSaleRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportPurchaseBillRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportRecoveredPurchaseRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportUpdateSaleBillRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportUpdatePurchaseBillRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportCancelReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _sessionDetailReportCancelExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>();

            // Every command uses CanView, so a user without the Account permission can run none of
            // them.
            _services = new ERPServices();
            SearchSessionDetailCommand = new RelayCommand(SearchSessionDetailAsync, CanView);
            PrintSessionReportCommand = new RelayCommand(PrintSessionReportAsync, CanView);
            ClearCommand = new RelayCommand(ClearAsync, CanView);
            ClearSessionDetailCommand = new RelayCommand(ClearSessionDetailAsync, CanView);
        }
        #endregion

        #region Commands
        public RelayCommand SearchSessionDetailCommand { get; }
        public RelayCommand PrintSessionReportCommand { get; }
        public RelayCommand ClearCommand { get; }
        public RelayCommand ClearSessionDetailCommand { get; }
        #endregion

        #region Properties
        public ObservableCollection<SessionOutPutModel> SessionRows
        {
            get => _sessionRows;
            set
            {
                _sessionRows = value;
                OnPropertyChange(this);
            }
        }
        public SessionOutPutModel? SelectedSession
        {
            get => _selectedSession;
            set
            {
                _selectedSession = value;
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<KeyValuePair> UserRows
        {
            get => _userRows;
            set
            {
                _userRows = value;
                OnPropertyChange(this);
            }
        }
        public KeyValuePair? UserSelected
        {
            get => _userSelected;
            set
            {
                _userSelected = value;
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<SessionDetailOutputModel> SessionDetailRows
        {
            get => _sessionDetailRows;
            set
            {
                _sessionDetailRows = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// The setters of the ten grid collections also raise change for the matching Visibility
        /// flag, because that flag is computed from the collection and has no field of its own.
        /// Adding to or removing from the current collection raises neither event, so a flag is
        /// refreshed only when a new collection is assigned.
        /// </summary>
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportSaleBillRows
        {
            get => _sessionDetailReportSaleBillRows;
            set
            {
                _sessionDetailReportSaleBillRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(SaleBillVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRecoveredSaleRows
        {
            get => _sessionDetailReportRecoveredSaleRows;
            set
            {
                _sessionDetailReportRecoveredSaleRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(RecoveredSaleVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportPurchaseBillRows
        {
            get => _sessionDetailReportPurchaseBillRows;
            set
            {
                _sessionDetailReportPurchaseBillRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(PurchaseBillVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRecoveredPurchaseRows
        {
            get => _sessionDetailReportRecoveredPurchaseRows;
            set
            {
                _sessionDetailReportRecoveredPurchaseRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(RecoveredPurchaseVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportExchangeVoucherRows
        {
            get => _sessionDetailReportExchangeVoucherRows;
            set
            {
                _sessionDetailReportExchangeVoucherRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(ExchangeVoucherVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportReceiptVoucherRows
        {
            get => _sessionDetailReportReceiptVoucherRows;
            set
            {
                _sessionDetailReportReceiptVoucherRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(ReceiptVoucherVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportUpdateSaleBillRows
        {
            get => _sessionDetailReportUpdateSaleBillRows;
            set
            {
                _sessionDetailReportUpdateSaleBillRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(UpdateSaleBillVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportUpdatePurchaseBillRows
        {
            get => _sessionDetailReportUpdatePurchaseBillRows;
            set
            {
                _sessionDetailReportUpdatePurchaseBillRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(UpdatePurchaseBillVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportCancelReceiptVoucherRows
        {
            get => _sessionDetailReportCancelReceiptVoucherRows;
            set
            {
                _sessionDetailReportCancelReceiptVoucherRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(CancelReceiptVoucherVisibility));
            }
        }
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportCancelExchangeVoucherRows
        {
            get => _sessionDetailReportCancelExchangeVoucherRows;
            set
            {
                _sessionDetailReportCancelExchangeVoucherRows = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(CancelExchangeVoucherVisibility));
            }
        }
        public string? UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChange(this);
            }
        }
        public string? PaymentAccountName
        {
            get => _paymentAccountName;
            set
            {
                _paymentAccountName = value;
                OnPropertyChange(this);
            }
        }
        public DateTime FromHour
        {
            get => _fromHour;
            set
            {
                _fromHour = value;
                OnPropertyChange(this);
            }
        }
        public DateTime ToHour
        {
            get => _toHour;
            set
            {
                _toHour = value;
                OnPropertyChange(this);
            }
        }
        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;
                OnPropertyChange(this);
            }
        }
        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                _toDate = value;
                OnPropertyChange(this);
            }
        }
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(this);
            }
        }
        public bool IsAllowedToGeSessionDetailstData
        {
            get => _isAllowedToGeSessionDetailstData;
            set
            {
                _isAllowedToGeSessionDetailstData = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// Each Visibility flag is computed on every read as Any() over its grid's rows. For
        /// example, a search that returns only sale bills leaves SaleBillVisibility as the one true
        /// flag.
        /// </summary>
        public bool SaleBillVisibility
        {
            get => SessionDetailReportSaleBillRows.Any();
        }
        public bool RecoveredSaleVisibility
        {
            get => SessionDetailReportRecoveredSaleRows.Any();
        }
        public bool PurchaseBillVisibility
        {
            get => SessionDetailReportPurchaseBillRows.Any();
        }
        public bool RecoveredPurchaseVisibility
        {
            get => SessionDetailReportRecoveredPurchaseRows.Any();
        }
        public bool ExchangeVoucherVisibility
        {
            get => SessionDetailReportExchangeVoucherRows.Any();
        }
        public bool ReceiptVoucherVisibility
        {
            get => SessionDetailReportReceiptVoucherRows.Any();
        }
        public bool UpdateSaleBillVisibility
        {
            get => SessionDetailReportUpdateSaleBillRows.Any();
        }
        public bool UpdatePurchaseBillVisibility
        {
            get => SessionDetailReportUpdatePurchaseBillRows.Any();
        }
        public bool CancelReceiptVoucherVisibility
        {
            get => SessionDetailReportCancelReceiptVoucherRows.Any();
        }
        public bool CancelExchangeVoucherVisibility
        {
            get => SessionDetailReportCancelExchangeVoucherRows.Any();
        }
        /// <summary>
        /// A non-null row starts GetOperationDetailsAsync with the row's type and number. The task
        /// is not awaited, so the setter returns at once and the window opens when the lookup
        /// finishes. Setting null opens nothing, and failures are logged inside that method.
        /// </summary>
        public SessionDetailGridRow? SessionDetailReportSaleBillSelectedRow
        {
            get => _sessionDetailReportSaleBillSelectedRow;
            set
            {
                _sessionDetailReportSaleBillSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportSaleBillSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportSaleBillSelectedRow.OperationType, SessionDetailReportSaleBillSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        public SessionDetailGridRow? SessionDetailReportRecoveredSaleSelectedRow
        {
            get => _sessionDetailReportRecoveredSaleSelectedRow;
            set
            {
                _sessionDetailReportRecoveredSaleSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportRecoveredSaleSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportRecoveredSaleSelectedRow.OperationType, SessionDetailReportRecoveredSaleSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        public SessionDetailGridRow? SessionDetailReportPurchaseBillSelectedRow
        {
            get => _sessionDetailReportPurchaseBillSelectedRow;
            set
            {
                _sessionDetailReportPurchaseBillSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportPurchaseBillSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportPurchaseBillSelectedRow.OperationType, SessionDetailReportPurchaseBillSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        public SessionDetailGridRow? SessionDetailReportRecoveredPurchaseSelectedRow
        {
            get => _sessionDetailReportRecoveredPurchaseSelectedRow;
            set
            {
                _sessionDetailReportRecoveredPurchaseSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportRecoveredPurchaseSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportRecoveredPurchaseSelectedRow.OperationType, SessionDetailReportRecoveredPurchaseSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        public SessionDetailGridRow? SessionDetailReportExchangeVoucherSelectedRow
        {
            get => _sessionDetailReportExchangeVoucherSelectedRow;
            set
            {
                _sessionDetailReportExchangeVoucherSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportExchangeVoucherSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportExchangeVoucherSelectedRow.OperationType, SessionDetailReportExchangeVoucherSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        public SessionDetailGridRow? SessionDetailReportReceiptVoucherSelectedRow
        {
            get => _sessionDetailReportReceiptVoucherSelectedRow;
            set
            {
                _sessionDetailReportReceiptVoucherSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportReceiptVoucherSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportReceiptVoucherSelectedRow.OperationType, SessionDetailReportReceiptVoucherSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        /// <summary>
        /// Update-sale-bill rows open the same sales invoice report as sale bills, through the
        /// shared case in GetOperationDetailsAsync.
        /// </summary>
        public SessionDetailGridRow? SessionDetailReportUpdateSaleBillSelectedRow
        {
            get => _sessionDetailReportUpdateSaleBillSelectedRow;
            set
            {
                _sessionDetailReportUpdateSaleBillSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportUpdateSaleBillSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportUpdateSaleBillSelectedRow.OperationType, SessionDetailReportUpdateSaleBillSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        /// <summary>
        /// GetOperationDetailsAsync has no case for UpdatePurchaseBill, so picking a row here only
        /// changes the selection.
        /// </summary>
        public SessionDetailGridRow? SessionDetailReportUpdatePurchaseBillSelectedRow
        {
            get => _sessionDetailReportUpdatePurchaseBillSelectedRow;
            set
            {
                _sessionDetailReportUpdatePurchaseBillSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportUpdatePurchaseBillSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportUpdatePurchaseBillSelectedRow.OperationType, SessionDetailReportUpdatePurchaseBillSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        /// <summary>
        /// Like the update-purchase grid, CancelReceiptVoucher has no case in
        /// GetOperationDetailsAsync, so no window opens for these rows.
        /// </summary>
        public SessionDetailGridRow? SessionDetailReportCancelReceiptVoucherSelectedRow
        {
            get => _sessionDetailReportCancelReceiptVoucherSelectedRow;
            set
            {
                _sessionDetailReportCancelReceiptVoucherSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportCancelReceiptVoucherSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportCancelReceiptVoucherSelectedRow.OperationType, SessionDetailReportCancelReceiptVoucherSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        /// <summary>
        /// CancelExchangeVoucher also has no case in GetOperationDetailsAsync, so selecting a row
        /// here opens no report.
        /// </summary>
        public SessionDetailGridRow? SessionDetailReportCancelExchangeVoucherSelectedRow
        {
            get => _sessionDetailReportCancelExchangeVoucherSelectedRow;
            set
            {
                _sessionDetailReportCancelExchangeVoucherSelectedRow = value;
                OnPropertyChange(this);
                if (SessionDetailReportCancelExchangeVoucherSelectedRow != null)
                    GetOperationDetailsAsync(SessionDetailReportCancelExchangeVoucherSelectedRow.OperationType, SessionDetailReportCancelExchangeVoucherSelectedRow.OperationNumber).GetAwaiter();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the user picker with the users returned for the current user's Id. An invalid
        /// response is shown as a message and leaves UserRows as it was. An exception is logged and
        /// swallowed, so the returned task completes normally either way.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Users.LoadAsync(_currentUser.Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                UserRows.Replace(response.Model.Users);
            }
            catch (Exception s)
            {
                _services.LogError("Inventory / IndexViewModel / LoadAsync ", null, s);
                return;
            }
        }
        /// <summary>
        /// Builds a filter from the pickers, fetches the V3 session report and redistributes its
        /// rows into the ten grids. Nothing is requested without a selected user: the method shows
        /// the select-user prompt and returns before touching the busy flag.
        /// </summary>
        public async Task SearchSessionDetailAsync()
        {
            if (UserSelected is null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectUserMessage"]);
                return;
            }
            // Each date is joined to its hour picker's time to the second. For example, a FromDate
            // on some day with a FromHour of 08:30:15 becomes that day at 08:30:15, and any
            // milliseconds are dropped.
            var model = new SessionDetailFilterModelV2()
            {
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day, FromHour.Hour, FromHour.Minute, FromHour.Second),
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day, ToHour.Hour, ToHour.Minute, ToHour.Second),
                UserId = UserSelected.Key
            };

            try
            {
                // Set to false before the request. Each exit below sets it back to true, whether
                // the response is invalid, empty or filled, or an exception is thrown, so the flag
                // does not stay false.
                IsAllowedToGeSessionDetailstData = false;
                Response<SessionDetailReportModel> response;
                // The app scope is disposed as soon as the report arrives. The grid work that
                // follows needs only the returned model.
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Sessions.GetSessionReportV3Async(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGeSessionDetailstData = true;
                    return;
                }
                // No payment accounts means there are no rows to show. A no-result message is
                // displayed and SessionRows is cleared.
                if (response.Model.PaymentAccounts.Count() < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    SessionRows.Clear();
                    IsAllowedToGeSessionDetailstData = true;
                    return;
                }
                // ToGrid flattens the payment accounts into rows, and each row is then sorted by
                // OperationType into one list per grid. A row whose type matches none of the ten
                // lands in no grid.
                IEnumerable<SessionDetailGridRow> Rows = response.Model.PaymentAccounts.ToGrid();
                List<SessionDetailGridRow> SaleBillRow = Rows.Where(o => o.OperationType == OperationType.SaleBill).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> RecoveredSaleRow = Rows.Where(o => o.OperationType == OperationType.RecoveredSale).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> PurchaseBillRow = Rows.Where(o => o.OperationType == OperationType.PurchaseBill).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> RecoveredPurchaseRow = Rows.Where(o => o.OperationType == OperationType.RecoveredPurchase).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> ExchangeVoucherRow = Rows.Where(o => o.OperationType == OperationType.ExchangeVoucher).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> ReceiptVoucherRow = Rows.Where(o => o.OperationType == OperationType.ReceiptVoucher).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> UpdateSaleBillRow = Rows.Where(o => o.OperationType == OperationType.UpdateSaleBill).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> UpdatePurchaseBillRow = Rows.Where(o => o.OperationType == OperationType.UpdatePurchaseBill).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> CancelReceiptVoucherRow = Rows.Where(o => o.OperationType == OperationType.CancelReceiptVoucher).ToList<SessionDetailGridRow>();
                List<SessionDetailGridRow> CancelExchangeVoucherRow = Rows.Where(o => o.OperationType == OperationType.CancelExchangeVoucher).ToList<SessionDetailGridRow>();

                // Assigning through the properties rather than the fields raises the change for
                // each grid and for its Visibility flag.
                SessionDetailReportSaleBillRows = new ObservableCollection<SessionDetailGridRow>(SaleBillRow);
                SessionDetailReportRecoveredSaleRows = new ObservableCollection<SessionDetailGridRow>(RecoveredSaleRow);
                SessionDetailReportPurchaseBillRows = new ObservableCollection<SessionDetailGridRow>(PurchaseBillRow);
                SessionDetailReportRecoveredPurchaseRows = new ObservableCollection<SessionDetailGridRow>(RecoveredPurchaseRow);
                SessionDetailReportExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>(ExchangeVoucherRow);
                SessionDetailReportReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>(ReceiptVoucherRow);
                SessionDetailReportUpdateSaleBillRows = new ObservableCollection<SessionDetailGridRow>(UpdateSaleBillRow);
                SessionDetailReportUpdatePurchaseBillRows = new ObservableCollection<SessionDetailGridRow>(UpdatePurchaseBillRow);
                SessionDetailReportCancelReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>(CancelReceiptVoucherRow);
                SessionDetailReportCancelExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>(CancelExchangeVoucherRow);


                IsAllowedToGeSessionDetailstData = true;

            }
            catch (Exception s)
            {
                // The exception is logged rather than rethrown, and the busy flag is restored so a
                // new search can start.
                _services.LogError("SessionIndexViewModel / SearchSessionDetailAsync ", null, s);
                IsAllowedToGeSessionDetailstData = true;
            }
        }
        /// <summary>
        /// Fetches the full report for SelectedSession by its Id, separately from the filtered V3
        /// search, and builds a SessionReport from the model. Without a selected session it only
        /// shows a prompt. Invalid responses are shown as messages, and exceptions are logged.
        /// </summary>
        public async Task PrintSessionReportAsync()
        {
            if (SelectedSession is null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }
            try
            {
                Response<SessionDetailReportModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Sessions.GetSessionReportAsync(SelectedSession.Id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                var screen = new SessionReport(response.Model);

            }
            catch (Exception s)
            {
                _services.LogError("SessionIndexViewModel / PrintSessionReportAsync ", null, s);
            }
        }
        /// <summary>
        /// Opens the report window for one operation, chosen by its type. Sale bills and update
        /// sale bills share the sales invoice report, the two voucher kinds share VoucherReport,
        /// and returned sales and purchases each have their own report. A null model ends quietly,
        /// with no window and no message. Types with no case here fall through the switch and open
        /// nothing.
        /// </summary>
        public async Task GetOperationDetailsAsync(OperationType operationType, int operationNumber)
        {
            try
            {

                // The scope lives until the method ends, so it is disposed only after the window
                // has been shown.
                using var app = await _services.InitializeAsync();

                switch (operationType)
                {
                    // Both sale-bill kinds look up the invoice by the same operation number.
                    case OperationType.SaleBill:
                    case OperationType.UpdateSaleBill:
                        {
                            var response = await app.AccountTreeReport.GetSalesInvoiceAsync(operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new SalesInvoiceReport(response.Model);
                            screen.Show(); break;
                        }
                    case OperationType.RecoveredSale:
                        {
                            var response = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new RecoveredSaleReport(response.Model);
                            screen.Show(); break;
                        }
                    case OperationType.PurchaseBill:
                        {
                            var response = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new PurchasInvoiceReport(response.Model);
                            screen.Show(); break;
                        }
                    case OperationType.ExchangeVoucher:
                        {
                            // Exchange and receipt vouchers go through one lookup and are told
                            // apart only by the VoucherType passed in.
                            var response = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Exchange, operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new VoucherReport(response.Model);
                            screen.Show(); break;
                        }
                    case OperationType.ReceiptVoucher:
                        {

                            var response = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Receive, operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new VoucherReport(response.Model);
                            screen.Show(); break;
                        }
                    case OperationType.RecoveredPurchase:
                        {
                            var response = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(operationNumber);
                            if (response.Model == null)
                                break;
                            var screen = new RecoveredPurchaseReport(response.Model);
                            screen.Show(); break;
                        }
                }
            }
            catch (Exception s)
            {
                _services.LogError("Account / SearchAccountDetailAsync", null, s);
                return;
            }
        }
        /// <summary>
        /// Resets the filter fields. ToDate is set two hours after FromDate, both cut down to whole
        /// minutes. The hour pickers take the same times, so the searched range runs from FromDate
        /// to ToDate.
        /// </summary>
        private async Task ClearAsync()
        {
            // UserName is emptied, but UserSelected keeps its value, so the next search still
            // filters by the user picked before.
            UserName = string.Empty;
            FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            ToDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0).AddHours(2);
            // FromHour and ToHour receive full date-times, but the search reads only their clock
            // part. For example, at 22:30 ToDate and ToHour become 00:30 on the next day, and the
            // search spans 22:30 to 00:30 across midnight.
            FromHour = FromDate;
            ToHour = ToDate;
        }
        /// <summary>
        /// Empties the payment-account name and reruns the search with the current filters. With no
        /// user selected, it stops at the select-user prompt.
        /// </summary>
        private async Task ClearSessionDetailAsync()
        {
            PaymentAccountName = string.Empty;
            await SearchSessionDetailAsync();
        }

        #endregion

        #region Validations
        /// <summary>
        /// The gate for all four commands. It is true only when the current user holds the Account
        /// permission.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.Account);
        }
        #endregion
    }
}
