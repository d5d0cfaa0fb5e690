/*
 * Drives a WPF screen that reports sessions for one chosen user over a date-and-time range.
 * LoadAsync fills UserRows with the users returned for the current user. The two search methods
 * combine the calendar days of FromDate and ToDate with the times of day of FromHour and ToHour,
 * ask the session service for a report, and turn its payment accounts into rows for
 * SessionDetailReportRows. The display and print methods fetch a report by the id of
 * SelectedSession instead. Each service call opens its own application context from ERPServices
 * and disposes it right after the call, and failures are shown through DisplayMessage or logged
 * rather than thrown.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SessionDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Sessions.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    /// <summary>
    /// Every property setter below raises OnPropertyChange without comparing old and new values, so
    /// each assignment refreshes its bindings, even one that stores the same value.
    /// </summary>
    public class SessionIndexViewModelV2 : NotifyPropertyChanged
    {
        private readonly ICurrentUser _currentUser;
        private readonly ERPServices _services;

        private ObservableCollection<SessionOutPutModel> _sessionRows;
        private ObservableCollection<KeyValuePair> _userRows;
        private string _userName;
        /// <summary>
        /// Busy flag for SearchAsync: it is false while a search awaits the service and is set back
        /// on every exit path, so a second SearchAsync call made meanwhile returns at once.
        /// </summary>
        private bool _isAllowedToGetData;
        private SessionOutPutModel _selectedSession;
        /// <summary>
        /// Busy flag for SearchSessionDetailAsync, lowered during that call and restored on each of
        /// its exit paths.
        /// </summary>
        private bool _isAllowedToGeSessionDetailstData;
        private ObservableCollection<SessionDetailOutputModel> _sessionDetailRows;
        private string _paymentAccountName;
        private ObservableCollection<SessionDetailGridRow> _sessionDetailReportRows;
        /// <summary>
        /// The searches read only the hour, minute and second of _fromHour and _toHour; their date
        /// part is ignored.
        /// </summary>
        private DateTime _fromHour;
        private DateTime _toHour;
        private DateTime _fromDate;
        private DateTime _toDate;
        private KeyValuePair _userSelected;


        public SessionIndexViewModelV2()
        {
            _currentUser = WpfCurrentUser.Shared;
            _sessionRows = new ObservableCollection<SessionOutPutModel>();
            _userRows = new ObservableCollection<KeyValuePair>();
            _isAllowedToGetData = true;
            _isAllowedToGeSessionDetailstData = true;
            _sessionDetailRows = new ObservableCollection<SessionDetailOutputModel>();
            _sessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>();
            // The default pickers span a whole day: FromHour is today at 00:00:00 and ToHour is
            // today at 23:59:59. With FromDate and ToDate both set to now, a first search covers
            // today from 00:00:00 to 23:59:59.
            var date = DateTime.Now;
            date = date.Date;
            _fromHour = date.AddHours(0);
            date = DateTime.Now;
            date = date.Date;
            date = date.AddHours(23);
            date = date.AddMinutes(59);
            _toHour = date.AddSeconds(59);
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;

            _services = new ERPServices();

            // All five commands take CanView as their second argument, so each one depends on the
            // current user's ViewSessions permission.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            SearchSessionDetailCommand = new RelayCommand(SearchSessionDetailAsync, CanView);
            PrintSessionReportCommand = new RelayCommand(PrintSessionReportAsync, CanView);
            ClearCommand = new RelayCommand(ClearAsync, CanView);
            ClearSessionDetailCommand = new RelayCommand(ClearSessionDetailAsync, CanView);
        }

        public RelayCommand SearchCommand { get; }

        public RelayCommand SearchSessionDetailCommand { get; }

        public RelayCommand PrintSessionReportCommand { get; }

        public RelayCommand ClearCommand { get; }

        public RelayCommand ClearSessionDetailCommand { get; }

        public ObservableCollection<SessionOutPutModel> SessionRows
        {
            get => _sessionRows;
            set
            {
                _sessionRows = value;
                OnPropertyChange(nameof(SessionRows));
            }
        }

        public SessionOutPutModel SelectedSession
        {
            get => _selectedSession;
            set
            {
                _selectedSession = value;
                OnPropertyChange(nameof(SelectedSession));
            }
        }

        public ObservableCollection<KeyValuePair> UserRows
        {
            get => _userRows;
            set
            {
                _userRows = value;
                OnPropertyChange(nameof(UserRows));
            }
        }

        public KeyValuePair UserSelected
        {
            get => _userSelected;
            set
            {
                _userSelected = value;
                OnPropertyChange(nameof(UserSelected));
            }
        }

        public ObservableCollection<SessionDetailOutputModel> SessionDetailRows
        {
            get => _sessionDetailRows;
            set
            {
                _sessionDetailRows = value;
                OnPropertyChange(nameof(SessionDetailRows));
            }
        }

        public ObservableCollection<SessionDetailGridRow> SessionDetailReportRows
        {
            get => _sessionDetailReportRows;
            set
            {
                _sessionDetailReportRows = value;
                OnPropertyChange(nameof(SessionDetailReportRows));
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChange(nameof(UserName));
            }
        }

        public string PaymentAccountName
        {
            get => _paymentAccountName;
            set
            {
                _paymentAccountName = value;
                OnPropertyChange(nameof(PaymentAccountName));
            }
        }

        public DateTime FromHour
        {
            get => _fromHour;
            set
            {
                _fromHour = value;
                OnPropertyChange(nameof(FromHour));
            }
        }

        public DateTime ToHour
        {
            get => _toHour;
            set
            {
                _toHour = value;
                OnPropertyChange(nameof(ToHour));
            }
        }

        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;
                OnPropertyChange(nameof(FromDate));
            }
        }

        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                _toDate = value;
                OnPropertyChange(nameof(ToDate));
            }
        }

        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(nameof(IsAllowedToGetData));
            }
        }

        public bool IsAllowedToGeSessionDetailstData
        {
            get => _isAllowedToGeSessionDetailstData;
            set
            {
                _isAllowedToGeSessionDetailstData = value;
                OnPropertyChange(nameof(IsAllowedToGeSessionDetailstData));
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                // InitializeAsync(false) yields a disposable application context, and the using
                // block disposes it once the users are loaded.
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.Users.LoadAsync(_currentUser.Id);
                    // An invalid response is shown to the user and leaves UserRows as it was.
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    // Replace is called on the existing collection rather than assigning a new
                    // one, so the UserRows setter and its change notification are not used here.
                    UserRows.Replace(response.Model.Users);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed to LogError and are not rethrown, so the caller's await
                // completes normally.
                _services.LogError("Inventory / IndexViewModel / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        ///     Search
        /// </summary>
        /// <returns></returns>
        public async Task SearchAsync()
        {
            // This is the reentrancy guard. While an earlier search is still awaiting the service,
            // this call returns without doing anything, and the search that ClearAsync starts is
            // skipped the same way.
            if (!IsAllowedToGetData)
            {
                return;
            }

            // No request is sent without a selected user. The prompt text is looked up by key in
            // TranslationSource.
            if (UserSelected is null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectUserPrompt"]);
                return;
            }

            // The filter takes the calendar day from FromDate and ToDate and the hour, minute and
            // second from FromHour and ToHour, dropping milliseconds. For example, FromDate at
            // 10:42 on some day with FromHour at 00:00:00 gives that day at 00:00:00, and ToDate
            // with ToHour at 23:59:59 gives ToDate's day at 23:59:59.
            var model = new SessionDetailFilterModelV2
            {
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day,
                    FromHour.Hour, FromHour.Minute, FromHour.Second),
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day,
                    ToHour.Hour, ToHour.Minute, ToHour.Second),
                UserId = UserSelected.Key
            };

            try
            {
                // The flag is lowered inside the try, so the catch can restore it if opening the
                // context or the service call throws.
                IsAllowedToGetData = false;
                Response<SessionDetailReportModel> data;
                // The response variable is declared outside the using block so it outlives the
                // context, which is disposed before the response is inspected.
                using (var app = await _services.InitializeAsync(false))
                {
                    data = await app.Sessions.GetSessionReportV2Async(model);
                }

                if (!data.IsValid)
                {
                    _services.DisplayMessage(data);
                    IsAllowedToGetData = true;
                    return;
                }

                // A valid response with no payment accounts counts as no result: a message is
                // shown and the flag is restored before returning.
                if (data.Model.PaymentAccounts.Count() < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    SessionRows.Clear();
                    IsAllowedToGetData = true;
                    return;
                }

                // ToGrid turns the payment accounts into grid rows. A new collection is assigned,
                // so the setter notifies the bound grid of the change.
                SessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>(data.Model.PaymentAccounts.ToGrid());

                // The flag is restored here on success, and each early return and the catch
                // restore it too, so the search command cannot stay blocked after one call.
                IsAllowedToGetData = true;
            }
            catch (Exception e)
            {
                _services.LogError("SessionIndexViewModel / SearchAsync ", null, e);
                IsAllowedToGetData = true;
            }
        }

        /// <summary>
        /// This runs the same date-range query for the selected user as SearchAsync, with the same
        /// result handling, but it tracks progress in IsAllowedToGeSessionDetailstData.
        /// </summary>
        public async Task SearchSessionDetailAsync()
        {
            if (UserSelected is null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectUserPrompt"]);
                return;
            }
            
            var model = new SessionDetailFilterModelV2
            {
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day,
                    FromHour.Hour, FromHour.Minute, FromHour.Second),
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day,
                    ToHour.Hour, ToHour.Minute, ToHour.Second),
                UserId = UserSelected.Key
            };

            try
            {
                // This flag is lowered and restored the same way as in SearchAsync, but it is not
                // checked before the call starts.
                IsAllowedToGeSessionDetailstData = false;
                Response<SessionDetailReportModel> data;
                using (var app = await _services.InitializeAsync(false))
                {
                    data = await app.Sessions.GetSessionReportV2Async(model);
                }

                if (!data.IsValid)
                {
                    _services.DisplayMessage(data);
                    IsAllowedToGeSessionDetailstData = true;
                    return;
                }

                if (data.Model.PaymentAccounts.Count() < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    SessionRows.Clear();
                    IsAllowedToGeSessionDetailstData = true;
                    return;
                }

                SessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>(data.Model.PaymentAccounts.ToGrid());

                IsAllowedToGeSessionDetailstData = true;
            }
            catch (Exception e)
            {
                _services.LogError("SessionIndexViewModel / SearchSessionDetailAsync ", null, e);
                IsAllowedToGeSessionDetailstData = true;
            }
        }
        /// <summary>
        /// Fetches a report for the single selected session by its id rather than by user and date
        /// range, and shows its payment accounts in SessionDetailReportRows.
        /// </summary>
        public async Task DisplaySessionReportAsync()
        {
            //check if has selected
            if (SelectedSession is null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }

            var model = new SessionDetailFilterModelV2
            {
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day,
                    FromHour.Hour, FromHour.Minute, FromHour.Second),
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day,
                    FromHour.Hour, FromHour.Minute, FromHour.Second)
            };

            try
            {
                Response<SessionDetailReportModel> data;
                using (var app = await _services.InitializeAsync(false))
                {
                    data = await app.Sessions.GetSessionReportAsync(SelectedSession.Id);
                }

                // An invalid response is shown to the user and leaves the existing grid rows in
                // place.
                if (!data.IsValid)
                {
                    _services.DisplayMessage(data);
                    return;
                }
                
                SessionDetailReportRows = new ObservableCollection<SessionDetailGridRow>(data.Model.PaymentAccounts.ToGrid());
            }
            catch (Exception e)
            {
                _services.LogError("SessionIndexViewModel / DisplaySessionReportAsync ", null, e);
            }
        }

        /// <summary>
        /// Fetches the report by the selected session's id, as DisplaySessionReportAsync does, but
        /// hands the model to a SessionReport instead of the grid.
        /// </summary>
        public async Task PrintSessionReportAsync()
        {
            //check if has selected
            if (SelectedSession is null)
            {
                _services.DisplayMessage(Messages.SelectSession);
                return;
            }


            try
            {
                Response<SessionDetailReportModel> data;
                using (var app = await _services.InitializeAsync(false))
                {
                    data = await app.Sessions.GetSessionReportAsync(SelectedSession.Id);
                }

                if (!data.IsValid)
                {
                    _services.DisplayMessage(data);
                    return;
                }

                // The SessionReport instance is not stored; constructing it with the report model
                // is the whole hand-off.
                new SessionReport(data.Model);
            }
            catch (Exception e)
            {
                _services.LogError("SessionIndexViewModel / PrintSessionReportAsync ", null, e);
            }
        }

        /// <summary>
        ///     Clear
        /// </summary>
        /// <returns></returns>
        private async Task ClearAsync()
        {

            // Only UserName is reset here. UserSelected is kept, so the search that follows runs
            // for the same user.
            UserName = string.Empty;
            // Clear sets the dates to the current minute and to two hours later, and sets the
            // hour pickers to match them. SearchAsync takes the time of day only from
            // FromHour and ToHour. At 14:37:12, for example, the searched range runs from
            // 14:37:00 to 16:37:00. If the two hours cross midnight, ToDate moves to
            // the next day.
            FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            var later = DateTime.Now.AddHours(2);
            ToDate = new DateTime(later.Year, later.Month, later.Day, later.Hour, later.Minute, 0);
            FromHour = FromDate;
            ToHour = ToDate;

            // The new search goes through SearchAsync's guards. It prompts when no user is
            // selected and is skipped while an earlier search is still running.
            await SearchAsync();
        }

        /// <summary>
        ///     Clear
        /// </summary>
        /// <returns></returns>
        private async Task ClearSessionDetailAsync()
        {
            // Only the payment account name is reset. The date and time range stays as it was when
            // the detail search runs again.
            PaymentAccountName = string.Empty;

            await SearchSessionDetailAsync();
        }
        /// <summary>
        ///     Can view
        /// </summary>
        /// <returns></returns>
        private bool CanView()
        {
            // The permission is checked against the user captured in the constructor from
            // WpfCurrentUser.Shared.
            return _currentUser.HasPermission(EnumPermission.ViewSessions); 
        }
    }
}
