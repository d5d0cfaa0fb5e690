/*
 * Drives a currency form shown beside a grid. LoadAsync fills the grid from the Currencies service
 * and empties the form. Choosing a grid row loads that currency into the form fields. The create
 * and edit commands send the form fields back and update the grid from the reply. The form's Id
 * tells the two modes apart: it is default after ClearAsync and takes the found currency's Id once
 * a row is selected, and CreateAsync refuses to run while it is set. Each server call opens its
 * own app scope from ERPServices, which is disposed when the method ends.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.Currencies;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Currencies
{
    public class FormViewModel : NotifyPropertyChanged
    {
        private IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;
        private string _name;
        private string _code;
        private decimal _exchangeRate;
        private CurrenciesGridRow _selectedCurrency;
        private ObservableCollection<CurrenciesGridRow> _currenciesGrid = [];
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public FormViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
        {
            _services = new ERPServices(window);
            // New is always enabled. Create and Edit are enabled only when the current user holds
            // the matching permission, as checked by CanCreate and CanEdit.
            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            EditCommand = new RelayCommand(EditAsync, CanEdit);

        }
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        /// <summary>
        /// Holds the Id of the currency loaded into the form, or default when the form is empty;
        /// only OnSelectedChange and ClearAsync set it.
        /// </summary>
        public Guid Id { get; private set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChange(this, nameof(Code));
            }
        }

        public decimal ExchangeRate
        {
            get => _exchangeRate;
            set
            {
                _exchangeRate = value;
                OnPropertyChange(this, nameof(ExchangeRate));
            }
        }

        public CurrenciesGridRow SelectedCurrency
        {
            get => _selectedCurrency;
            set
            {
                _selectedCurrency = value;
                OnPropertyChange(this, nameof(SelectedCurrency));

                // Setting null, as ClearAsync does, skips the lookup, so clearing the form starts
                // no FindAsync call.
                if (SelectedCurrency is not null)
                    this.OnSelectedChange();
            }
        }

        public ObservableCollection<CurrenciesGridRow> CurrenciesGrids
        {
            get => _currenciesGrid;
            set
            {
                _currenciesGrid = value;
                OnPropertyChange(this, nameof(CurrenciesGrids));
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.
                var response = await app.Currencies.IndexAsync();
                // On an invalid reply the grid keeps its earlier rows and the form is not cleared.
                if (!response.IsValid)
                {
                    this._services.DisplayMessage(response);
                    return;
                }
                this.CurrenciesGrids
                       .Replace(response.Model
                       .Currencies
                       .ToGridRows());

                // Clearing after the refill drops any selection and form values that pointed at
                // the old rows.
                await ClearAsync();

            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, so a caller awaiting LoadAsync never sees the
                // exception.
                this._services.LogError("Currencies / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Create runs through SafeExcuteAsync, while Edit is bound to EditAsync directly.
        /// </summary>
        private async Task SafeCreateAsync()
           => await this._services.SafeExcuteAsync(CreateAsync);

        public async Task CreateAsync()
        {

            // A non-default Id means a selected currency is loaded, so the user is told to clear
            // the form before creating.
            if (Id != default)
            {
                this._services.DisplayMessage(Messages.ClearForm);
                return;
            }


            // The model is built before the try so the catch can log the values that were sent.
            var model = new InputModel
            {
                Name = Name,
                Code = Code,
                ExchangeRate = ExchangeRate,
            };
            try
            {
                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.

                #region Handle response.
                var response = await app.Currencies.CreateAsync(model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                // Only a valid reply adds a row, converted from the returned model, without
                // reloading the grid.
                this.CurrenciesGrids.Add(response.Model.ToGridRow());

                await this.ClearAsync();
                #endregion Handle response.
            }
            catch (Exception ex)
            {
                this._services.LogError("Currencies / CreatAsync ", model, ex);
            }
        }

        public async Task EditAsync()
        {

            // Edit targets the selected grid row's Id, not the form's Id.
            if (SelectedCurrency is null)
            {
                this._services.DisplayMessage(Messages.SelectCurrencies);
                return;
            }

            // A row whose IsEditable is false is refused and the form is emptied, so no edit
            // request is sent for it.
            if (!SelectedCurrency.IsEditable)
            {
                this._services.DisplayMessage(Messages.CurrencyIsProtected);
                await this.ClearAsync();
                return;
            }

            // The form values are sent. For example, with row X selected and Name changed in the
            // form, X is renamed on the server.
            var model = new InputModel
            {
                Name = Name,
                Code = Code,
                ExchangeRate = ExchangeRate,
            };
            try
            {

                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.

                #region Handle response.
                var response = await app.Currencies.EditAsync(SelectedCurrency.Id, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                var updatedModel = response.Model;
                // The row is updated in place from the server's reply through its notifying
                // setters. This must happen before ClearAsync, because ClearAsync sets
                // SelectedCurrency to null.
                this.SelectedCurrency.Name = updatedModel.Name;
                this.SelectedCurrency.Code = updatedModel.Code;
                this.SelectedCurrency.ExchangeRate = updatedModel.ExchangeRate;
                await ClearAsync();
                #endregion Handle response.
            }
            catch (Exception ex)
            {
                this._services.LogError("Currencies / EditAsync ", model, ex);
            }
        }

        public async Task ClearAsync()
        {
            // Resetting Id puts the form back in create mode; the method does no real asynchronous
            // work and completes synchronously.
            Id = default;
            Name = string.Empty;
            Code = string.Empty;
            ExchangeRate = default;
            SelectedCurrency = null;
            this._services.ClearErrors();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Runs as async void from the SelectedCurrency setter, so nothing awaits it and the setter
        /// returns before the lookup finishes; its own catch is the only place its failures are
        /// handled.
        /// </summary>
        private async void OnSelectedChange()
        {
            try
            {
                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.

                #region Handle response.
                // Fetches the full currency by the row's Id rather than copying the row, then sets
                // Id, which switches the form to edit mode.
                var response = await app.Currencies.FindAsync(SelectedCurrency.Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    // A failed lookup empties the form and the selection and leaves Id at default.
                    await ClearAsync();
                    return;
                }

                var model = response.Model;
                Id = model.Id;
                Name = model.Name;
                Code = model.Code;
                ExchangeRate = model.ExchangeRate;
                #endregion Handle response.
            }
            catch (Exception ex)
            {
                this._services.LogError("Currencies / OnSelectedChange", SelectedCurrency, ex);
            }
        }

        private bool CanCreate() => this._currentUser.HasPermission(Core.EnumPermission.CreateCurrency);

        private bool CanEdit() => this._currentUser.HasPermission(Core.EnumPermission.EditCurrency);

    }
}
