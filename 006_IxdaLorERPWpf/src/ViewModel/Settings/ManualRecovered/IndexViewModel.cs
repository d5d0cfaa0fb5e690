/*
 * Shows three on/off settings from the settings service and saves only the ones whose form value
 * differs from the stored value. LoadAsync checks permission and copies the stored values into the
 * bound properties through ApplySettingsToForm. SaveCommand runs SaveAsync through
 * ERPServices.SafeExcuteAsync. SaveAsync re-reads the stored values and writes the expiry flag on
 * its own. It then asks for confirmation and writes the sale and purchase flags together, undoing
 * the sale write if the purchase write throws. After a cancel or a failure, the form is reloaded
 * from storage, so the form and storage share the same three keys.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Wpf.Localization;
using System.Windows;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.ManualRecovered
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly ISettingsService _settings;

        public IndexViewModel()
        {
            _services = new ERPServices();
            // Resolved from the app-wide service provider; GetRequiredService throws if
            // ISettingsService was never registered, so construction fails rather than leaving a
            // null field.
            _settings = ServiceProviderHelper.ServiceProvider.GetRequiredService<ISettingsService>();

            // The command's can-execute uses CanEdit, and SaveAsync checks the permission again
            // before writing anything.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanEdit);
        }

        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// These backing fields hold what the form shows, which can differ from storage until a
        /// save succeeds or the form is reloaded.
        /// </summary>
        private bool _saleEnabled;
        private bool _purchaseEnabled;
        private bool _requireExpiryDate;

        public bool SaleEnabled
        {
            get => _saleEnabled;
            set
            {
                _saleEnabled = value;
                OnPropertyChange();
            }
        }



        public bool PurchaseEnabled
        {
            get => _purchaseEnabled;
            set
            {
                _purchaseEnabled = value;
                OnPropertyChange();
            }
        }



        public bool RequireExpiryDate
        {
            get => _requireExpiryDate;
            set
            {
                _requireExpiryDate = value;
                OnPropertyChange();
            }
        }

        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #region Permissions
        /// <summary>
        /// Viewing is allowed with either View or Edite, so a user who holds only Edite can still
        /// open the screen.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(EnumPermission.View) || _currentUser.HasPermission(EnumPermission.Edite);
        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.Edite);
        #endregion

        #region Public Api

        public async Task LoadAsync()
        {
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            ApplySettingsToForm();
            // Nothing is awaited in this method; the completed task only keeps the Task-returning
            // signature.
            await Task.CompletedTask;
        }

        #endregion

        #region external setting changes
        /// <summary>
        /// Restores the form from the saved settings, e.g. after one of the writes below failed.
        /// </summary>
        private void ApplySettingsToForm()
        {
            // Each key defaults to false when it has never been written, and these keys must stay
            // identical to the ones SaveAsync reads and writes.
            SaleEnabled = _settings.Get<bool>("ManualRecoveredSale.Enabled", false);
            PurchaseEnabled = _settings.Get<bool>("ManualRecoveredPurchase.Enabled", false);
            RequireExpiryDate = _settings.Get<bool>("ManualRecoveredSale.RequireExpiryDate", false);
        }
        #endregion

        #region Commands Action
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

            // Stored values are read again at save time rather than taken from the last load, so a
            // value changed elsewhere since loading is compared correctly.
            bool storedSale = _settings.Get<bool>("ManualRecoveredSale.Enabled", false);
            bool storedPurchase = _settings.Get<bool>("ManualRecoveredPurchase.Enabled", false);
            bool storedRequireExpiry = _settings.Get<bool>("ManualRecoveredSale.RequireExpiryDate", false);

            bool saleChanged = SaleEnabled != storedSale;
            bool purchaseChanged = PurchaseEnabled != storedPurchase;
            bool requireExpiryChanged = RequireExpiryDate != storedRequireExpiry;

            // With no differences, nothing is written and only a notice is shown.
            if (!saleChanged && !purchaseChanged && !requireExpiryChanged)
            {
                _services.DisplayMessage(TranslationSource.Instance["ManualRecoveredNoChanges"]);
                return;
            }

            // The expiry flag is written before and apart from the confirmation dialog; if this
            // write throws, the form is reset and the sale and purchase flags are not attempted.
            if (requireExpiryChanged)
            {
                try
                {
                    await _settings.SetAsync("ManualRecoveredSale.RequireExpiryDate", RequireExpiryDate);
                }
                catch (Exception ex)
                {
                    ApplySettingsToForm();
                    _services.DisplayMessage(TranslationSource.Instance["ManualRecoveredSaveFailed"]);
                    _services.LogError("Settings.ManualRecovered / " + nameof(SaveAsync) + " ", null, ex);
                    return;
                }
            }

            // When only the expiry flag changed, its new state is reported and the restart prompt
            // below is skipped.
            if (!saleChanged && !purchaseChanged)
            {
                _services.DisplayMessage(RequireExpiryDate
                    ? TranslationSource.Instance["ManualRecoveredExpiryRequiredOn"]
                    : TranslationSource.Instance["ManualRecoveredExpiryRequiredOff"]);
                return;
            }

            // One notice per changed mode; for example, sale switched on and purchase unchanged
            // gives a single line, the sale enable notice.
            var notices = new List<string>();
            if (saleChanged)
            {
                notices.Add(SaleEnabled
                    ? TranslationSource.Instance["ManualRecoveredSalesEnableNotice"]
                    : TranslationSource.Instance["ManualRecoveredSalesDisableNotice"]);
            }
            if (purchaseChanged)
            {
                notices.Add(PurchaseEnabled
                    ? TranslationSource.Instance["ManualRecoveredPurchasesEnableNotice"]
                    : TranslationSource.Instance["ManualRecoveredPurchasesDisableNotice"]);
            }

            // Notices are joined with newlines and the restart prompt is appended directly after
            // them; any answer other than Yes counts as a cancel.
            if (MessageBox.Show(
                    string.Join("\n", notices) + TranslationSource.Instance["ManualRecoveredRestartPrompt"],
                    TranslationSource.Instance["ManualRecoveredModeChangeTitle"],
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                // Cancelled - restore the form to what is actually stored.
                ApplySettingsToForm();
                return;
            }

            // A purchase write lost to an error must not leave the two modes out of step, so the
            // sale write is put back in that case and the whole change is reported as failed.
            try
            {
                if (saleChanged)
                {
                    // Sale is written first so that, if the purchase write fails, only this one
                    // write needs undoing.
                    await _settings.SetAsync("ManualRecoveredSale.Enabled", SaleEnabled);
                }
                if (purchaseChanged)
                {
                    try
                    {
                        await _settings.SetAsync("ManualRecoveredPurchase.Enabled", PurchaseEnabled);
                    }
                    catch
                    {
                        // The purchase tap failed, so the sale tap written just above - and nothing
                        // else - has to be put back. A failure while undoing is not worth masking
                        // the original exception with.
                        if (saleChanged)
                        {
                            try
                            {
                                // storedSale is the value read at the start of this save, so the
                                // undo puts back exactly what was there before.
                                await _settings.SetAsync("ManualRecoveredSale.Enabled", storedSale);
                            }
                            catch
                            {
                                // Cannot undo either - the message below still says Save failed.
                            }
                        }
                        // Rethrowing sends the purchase failure to the outer catch, which reloads
                        // the form and reports the failure; an expiry write made earlier in this
                        // save stays in place.
                        throw;
                    }
                }

                // Reached only after every requested write has returned without throwing.
                _services.DisplayMessage(TranslationSource.Instance["ManualRecoveredSaved"]);
            }
            catch (Exception ex)
            {
                // Reloading shows whatever storage now holds after the writes and any undo.
                ApplySettingsToForm();
                _services.DisplayMessage(TranslationSource.Instance["ManualRecoveredSaveFailed"]);
                _services.LogError("Settings.ManualRecovered / " + nameof(SaveAsync) + " ", null, ex);
            }
        }
        #endregion
    }
}
