/*
 * Backs a session report screen in WPF. It lists users for the signed-in account, builds a
 * date-and-time filter for the chosen user, and fetches two reports from the services layer: a
 * totals report and a details report. The details rows are split by operation type into ten grids,
 * and each grid has a flag that is true only when it holds rows. Selecting a row in any of those
 * grids asks the helper view model it creates to open that operation's details. IsAllowedToGetData
 * acts as a busy flag so that only one search runs at a time, and LoadAsync must run first for the
 * user list to have entries.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SessionDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SessionIndexViewModelV4 : NotifyPropertyChanged
    {
        /// <summary>
        /// Taken from WpfCurrentUser.Shared in the constructor; its Id selects which users
        /// LoadAsync lists, and its permissions decide whether both commands can run.
        /// </summary>
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Created once and used for every call: each search or load opens a fresh app scope with
        /// InitializeAsync and disposes it at the end of that call, and the same object shows
        /// messages and writes error logs.
        /// </summary>
        private readonly ERPServices _services;

        /// <summary>
        /// Sets the default filter to the whole of today, from 00:00:00 to 23:59:59, with the same
        /// calendar day in both FromDate and ToDate. Every grid starts as an empty collection, so
        /// each visibility flag is false until a search fills it, and the visibility getters have a
        /// collection to call Any on.
        /// </summary>
        public SessionIndexViewModelV4()
        {
            _currentUser = WpfCurrentUser.Shared;
            _detailsLogic = new SessionIndexViewModelV3();
            _userRows = new ObservableCollection<KeyValuePair>();
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            _fromHour = DateTime.Now.Date.AddHours(0);
            _toHour = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            _isAllowedToGetData = true;
            _sessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>();

            _saleBillRows = new ObservableCollection<SessionDetailGridRow>();
            _recoveredSaleRows = new ObservableCollection<SessionDetailGridRow>();
            _purchaseBillRows = new ObservableCollection<SessionDetailGridRow>();
            _recoveredPurchaseRows = new ObservableCollection<SessionDetailGridRow>();
            _exchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _receiptVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _updateSaleBillRows = new ObservableCollection<SessionDetailGridRow>();
            _updatePurchaseBillRows = new ObservableCollection<SessionDetailGridRow>();
            _cancelReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _cancelExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>();
            _services = new ERPServices();

            // Both commands share CanView, so both are enabled or disabled together by the session
            // report permission.
            SearchSessionDetailCommand = new RelayCommand(SearchSessionDetailAsync, CanView);
            ClearSessionDetailCommand = new RelayCommand(ClearSessionDetailAsync, CanView);
        }
        public RelayCommand SearchSessionDetailCommand { get; }
        public RelayCommand ClearSessionDetailCommand { get; }

        private ObservableCollection<KeyValuePair> _userRows;
        /// <summary>
        /// Filled by LoadAsync, which passes the users to Replace on the existing collection
        /// instead of assigning a new one, so this setter and its change notification do not run
        /// during a load.
        /// </summary>
        public ObservableCollection<KeyValuePair> UserRows 
        { 
            get => _userRows; 
            set 
            {
                _userRows = value;
                OnPropertyChange();
            }
        }
        private KeyValuePair _userSelected;
        /// <summary>
        /// SearchSessionDetailAsync reads Key from this value as the user id, and it shows a prompt
        /// instead of searching while the value is null.
        /// </summary>
        public KeyValuePair UserSelected
        {
            get => _userSelected;
            set
            {
                _userSelected = value;
                OnPropertyChange();
            }
        }
        private DateTime _fromDate;
        /// <summary>
        /// Only the year, month and day of this value are used; the search takes the time of day
        /// from FromHour.
        /// </summary>
        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;
                OnPropertyChange();
            }
        }
        private DateTime _toDate;
        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                _toDate = value;
                OnPropertyChange();
            }
        }
        private DateTime _fromHour;
        /// <summary>
        /// Only the hour, minute and second of this value are used; its date part is ignored when
        /// the filter is built.
        /// </summary>
        public DateTime FromHour
        {
            get => _fromHour;
            set
            {
                _fromHour = value;
                OnPropertyChange();
            }
        }
        private DateTime _toHour;
        public DateTime ToHour
        {
            get => _toHour;
            set
            {
                _toHour = value;
                OnPropertyChange();
            }
        }
        private bool _isAllowedToGetData;
        /// <summary>
        /// Acts as a busy flag. A search sets it to false before calling the services and sets it
        /// back to true in its finally block, so a second search started while the first is running
        /// returns at once.
        /// </summary>
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange();
            }
        }
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRows;
        /// <summary>
        /// Holds the totals report. Unlike the ten detail grids, it has no visibility flag.
        /// </summary>
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRows
        {
            get => _sessionDetailReportRows;
            set
            {
                _sessionDetailReportRows = value;
                OnPropertyChange();
            }
        }

        private ObservableCollection<SessionDetailGridRow> _saleBillRows;
        /// <summary>
        /// Each of the ten detail grid setters raises change notifications for the collection and
        /// for its matching visibility flag. The flags are recomputed only when a whole new
        /// collection is assigned, which is how the search fills them; adding or removing items in
        /// the existing collection does not raise the flag's notification.
        /// </summary>
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportSaleBillRows
        {
            get => _saleBillRows;
            set
            {
                _saleBillRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(SaleBillVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _recoveredSaleRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRecoveredSaleRows
        {
            get => _recoveredSaleRows;
            set
            {
                _recoveredSaleRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(RecoveredSaleVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _purchaseBillRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportPurchaseBillRows
        {
            get => _purchaseBillRows;
            set
            {
                _purchaseBillRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(PurchaseBillVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _recoveredPurchaseRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRecoveredPurchaseRows
        {
            get => _recoveredPurchaseRows;
            set
            {
                _recoveredPurchaseRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(RecoveredPurchaseVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _exchangeVoucherRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportExchangeVoucherRows
        {
            get => _exchangeVoucherRows;
            set
            {
                _exchangeVoucherRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(ExchangeVoucherVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _receiptVoucherRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportReceiptVoucherRows
        {
            get => _receiptVoucherRows;
            set
            {
                _receiptVoucherRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(ReceiptVoucherVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _updateSaleBillRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportUpdateSaleBillRows
        {
            get => _updateSaleBillRows;
            set
            {
                _updateSaleBillRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(UpdateSaleBillVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _updatePurchaseBillRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportUpdatePurchaseBillRows
        {
            get => _updatePurchaseBillRows;
            set
            {
                _updatePurchaseBillRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(UpdatePurchaseBillVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _cancelReceiptVoucherRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportCancelReceiptVoucherRows
        {
            get => _cancelReceiptVoucherRows;
            set
            {
                _cancelReceiptVoucherRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(CancelReceiptVoucherVisibility));
            }
        }
        private ObservableCollection<SessionDetailGridRow> _cancelExchangeVoucherRows;
        public ObservableCollection<SessionDetailGridRow> SessionDetailReportCancelExchangeVoucherRows
        {
            get => _cancelExchangeVoucherRows;
            set
            {
                _cancelExchangeVoucherRows = value;
                OnPropertyChange();
                OnPropertyChange(nameof(CancelExchangeVoucherVisibility));
            }
        }

        /// <summary>
        /// Each flag is true when its grid has at least one row. For example, a search that returns
        /// only receipt voucher rows leaves ReceiptVoucherVisibility true and the other nine false.
        /// </summary>
        public bool SaleBillVisibility => SessionDetailReportSaleBillRows.Any();
        public bool RecoveredSaleVisibility => SessionDetailReportRecoveredSaleRows.Any();
        public bool PurchaseBillVisibility => SessionDetailReportPurchaseBillRows.Any();
        public bool RecoveredPurchaseVisibility => SessionDetailReportRecoveredPurchaseRows.Any();
        public bool ExchangeVoucherVisibility => SessionDetailReportExchangeVoucherRows.Any();
        public bool ReceiptVoucherVisibility => SessionDetailReportReceiptVoucherRows.Any();
        public bool UpdateSaleBillVisibility => SessionDetailReportUpdateSaleBillRows.Any();
        public bool UpdatePurchaseBillVisibility => SessionDetailReportUpdatePurchaseBillRows.Any();
        public bool CancelReceiptVoucherVisibility => SessionDetailReportCancelReceiptVoucherRows.Any();
        public bool CancelExchangeVoucherVisibility => SessionDetailReportCancelExchangeVoucherRows.Any();

        private SessionDetailGridRow _saleBillSelectedRow;
        /// <summary>
        /// Each of the ten selected-row setters stores the row, raises the notification, and then
        /// passes the row to OpenDocumentReport. A null row, as when the grid selection is cleared,
        /// does nothing more.
        /// </summary>
        public SessionDetailGridRow SessionDetailReportSaleBillSelectedRow
        {
            get => _saleBillSelectedRow;
            set
            {
                _saleBillSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _recoveredSaleSelectedRow;
        public SessionDetailGridRow SessionDetailReportRecoveredSaleSelectedRow
        {
            get => _recoveredSaleSelectedRow;
            set
            {
                _recoveredSaleSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _purchaseBillSelectedRow;
        public SessionDetailGridRow SessionDetailReportPurchaseBillSelectedRow
        {
            get => _purchaseBillSelectedRow;
            set
            {
                _purchaseBillSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _recoveredPurchaseSelectedRow;
        public SessionDetailGridRow SessionDetailReportRecoveredPurchaseSelectedRow
        {
            get => _recoveredPurchaseSelectedRow;
            set
            {
                _recoveredPurchaseSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _exchangeVoucherSelectedRow;
        public SessionDetailGridRow SessionDetailReportExchangeVoucherSelectedRow
        {
            get => _exchangeVoucherSelectedRow;
            set
            {
                _exchangeVoucherSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _receiptVoucherSelectedRow;
        public SessionDetailGridRow SessionDetailReportReceiptVoucherSelectedRow
        {
            get => _receiptVoucherSelectedRow;
            set
            {
                _receiptVoucherSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _updateSaleBillSelectedRow;
        public SessionDetailGridRow SessionDetailReportUpdateSaleBillSelectedRow
        {
            get => _updateSaleBillSelectedRow;
            set
            {
                _updateSaleBillSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _updatePurchaseBillSelectedRow;
        public SessionDetailGridRow SessionDetailReportUpdatePurchaseBillSelectedRow
        {
            get => _updatePurchaseBillSelectedRow;
            set
            {
                _updatePurchaseBillSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _cancelReceiptVoucherSelectedRow;
        public SessionDetailGridRow SessionDetailReportCancelReceiptVoucherSelectedRow
        {
            get => _cancelReceiptVoucherSelectedRow;
            set
            {
                _cancelReceiptVoucherSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }
        private SessionDetailGridRow _cancelExchangeVoucherSelectedRow;
        public SessionDetailGridRow SessionDetailReportCancelExchangeVoucherSelectedRow
        {
            get => _cancelExchangeVoucherSelectedRow;
            set
            {
                _cancelExchangeVoucherSelectedRow = value;
                OnPropertyChange();

                OpenDocumentReport(value);
            }
        }

        /// <summary>
        /// The user list comes from the users service, filtered by the current user's id. An
        /// invalid response shows its message and leaves the list as it was. An exception is logged
        /// and not rethrown, so a caller awaiting this method sees it complete normally.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                // The using declaration disposes the app scope when the try block ends, on both
                // the early return and the normal path.
                using var app = await _services.InitializeAsync();

                //## Load users
                var response = await app.Users.LoadAsync(_currentUser.Id);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);                    
                    return;
                }

                UserRows.Replace(response.Model.Users);
            }
            catch (Exception ex)
            {
                _services.LogError($"{nameof(SessionIndexViewModelV4)} / {nameof(LoadAsync)} ", null, ex);
            }
        }
        /// <summary>
        /// Runs the search. Neither of the two early checks touches the busy flag, so a missing
        /// user or a search already in progress leaves the current grids unchanged.
        /// </summary>
        public async Task SearchSessionDetailAsync()
        {
            if (UserSelected == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectUserPrompt"]);
                return;
            }
            if (!IsAllowedToGetData)
            {
                return;
            }
            // Joins each date with the time from its hour picker. For example, FromDate on some
            // day with FromHour at 08:30:00 gives 08:30:00 on that day. The DateTime constructor
            // used here drops any milliseconds, so the default ToHour reaches 23:59:59 and no
            // further.
            var model = new SessionDetailFilterModelV2
            {
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day, FromHour.Hour, FromHour.Minute, FromHour.Second),
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day, ToHour.Hour, ToHour.Minute, ToHour.Second),
                UserId = UserSelected.Key,
            };

            try
            {
                IsAllowedToGetData = false;
                Response<SessionDetailReportModel> totalsResponse;
                Response<SessionDetailReportModel> detailsResponse;
                // Both reports are fetched one after the other in one app scope, with the same
                // filter model. The scope is disposed before either response is checked, so only
                // the returned models are used after this block.
                using (var app = await _services.InitializeAsync())
                {
                    totalsResponse = await app.Sessions.GetSessionReportV2Async(model);
                    detailsResponse = await app.Sessions.GetSessionReportV3Async(model);
                }

                // The totals response is checked first. If it is invalid, only its message is
                // shown, the details response is never checked, and every grid keeps the rows from
                // the previous search.
                if (!totalsResponse.IsValid)
                {
                    _services.DisplayMessage(totalsResponse);
                    return;
                }
                if (!detailsResponse.IsValid)
                {
                    _services.DisplayMessage(detailsResponse);
                    return;
                }

                // The totals report and the details report are each turned into grid rows with
                // ToGrid. The totals go straight to the main grid, and the details are kept whole
                // so they can be split by type below.
                SessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>(totalsResponse.Model.PaymentAccounts.ToGrid());
                var allDetails = detailsResponse.Model.PaymentAccounts.ToGrid();

                // Each line keeps only the rows of one operation type and assigns a new
                // collection, which goes through the setter and refreshes that grid's visibility
                // flag. A detail row whose type matches none of the ten appears in no grid.
                SessionDetailReportSaleBillRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.SaleBill));
                SessionDetailReportRecoveredSaleRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.RecoveredSale));
                SessionDetailReportPurchaseBillRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.PurchaseBill));
                SessionDetailReportRecoveredPurchaseRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.RecoveredPurchase));
                SessionDetailReportExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.ExchangeVoucher));
                SessionDetailReportReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.ReceiptVoucher));
                SessionDetailReportUpdateSaleBillRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.UpdateSaleBill));
                SessionDetailReportUpdatePurchaseBillRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.UpdatePurchaseBill));
                SessionDetailReportCancelReceiptVoucherRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.CancelReceiptVoucher));
                SessionDetailReportCancelExchangeVoucherRows = new ObservableCollection<SessionDetailGridRow>(allDetails.Where(o => o.OperationType == OperationType.CancelExchangeVoucher));

                // The check uses the whole detail list, not the ten filtered grids. So detail rows
                // of an unlisted operation type still count as a result, and they stop the
                // no-result message even though no grid shows them.
                var isAllRowsEmpty = !SessionDetailReportRows.Any() && !allDetails.Any();

                if (isAllRowsEmpty)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not shown to the user, and the grids keep whatever was
                // last assigned before the exception.
                _services.LogError(nameof(SessionIndexViewModelV4) + " / " + nameof(SearchSessionDetailAsync) + " ", null, ex);
            }
            finally
            {
                // Runs on every path, including the early returns after an invalid response, so
                // the busy flag is always released.
                IsAllowedToGetData = true;
            }
        }

        /// <summary>
        /// This helper is created once in the constructor, and every row selection in any grid goes
        /// to it to load that operation's details.
        /// </summary>
        private readonly SessionIndexViewModelV3 _detailsLogic;

        /// <summary>
        /// The task from GetOperationDetailsAsync is discarded, so the selection setter returns at
        /// once without waiting. Only the row's operation type and number are passed on.
        /// </summary>
        private void OpenDocumentReport(SessionDetailGridRow row)
        {
            if (row == null)
            {
                return;
            }
            _ = _detailsLogic.GetOperationDetailsAsync(row.OperationType, row.OperationNumber);
        }

        /// <summary>
        /// Resets the filter to the same whole-day defaults the constructor sets, then searches
        /// again with the selected user kept. If no user is selected, the search only shows the
        /// select-user prompt.
        /// </summary>
        private async Task ClearSessionDetailAsync()
        {
            FromDate = DateTime.Now;
            ToDate = DateTime.Now;
            FromHour = DateTime.Now.Date.AddHours(0);
            ToHour = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            await SearchSessionDetailAsync();
        }
        /// <summary>
        /// Used as the can-execute check for both the search command and the clear command.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(EnumPermission.GetSessionReport);
    }
}
