/*
 * Drives the close-system screen. LoadAsync only checks the viewer permission. CloseSystemCommand,
 * whose can-execute check is the adder permission, runs SafeCloseSystemAsync. That method captures
 * IdempotentId and passes it through _services.SafeExcuteAsync to CloseSystemAsync.
 * CloseSystemAsync returns at once if the id it gets no longer matches. Otherwise it asks for
 * confirmation, closes the active fiscal year and, only after success, replaces IdempotentId. As a
 * result, a call that captured the id before a successful close does nothing when it runs after
 * that close.
 */
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.CloseSystem
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Properties

        private readonly ERPServices _services;

        /// <summary>
        /// Both permission checks read from this shared current user.
        /// </summary>
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Set to false while a close is running and restored in CloseSystemAsync's finally block.
        /// </summary>
        private bool _canExcute = true;
        public bool CanExcute
        {
            get => _canExcute;
            set { _canExcute = value; OnPropertyChange(nameof(CanExcute)); }
        }
        /// <summary>
        /// Replaced only after a successful close. Cancellation, an invalid result and exceptions
        /// all keep it, so a retry reuses the same id.
        /// </summary>
        public Guid IdempotentId { get; private set; }

        #endregion

        #region Commands

        public RelayCommand CloseSystemCommand { get; }

        #endregion

        public IndexViewModel() 
        { 
            _services = new ERPServices();
            CloseSystemCommand = new RelayCommand(SafeCloseSystemAsync, CanAdd);
            IdempotentId = Guid.NewGuid();
        }

        public async Task LoadAsync()
        {
            // Without the viewer permission a message is shown; with it there is nothing to load,
            // and the method completes immediately.
            if (!CanView())
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.DontHavePermission);
                return;
            }
            await Task.CompletedTask;
        }

        #region Private functions

        private async Task SafeCloseSystemAsync()
        {
            // The id is read when the command fires, so CloseSystemAsync compares against the
            // value current at that moment, not at run time.
            var id = IdempotentId;
            await _services.SafeExcuteAsync(CloseSystemAsync, id);
        }

        private async Task CloseSystemAsync(Guid idempotentId)
        {
            // A stale id means another close already succeeded after this call was issued, so
            // nothing is done.
            if (idempotentId != IdempotentId) return;
            try
            {
                // Cleared before the confirmation so the finally block restores it on every exit
                // path, including cancel and the early returns inside the using block.
                CanExcute = false;
                if (!_services.Confirm(Messages.CloseSystemNote)) return;
                // The app instance is disposed when the block ends, before the success message is
                // shown.
                using (var app = await _services.InitializeAsync())
                {
                    // Close active fiscal year
                    var activeFiscalYear = await app.FiscalYear.GetActiveAsync();
                    if (activeFiscalYear == null)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["NoOpenFiscalYearMessage"]);
                        return;
                    }

                    var resultFiscalYear = await app.FiscalYear.CloseAsync(activeFiscalYear.Id);
                    // On an invalid result the error is shown and IdempotentId is kept, so the
                    // success message and the id change are skipped.
                    if (!resultFiscalYear.IsValid)
                    {
                        _services.DisplayMessage(resultFiscalYear);
                        return;
                    }
                }

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SuccessComplete);
                IdempotentId = Guid.NewGuid(); // Generate a new idempotentId for the next operation
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than shown. IdempotentId stays unchanged.
                _services.LogError("CloseSystem / IndexViewModel / CloseSystemAsync ", null, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        private bool CanView() => _currentUser.HasPermission(EnumPermission.CloseSystemViewer);
        private bool CanAdd() => _currentUser.HasPermission(EnumPermission.CloseSystemAdder);

        #endregion
    }
}
