/*
 * Toggles the EventSourcing.Enabled setting, default false, behind a confirmation dialog.
 * LoadAsync copies the stored value into Enabled. SaveAsync compares the form against a fresh read
 * of the store and asks the operator to confirm the change in that direction. It then either
 * writes the new value or puts the stored value back into the form.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.EventSourcing
{
    /// <summary>
    /// Event-source log on/off switch. Permission gating:
    /// ViewEventSourcingSetting (101) for view, EditEventSourcingSetting (100) for
    /// edit.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly ISettingsService _settings;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel()
        {
            _services = new ERPServices();
            _settings = ServiceProviderHelper.ServiceProvider.GetRequiredService<ISettingsService>();
            // Only a save command exists; re-reading is done by LoadAsync or after a declined
            // confirmation.
            SaveCommand = new RelayCommand(asyncAction: SafeSaveAsync, canExecute: CanEdit);
        }

        #region Input/Output Props

        private bool _enabled;
        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; OnPropertyChange(nameof(Enabled)); }
        }

        #endregion

        #region Command

        public RelayCommand SaveCommand { get; }

        #endregion Command

        #region Action

        public async Task LoadAsync()
        {
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            ApplySettingsToForm();
            await Task.CompletedTask;
        }

        private void ApplySettingsToForm()
        {
            // A missing value reads as false, so the switch starts off until a value is stored.
            Enabled = _settings.Get<bool>("EventSourcing.Enabled", false);
        }

        private async Task SafeSaveAsync()
        {
            await _services.SafeExcuteAsync(SaveAsync);
        }

        private async Task SaveAsync()
        {
            if (!CanEdit())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            // Idempotency: don't re-fire the confirm prompt if the operator saved without
            // actually flipping the toggle.
            var current = _settings.Get<bool>("EventSourcing.Enabled", false);
            // Compares with the value just read from the store rather than the one loaded into the
            // form, so only a real change reaches the dialog.
            if (Enabled == current)
            {
                _services.DisplayMessage(TranslationSource.Instance["EventLogStateUnchanged"]);
                return;
            }

            // The message matches the new state: EventLogEnableConfirm when turning on,
            // EventLogDisableConfirm when turning off.
            var confirmText = Enabled
                ? TranslationSource.Instance["EventLogEnableConfirm"]
                : TranslationSource.Instance["EventLogDisableConfirm"];

            var caption = TranslationSource.Instance["EventLogChangeTitle"];

            // The modal dialog blocks here. Only Yes goes on to the write; any other result falls
            // through to the revert.
            if (System.Windows.MessageBox.Show(confirmText,
                                               caption,
                                               System.Windows.MessageBoxButton.YesNo,
                                               System.Windows.MessageBoxImage.Warning)
                != System.Windows.MessageBoxResult.Yes)
            {
                // Revert to current persisted value — operator changed their mind.
                ApplySettingsToForm();
                return;
            }

            try
            {
                // The store is written only after confirmation. A failure is logged, no success
                // message appears and the form keeps the unsaved value.
                await _settings.SetAsync("EventSourcing.Enabled", Enabled);
                _services.DisplayMessage(TranslationSource.Instance["EventLogSettingSaved"]);
            }
            catch (System.Exception ex)
            {
                _services.LogError(@"Settings.EventSourcing / SaveAsync ", null, ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Viewing accepts either event-sourcing permission. Saving needs the edit one, checked by
        /// the command and again inside SaveAsync.
        /// </summary>
        private bool CanView() =>
            _currentUser.HasPermission(EnumPermission.ViewEventSourcingSetting) ||
            _currentUser.HasPermission(EnumPermission.EditEventSourcingSetting);

        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditEventSourcingSetting);

        #endregion
    }
}
