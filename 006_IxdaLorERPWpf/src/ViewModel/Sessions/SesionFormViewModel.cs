/*
 * Opens and closes the session whose id is kept in ERPSettingProperty.ActiveSessionId, where
 * Guid.Empty means no session is open. Each command goes through _services.SafeExcuteAsync to a
 * private worker. The worker checks the id, calls the Sessions service on a newly initialized app,
 * and on success updates the shared id. Title, CanStartSession, CanCloseSession and IsPrint keep
 * no state of their own; their getters read ERPSettingProperty, so the workers raise their
 * notifications after changing the id.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SesionFormViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;

        public SesionFormViewModel()
        {
            _services = new ERPServices();
            // CanStartOrCloseSession returns true, so neither command disables itself; the workers
            // reject a wrong state with a message instead.
            StartSessionCommand = new RelayCommand(asyncAction: SafeStartSessionAsync, canExecute: CanStartOrCloseSession);
            CloseSessionCommand = new RelayCommand(asyncAction: SafeCloseSessionAsync, canExecute: CanStartOrCloseSession);
        }

        #region Public Events
        /// <summary>
        /// Starts with an empty handler so Invoke in OnSessionOpened works even when nothing has
        /// subscribed.
        /// </summary>
        public event Action SessionOpened = () => { };
        #endregion Public Events

        #region Input/Output Props
        private decimal _initialValue;
        public decimal InitialValue
        {
            get => _initialValue;
            set
            {
                // Rounds to three decimals with decimal.Round's default banker's rounding, so
                // 10.1235 becomes 10.124 and 10.1245 also becomes 10.124.
                _initialValue = decimal.Round(value, 3);
                OnPropertyChange(nameof(InitialValue));
            }
        }

        public new string Title
        {
            // Chosen by whether a session id is stored.
            get => ERPSettingProperty.ActiveSessionId == Guid.Empty ? TranslationSource.Instance["SessionNotStartedTitle"]
                                                                   : TranslationSource.Instance["SessionStartedTitle"];
            // The assigned value is ignored; setting it only raises the notification so bindings
            // read the getter again. CanStartSession, CanCloseSession and IsPrint work the same
            // way.
            set => OnPropertyChange(nameof(Title));
        }

        public bool CanStartSession
        {
            get => ERPSettingProperty.ActiveSessionId == Guid.Empty;
            set => OnPropertyChange(nameof(CanStartSession));
        }

        public bool CanCloseSession
        {
            get => ERPSettingProperty.ActiveSessionId != Guid.Empty;
            set => OnPropertyChange(nameof(CanCloseSession));
        }

        public bool IsPrint
        {
            get => ERPSettingProperty.PrintSessionReport;
            set => OnPropertyChange(nameof(IsPrint));
        }

        /// <summary>
        /// Starts true. It is lowered while a start or close runs and restored in the workers'
        /// finally blocks, including after early returns and logged exceptions.
        /// </summary>
        private bool _canExcute = true;
        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange(nameof(CanExcute));
            }
        }
        #endregion Input/Output Props

        #region Command
        public RelayCommand StartSessionCommand { get; }
        public RelayCommand CloseSessionCommand { get; }
        #endregion Command

        #region Action
        #region Public Methods

        protected virtual void OnSessionOpened() => SessionOpened.Invoke();

        public async Task SafeStartSessionAsync()
        {
            await _services.SafeExcuteAsync(StartSessionAsync);
        }
        #endregion Public Methods

        #region Private Methods
        private async Task StartSessionAsync()
        {
            try
            {
                CanExcute = false;

                // A stored id blocks a second start before any service call.
                if (ERPSettingProperty.ActiveSessionId != Guid.Empty)
                {
                    _services.DisplayMessage(Messages.AlreadySessionIsOpen);
                    return;
                }

                using var app = await _services.InitializeAsync(false);
                var response = await app.Sessions.StartSessionAsync(InitialValue);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The returned model becomes the shared id, which flips Title and both Can flags
                // on their next read.
                ERPSettingProperty.ActiveSessionId = response.Model;

                OnSessionOpened();
                // These only raise notifications; the values follow from the id set above.
                CanStartSession = false;
                CanCloseSession = true;
                OnPropertyChange(nameof(Title));
                // Cleared so the next session starts from zero.
                InitialValue = decimal.Zero;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with no message to the user; finally still restores
                // CanExcute.
                _services.LogError(@"Session / SessionFormViewModel / StartSessionAsync ", null, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        public async Task SafeCloseSessionAsync()
        {
            await _services.SafeExcuteAsync(CloseSessionAsync);
        }

        private async Task CloseSessionAsync()
        {
            try
            {
                CanExcute = false;

                var activeSessionId = ERPSettingProperty.ActiveSessionId;

                if (activeSessionId == Guid.Empty)
                {
                    _services.DisplayMessage(Messages.NoSessionExist);
                    return;
                }

                using var app = await _services.InitializeAsync(false);
                var response = await app.Sessions.CloseSessionAsync(activeSessionId);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Printing runs before the id is cleared because PrintSessionReportAsync returns
                // at once when ActiveSessionId is empty. It opens its own app instance and catches
                // its own errors, so a failed print does not stop ActiveSessionId from being
                // cleared.
                if (IsPrint)
                {
                    await PrintSessionReportAsync();
                }

                // Cleared only after the service accepted the close; a rejected close keeps the id
                // so the user can try again.
                ERPSettingProperty.ActiveSessionId = Guid.Empty;

                CanStartSession = true;
                CanCloseSession = false;
                OnPropertyChange(nameof(Title));
            }
            catch (Exception ex)
            {
                _services.LogError(@"Session / SessionFormViewModel / CloseSessionAsync ", null, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        public async Task PrintSessionReportAsync()
        {
            if (ERPSettingProperty.ActiveSessionId == Guid.Empty)
            {
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Sessions.GetSessionReportAsync(ERPSettingProperty.ActiveSessionId);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Only construction of the report view is relied on; the instance is discarded.
                _ = new View.Sessions.Report.SessionReport(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError(@"SesionFormViewModel / PrintSessionReportAsync ", null, ex);
            }
        }

        private bool CanStartOrCloseSession()
        {
            return true;
        }
        #endregion Private Methods
        #endregion Action
    }
}
