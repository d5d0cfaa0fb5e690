/*
 * Loads the account and currency lists from the app services, fills the form from the five
 * AutoReorder.* keys in ISettingsService, and writes them back on save. LoadAsync must fill
 * SuspenseAccounts and Currencies before ApplySettingsToForm runs, because FindByKey resolves the
 * stored ids against those collections. Reset re-applies the stored settings without fetching the
 * lists again. Viewing needs ViewSetting or ManageAutoReorder. Saving and resetting need
 * ManageAutoReorder, checked by the commands and again inside SaveAsync.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Shared;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.AutoReorder
{
    /// <summary>
    /// Auto-reorder configuration screen. Lets an operator pick the Suspense account
    /// drafts route through, set the default multiplier and pricing strategy, toggle
    /// the master switch, and override the default currency.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly ISettingsService _settings;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public ObservableCollection<KeyValuePair> SuspenseAccounts { get; } = new();
        /// <summary>
        /// Built once from every value of the enum, each paired with its DisplayName text for the
        /// picker.
        /// </summary>
        public ObservableCollection<EnumOption<AutoReorderPricingStrategy>> PricingStrategies { get; } =
            new(Enum.GetValues<AutoReorderPricingStrategy>()
                .Select(s => new EnumOption<AutoReorderPricingStrategy>(s, s.DisplayName())));

        public ObservableCollection<KeyValuePair> Currencies { get; } = new();

        public IndexViewModel()
        {
            _services = new ERPServices();
            _settings = ServiceProviderHelper.ServiceProvider.GetRequiredService<ISettingsService>();
            SaveCommand = new RelayCommand(asyncAction: SafeSaveAsync, canExecute: CanEdit);
            // Reset also uses CanEdit, so a view-only user cannot re-read the stored values
            // through it either.
            ResetCommand = new RelayCommand(asyncAction: ResetAsync, canExecute: CanEdit);
        }

        #region Input/Output Props

        public RelayCommand SaveCommand { get; }
        public RelayCommand ResetCommand { get; }

        private bool _enabled;
        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; OnPropertyChange(nameof(Enabled)); }
        }

        private KeyValuePair _selectedSuspenseAccount;
        /// <summary>Currently picked Suspense account. <c>null</c> until the load resolves
        /// the persisted id against the available list (or if no id is persisted).</summary>
        public KeyValuePair SelectedSuspenseAccount
        {
            get => _selectedSuspenseAccount;
            set { _selectedSuspenseAccount = value; OnPropertyChange(nameof(SelectedSuspenseAccount)); }
        }

        private decimal _defaultQuantityMultiplier;
        public decimal DefaultQuantityMultiplier
        {
            get => _defaultQuantityMultiplier;
            set { _defaultQuantityMultiplier = value; OnPropertyChange(nameof(DefaultQuantityMultiplier)); }
        }

        private AutoReorderPricingStrategy _selectedPricingStrategy;
        public AutoReorderPricingStrategy SelectedPricingStrategy
        {
            get => _selectedPricingStrategy;
            set { _selectedPricingStrategy = value; OnPropertyChange(nameof(SelectedPricingStrategy)); }
        }

        private KeyValuePair _selectedDefaultCurrency;
        public KeyValuePair SelectedDefaultCurrency
        {
            get => _selectedDefaultCurrency;
            set { _selectedDefaultCurrency = value; OnPropertyChange(nameof(SelectedDefaultCurrency)); }
        }

        #endregion Input/Output Props

        #region Action

        public async Task LoadAsync()
        {
            // Without view permission nothing is loaded and the lists keep their current rows.
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync(false);

                var accountsResponse = await app.AccountsTree.IndexAsync();
                // The list is replaced only on a valid, non-null response. On failure the previous
                // rows stay and no message is shown.
                if (accountsResponse.IsValid && accountsResponse.Model != null)
                {
                    var rows = new List<KeyValuePair>();
                    foreach (var account in accountsResponse.Model)
                    {
                        // The label puts the account number first when one exists: Number "4100"
                        // and Name "Cash" give "4100 - Cash", while a blank number gives just
                        // "Cash".
                        rows.Add(new KeyValuePair
                        {
                            Key = account.Id,
                            Value = string.IsNullOrWhiteSpace(account.Number)
                                ? account.Name
                                : account.Number + " - " + account.Name
                        });
                    }

                    LinqExtensions.Replace(SuspenseAccounts, rows);
                }

                var currenciesResponse = await app.Currencies.IndexAsync();
                // Currencies are labelled as name with the code in brackets, e.g. "Dollar (USD)";
                // a null model or list leaves the collection unchanged.
                if (currenciesResponse.IsValid)
                {
                    if (currenciesResponse.Model?.Currencies != null)
                    {
                        var rows = new List<KeyValuePair>();
                        foreach (var currency in currenciesResponse.Model.Currencies)
                        {
                            rows.Add(new KeyValuePair
                            {
                                Key = currency.Id,
                                Value = currency.Name + " (" + currency.Code + ")"
                            });
                        }

                        LinqExtensions.Replace(Currencies, rows);
                    }
                }

                // Must run after both lists are filled, since the selections are looked up in
                // them. It also runs when either list failed to load.
                ApplySettingsToForm();
            }
            catch (Exception ex)
            {
                // A thrown exception is logged and skips ApplySettingsToForm, so the form keeps
                // its earlier values.
                _services.LogError(@"Settings.AutoReorder / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Reads each key with a default used when nothing is stored: disabled, no suspense
        /// account, multiplier 2, LastPurchasePrice pricing and no default currency.
        /// </summary>
        private void ApplySettingsToForm()
        {
            var enabled = _settings.Get<bool>(
                "AutoReorder.Enabled",
                false);
            Enabled = enabled;

            var suspenseAccountId = _settings.Get<Guid?>(
                "AutoReorder.SuspenseAccountId",
                null);
            // A stored id that is not in the loaded list yields null, which leaves the picker
            // empty.
            SelectedSuspenseAccount = FindByKey(SuspenseAccounts, suspenseAccountId);

            var multiplier = _settings.Get<decimal>(
                "AutoReorder.DefaultQuantityMultiplier",
                2m);
            DefaultQuantityMultiplier = multiplier;

            var pricingStrategy = _settings.Get<AutoReorderPricingStrategy>(
                "AutoReorder.PricingStrategy",
                AutoReorderPricingStrategy.LastPurchasePrice);
            SelectedPricingStrategy = pricingStrategy;

            var currencyId = _settings.Get<Guid?>(
                "AutoReorder.DefaultCurrencyId",
                null);
            SelectedDefaultCurrency = FindByKey(Currencies, currencyId);
        }

        /// <summary>
        /// Returns the instance from the collection rather than a new pair, so the selection
        /// matches an entry the picker holds. Null, Guid.Empty and unknown ids all give null.
        /// </summary>
        private static KeyValuePair FindByKey(ObservableCollection<KeyValuePair> rows, Guid? id)
        {
            if (id is null || id == Guid.Empty) return null;
            foreach (var row in rows)
            {
                if (row.Key == id.Value) return row;
            }

            return null;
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

            // Zero and negative multipliers are rejected, e.g. 0 or -1, while 0.5 passes.
            if (DefaultQuantityMultiplier <= 0)
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterPositiveMultiplier"]);
                return;
            }

            // A suspense account is required only when enabling; saving with the switch off may
            // store no account.
            if (Enabled && SelectedSuspenseAccount is null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectSuspenseAccountToEnable"]);
                return;
            }

            try
            {
                // Keys are written one at a time, and a null selection stores a null id. If a
                // later write throws, the earlier ones stay saved, the error is logged and no
                // success message appears.
                await _settings.SetAsync(
                    "AutoReorder.Enabled",
                    Enabled);

                await _settings.SetAsync(
                    "AutoReorder.SuspenseAccountId",
                    SelectedSuspenseAccount?.Key);

                await _settings.SetAsync(
                    "AutoReorder.DefaultQuantityMultiplier",
                    DefaultQuantityMultiplier);

                await _settings.SetAsync(
                    "AutoReorder.PricingStrategy",
                    SelectedPricingStrategy);

                await _settings.SetAsync(
                    "AutoReorder.DefaultCurrencyId",
                    SelectedDefaultCurrency?.Key);

                _services.DisplayMessage(Messages.SuccessEdit);
            }
            catch (Exception ex)
            {
                _services.LogError(@"Settings.AutoReorder / SaveAsync ", null, ex);
            }
        }

        private async Task ResetAsync()
        {
            // Re-reads the stored settings into the form against the lists already loaded; await
            // Task.CompletedTask only keeps the method awaitable.
            ApplySettingsToForm();
            await Task.CompletedTask;
        }

        #endregion Action

        #region Private Methods

        /// <summary>
        /// Either permission allows viewing, but only ManageAutoReorder allows editing, so a user
        /// with ViewSetting alone can see the values but cannot save.
        /// </summary>
        private bool CanView() =>
            _currentUser.HasPermission(EnumPermission.ViewSetting) ||
            _currentUser.HasPermission(EnumPermission.ManageAutoReorder);

        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.ManageAutoReorder);

        #endregion Private Methods
    }

    /// <summary>View-model wrapper around an enum value paired with its display string.</summary>
    public class EnumOption<T> where T : struct, Enum
    {
        /// <summary>
        /// Stores the value and its label as given; both are read-only afterwards.
        /// </summary>
        public EnumOption(T value, string display)
        {
            Value = value;
            Display = display;
        }

        public T Value { get; }
        public string Display { get; }
    }
}
