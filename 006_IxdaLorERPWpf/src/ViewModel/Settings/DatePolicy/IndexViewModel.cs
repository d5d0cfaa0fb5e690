/*
 * Edits the DateGuard.BackdateWindowDays setting, which defaults to 7, and shows live the earliest
 * date the entered window would allow. Every change to BackdateWindowDays also raises
 * EarliestAllowedDateText, which is recomputed from today's date on each read. Saving accepts 0 to
 * 365 days and needs EditSetting; viewing needs ViewSetting or EditSetting.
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
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.DatePolicy
{
    /// <summary>
    /// Editable backdate window for the date-guard policy. Operators choose the number of
    /// past days users may backdate documents.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Upper bound for saving, also inserted into the range prompt; the preview itself is not
        /// capped.
        /// </summary>
        private const int MaxWindowDays = 365;

        private readonly ERPServices _services;
        private readonly ISettingsService _settings;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel()
        {
            _services = new ERPServices();
            _settings = ServiceProviderHelper.ServiceProvider.GetRequiredService<ISettingsService>();
            SaveCommand = new RelayCommand(asyncAction: SafeSaveAsync, canExecute: CanEdit);
            ResetCommand = new RelayCommand(asyncAction: ResetAsync, canExecute: CanEdit);
        }

        #region Input/Output Props

        public RelayCommand SaveCommand { get; }
        public RelayCommand ResetCommand { get; }

        private int _backdateWindowDays;
        public int BackdateWindowDays
        {
            get => _backdateWindowDays;
            set
            {
                _backdateWindowDays = value;
                OnPropertyChange(nameof(BackdateWindowDays));
                // The preview depends on this value, so its notification is raised here too.
                OnPropertyChange(nameof(EarliestAllowedDateText));
            }
        }

        /// <summary>
        /// Computes and formats the earliest date the entered window permits as the operator types.
        /// Negative input is treated as zero.
        /// </summary>
        public string EarliestAllowedDateText
        {
            get
            {
                // Negative days clamp to 0 only for the preview, and SaveAsync still rejects them.
                // For example, 7 days read on the 15th gives the 8th, and -3 gives today.
                var days = _backdateWindowDays < 0 ? 0 : _backdateWindowDays;
                // DateTime.Now.Date drops the time, so the result is local midnight and moves
                // forward when the day changes before the next read.
                var earliest = DateTime.Now.Date.AddDays(-days);
                // Two-template lookup keeps the X=0 message readable: the operator typing 0
                // gets the clearer "today only" line, with the date stamped onto it.
                return days == 0
                    ? string.Format(TranslationSource.Instance["DatePolicyTodayOnlyHint"], earliest)
                    : string.Format(TranslationSource.Instance["DatePolicyOldestAcceptedHint"], earliest);
            }
        }

        #endregion Input/Output Props

        #region Action

        public async Task LoadAsync()
        {
            // Without view permission the setting is never read, so the field stays at 0.
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            ApplySettingsToForm();
            // No work is awaited; this only keeps the method awaitable.
            await Task.CompletedTask;
        }

        private void ApplySettingsToForm()
        {
            // Returns 7 when no value is stored; assigning through the property refreshes the
            // preview as well.
            BackdateWindowDays = _settings.Get<int>(
                "DateGuard.BackdateWindowDays", 7);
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

            // Form-level range guard so the operator gets a friendly prompt before saving.
            if (BackdateWindowDays < 0 || BackdateWindowDays > MaxWindowDays)
            {
                _services.DisplayMessage(string.Format(
                    TranslationSource.Instance["DatePolicyDaysRangePrompt"],
                    MaxWindowDays));
                return;
            }

            try
            {
                // A write failure is logged and the success message is skipped.
                await _settings.SetAsync(
                    "DateGuard.BackdateWindowDays",
                    BackdateWindowDays);
                _services.DisplayMessage(Messages.SuccessEdit);
            }
            catch (System.Exception ex)
            {
                _services.LogError(@"Settings.DatePolicy / SaveAsync ", null, ex);
            }
        }

        private async Task ResetAsync()
        {
            // Discards unsaved edits by re-reading the stored value.
            ApplySettingsToForm();
            await Task.CompletedTask;
        }

        #endregion Action

        #region Private Methods

        /// <summary>
        /// EditSetting also grants viewing. ViewSetting alone cannot save or reset because both
        /// commands use CanEdit.
        /// </summary>
        private bool CanView() =>
            _currentUser.HasPermission(EnumPermission.ViewSetting) ||
            _currentUser.HasPermission(EnumPermission.EditSetting);

        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditSetting);

        #endregion Private Methods
    }
}
