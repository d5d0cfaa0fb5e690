/*
 * Drives a ship-voucher list screen. LoadAsync first fills the currency lookups, then queries
 * vouchers for a date range and an optional currency. Selecting a row copies its currency,
 * exchange rate and foreign value into editable form properties; SaveCurrencyCommand sends those
 * back through the ShipVoucher service and reloads the list on success, and PrintCommand loads the
 * full voucher and shows a report. Each service call first awaits InitializeAsync on the single
 * ERPServices instance created in the constructor, and failures are shown through its
 * DisplayMessage.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using CurrencyOutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ShipChandling
{
    public class ShipVouchersIndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private DateTime _startDate;
        private DateTime _endDate;

        /// <summary>
        /// Currency chosen for filtering the list; the entry whose Id is Guid.Empty means all
        /// currencies.
        /// </summary>
        private CurrencyOutputModel? _filterCurrency;

        private ShipVoucherRow? _selectedVoucher;

        /// <summary>
        /// Form fields for the selected voucher's currency data, filled by LoadSelectedIntoForm and
        /// read by SaveCurrencyAsync.
        /// </summary>
        private CurrencyOutputModel? _voucherCurrency;
        private decimal? _voucherExchangeRate;
        private decimal? _voucherForeignValue;
        private string? _statusText;
        private bool _printInEnglish;

        public ShipVouchersIndexViewModel()
        {
            // The default range covers the last 30 days up to today; Date drops the time part, so
            // both bounds are at midnight.
            _startDate = DateTime.Now.Date.AddDays(-30);
            _endDate = DateTime.Now.Date;

            Vouchers = new ObservableCollection<ShipVoucherRow>();
            Currencies = new ObservableCollection<CurrencyOutputModel>();
            FilterCurrencies = new ObservableCollection<CurrencyOutputModel>();

            _services = new ERPServices();

            SearchCommand = new RelayCommand(ReloadAsync);
            SaveCurrencyCommand = new RelayCommand(SaveCurrencyAsync);
            PrintCommand = new RelayCommand(PrintAsync);
        }

        public RelayCommand SearchCommand { get; }
        public RelayCommand SaveCurrencyCommand { get; }
        public RelayCommand PrintCommand { get; }

        public ObservableCollection<ShipVoucherRow> Vouchers { get; }
        public ObservableCollection<CurrencyOutputModel> Currencies { get; }
        public ObservableCollection<CurrencyOutputModel> FilterCurrencies { get; }

        public DateTime StartDate
        {
            get => _startDate;
            set { _startDate = value; OnPropertyChange(); }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set { _endDate = value; OnPropertyChange(); }
        }

        public CurrencyOutputModel? FilterCurrency
        {
            get => _filterCurrency;
            set { _filterCurrency = value; OnPropertyChange(); }
        }

        public ShipVoucherRow? SelectedVoucher
        {
            get => _selectedVoucher;
            set
            {
                _selectedVoucher = value;
                OnPropertyChange();
                // Every assignment refreshes the form, but on null LoadSelectedIntoForm returns
                // early, so the previous form values stay in place.
                LoadSelectedIntoForm();
            }
        }

        public CurrencyOutputModel? VoucherCurrency
        {
            get => _voucherCurrency;
            set { _voucherCurrency = value; OnPropertyChange(); }
        }

        public decimal? VoucherExchangeRate
        {
            get => _voucherExchangeRate;
            set { _voucherExchangeRate = value; OnPropertyChange(); }
        }

        public decimal? VoucherForeignValue
        {
            get => _voucherForeignValue;
            set { _voucherForeignValue = value; OnPropertyChange(); }
        }

        public bool PrintInEnglish
        {
            get => _printInEnglish;
            set { _printInEnglish = value; OnPropertyChange(); }
        }

        public string? StatusText
        {
            get => _statusText;
            private set { _statusText = value; OnPropertyChange(); }
        }

        public async Task LoadAsync()
        {
            // Lookups go first so FilterCurrency is already set when ReloadAsync builds its
            // filter.
            await LoadLookupsAsync();
            await ReloadAsync();
        }

        private async Task LoadLookupsAsync()
        {
            var services = await _services.InitializeAsync(isLogin: false);

            var currencies = await services.Currencies.IndexAsync();

            // An invalid result is reported and leaves all three collections unchanged.
            if (!currencies.IsValid) { _services.DisplayMessage(currencies); }

            if (currencies.IsValid)
            {
                if (currencies.Model?.Currencies != null)
                {
                    Currencies.Clear();
                    foreach (var item in currencies.Model.Currencies)
                        Currencies.Add(item);

                    FilterCurrencies.Clear();
                    // Adds an "All" entry at index 0 with Guid.Empty, which ReloadAsync turns into
                    // a null CurrencyId.
                    FilterCurrencies.Add(new CurrencyOutputModel
                    {
                        Id = Guid.Empty,
                        Name = TranslationSource.Instance["All"]
                    });
                    foreach (var c in Currencies)
                        FilterCurrencies.Add(c);

                    // Each successful lookup load resets the filter to the "All" entry.
                    FilterCurrency = FilterCurrencies[0];
                }
            }
        }

        private async Task ReloadAsync()
        {
            // A null FilterCurrency or the "All" entry gives CurrencyId null; any other selection
            // filters by its Id.
            var filter = new ShipVoucherFilterModel
            {
                StartDate = StartDate,
                EndDate = EndDate,
                CurrencyId = (FilterCurrency == null || FilterCurrency.Id == Guid.Empty) ? null : FilterCurrency.Id
            };

            var services = await _services.InitializeAsync(isLogin: false);

            var result = await services.ShipVoucher.IndexAsync(filter);

            // On failure the previous rows stay in Vouchers and StatusText keeps its old text.
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            Vouchers.Clear();
            foreach (var row in result.Model!)
                Vouchers.Add(row);

            // An empty result shows the no-vouchers message; otherwise the row count is passed as
            // the argument of the count format string.
            StatusText = Vouchers.Count == 0
                ? TranslationSource.Instance["NoVouchersInSelectedRangeStatus"]
                : string.Format(TranslationSource.Instance["VoucherCountStatusFormat"], Vouchers.Count);
        }

        private void LoadSelectedIntoForm()
        {
            if (SelectedVoucher == null) return;

            // VoucherCurrency becomes null when the voucher has no currency or its CurrencyId is
            // not found in Currencies.
            VoucherCurrency = Currencies.FirstOrDefault(c => c.Id == SelectedVoucher.CurrencyId);
            VoucherExchangeRate = SelectedVoucher.ExchangeRate;
            VoucherForeignValue = SelectedVoucher.ForeignValue;
        }

        private async Task SaveCurrencyAsync()
        {
            if (SelectedVoucher == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectVoucherFirstMessage"]);
                return;
            }

            // ClearCurrency is true only when no currency is chosen, the voucher currently has
            // one, and Currencies is not empty. For example, a voucher with a currency whose
            // picker was cleared gives true, while the same voucher with an empty Currencies list
            // gives false.
            var model = new VoucherCurrencyInputModel
            {
                CurrencyId = VoucherCurrency?.Id,
                ExchangeRate = VoucherExchangeRate,
                ForeignValue = VoucherForeignValue,
                ClearCurrency = (VoucherCurrency == null && SelectedVoucher.CurrencyId != null && Currencies.Count > 0)
            };

            var services = await _services.InitializeAsync(isLogin: false);

            var result = await services.ShipVoucher.ApplyCurrencyAsync(SelectedVoucher.Id, model);
            // The result message is shown whether the call succeeded or failed; only success leads
            // to a reload.
            _services.DisplayMessage(result);

            if (!result.IsValid) return;

            // Reloading refreshes the rows so the list shows the currency values just saved.
            await ReloadAsync();
        }

        private async Task PrintAsync()
        {
            if (SelectedVoucher == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectVoucherFirstMessage"]);
                return;
            }

            var services = await _services.InitializeAsync(isLogin: false);

            // Loads the full voucher by the selected row's Id, because the report is built from
            // this edit model rather than from the list row.
            var result = await services.Vouchers.LoadEditAsync(SelectedVoucher.Id);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            // PrintInEnglish is copied into the report when it is created; toggling it later does
            // not change a report that is already open.
            var report = new VoucherReport(result.Model!)
            {
                PrintInEnglish = PrintInEnglish
            };

            report.Show();
        }
    }
}
