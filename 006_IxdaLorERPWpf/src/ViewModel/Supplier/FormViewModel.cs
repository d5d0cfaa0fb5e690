/*
 * Backs the supplier add/edit form: it holds the editable supplier fields, a four-level country,
 * city, location and street cascade, and a save command gated by the user's permission. A caller
 * constructs it with an optional record id and then awaits LoadAsync. LoadAsync fetches the
 * country list and a proposed number, then either loads the existing record or preselects a
 * default chain of places. Each selection asks the place service for the children of the chosen
 * key and fills the next list, and the street step resolves the chosen street into StreetId.
 * Saving checks that every level is chosen, builds an input model, creates or edits through the
 * supplier service, shows the response and raises SuccessSave on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core.Models.Enums.Supplier;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier
{
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Opens a short-lived app session for each service call, each disposed by its using block,
        /// and is also used to display responses and log failures.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Fixed at construction. Guid.Empty means add mode, and any other value is the supplier to
        /// load for editing. It drives IsEdit, Title and the permission CanCreateOrEdit checks.
        /// </summary>
        private readonly Guid _editId;
        /// <summary>
        /// Taken from the shared WPF user when the object is created; only CanCreateOrEdit reads
        /// it.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #region Properties

        // Form Properties
        public RelayCommand SaveCommand { get; }
        public bool IsEdit => _editId != Guid.Empty;
        /// <summary>
        /// Looked up through TranslationSource on each read. No change notification is raised for
        /// it, and since _editId never changes the chosen key stays the same.
        /// </summary>
        public string Title => IsEdit ? TranslationSource.Instance["EditSupplierTitle"] : TranslationSource.Instance["AddSupplierTitle"];
        /// <summary>
        /// Set only by EditLoadAsync from the loaded record. It stays Guid.Empty in add mode or
        /// when the edit load fails, and SaveAsync uses that to choose between create and edit.
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// Written only by OnSelectedStreetChange: the key returned by the street lookup, or
        /// default when that lookup is invalid. SaveAsync refuses to save while it is default.
        /// </summary>
        public Guid StreetId { get; set; }
        /// <summary>
        /// True while LoadAsync or EditLoadAsync set the place selections in code. It stops the
        /// selection setters from starting their own child loads, so each load is awaited once and
        /// in order. It also stops OnSelectedCountryChange from clearing Locations and Streets.
        /// </summary>
        private bool _isBusy;
        private string _name;
        private string _englishName;
        private string _ownarName;
        private int _number;
        private string _phoneNumber;
        private string _secondPhoneNumber;
        private string _email;
        private string _note;
        /// <summary>
        /// New suppliers start as Manual and active; EditLoadAsync overwrites both.
        /// </summary>
        private Classification _classification = Classification.Manual;
        private bool _isActive = true;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public string EnglishName
        {
            get => _englishName;
            set
            {
                _englishName = value;
                OnPropertyChange(this, nameof(EnglishName));
            }
        }

        public string OwnarName
        {
            get => _ownarName;
            set
            {
                _ownarName = value;
                OnPropertyChange(this, nameof(OwnarName));
            }
        }

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChange(this, nameof(PhoneNumber));
            }
        }

        public string SecondPhoneNumber
        {
            get => _secondPhoneNumber;
            set
            {
                _secondPhoneNumber = value;
                OnPropertyChange(this, nameof(SecondPhoneNumber));
            }
        }

        public Classification Classification
        {
            get => _classification;
            set
            {
                _classification = value;
                OnPropertyChange(this, nameof(Classification));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChange(this, nameof(Email));
            }
        }
        /// <summary>
        /// Captured when the view model is constructed, so a new supplier's start date defaults to
        /// the moment the form was created.
        /// </summary>
        private DateTime _startDate = DateTime.Now;

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange(this, nameof(StartDate));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChange(this, nameof(IsActive));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChange(this, nameof(Note));
            }
        }

        // Lists
        private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _countries = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _cities = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _locations = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();
        private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> _streets = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair>();

        public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> Countries
        {
            get => _countries;
            set
            {
                _countries = value;
                OnPropertyChange(this, nameof(Countries));
            }
        }

        private IxdaLor.ERP.Core.Shared.KeyValuePair _selectedCountry;
        public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                _selectedCountry = value;
                OnPropertyChange(this, nameof(SelectedCountry));

                // A user pick, made while not busy, starts loading the cities without waiting for
                // the task. Failures surface only through the logging inside
                // OnSelectedCountryChange. Setting null loads nothing.
                if (SelectedCountry != null && !_isBusy)
                {
                    OnSelectedCountryChange().GetAwaiter();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> Cities
        {
            get => _cities;
            set
            {
                _cities = value;
                OnPropertyChange(this, nameof(Cities));
            }
        }

        private IxdaLor.ERP.Core.Shared.KeyValuePair _selectedCity;

        public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedCity
        {
            get => _selectedCity;
            set
            {
                _selectedCity = value;
                OnPropertyChange(this, nameof(SelectedCity));

                // Same pattern as the country: a user pick starts loading this city's locations
                // without waiting.
                if (SelectedCity != null && !_isBusy)
                {
                    OnSelectedCityChange().GetAwaiter();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> Locations
        {
            get => _locations;
            set
            {
                _locations = value;
                OnPropertyChange(this, nameof(Locations));
            }
        }

        private IxdaLor.ERP.Core.Shared.KeyValuePair _selecteLocation;

        public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedLocation
        {
            get => _selecteLocation;
            set
            {
                _selecteLocation = value;
                OnPropertyChange(this, nameof(SelectedLocation));

                // A user pick starts loading the streets under this location.
                if (SelectedLocation != null && !_isBusy)
                {
                    OnSelectedLocationChange().GetAwaiter();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> Streets
        {
            get => _streets;
            set
            {
                _streets = value;
                OnPropertyChange(this, nameof(Streets));
            }
        }

        private IxdaLor.ERP.Core.Shared.KeyValuePair _selectedStreet;

        public IxdaLor.ERP.Core.Shared.KeyValuePair SelectedStreet
        {
            get => _selectedStreet;
            set
            {
                _selectedStreet = value;
                OnPropertyChange(this, nameof(SelectedStreet));

                // A user pick starts resolving the street into StreetId. When that lookup fails,
                // OnSelectedStreetChange sets this property back to null, which passes through
                // here and starts nothing further.
                if (SelectedStreet != null && !_isBusy)
                {
                    OnSelectedStreetChange().GetAwaiter();
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts with an empty handler so Invoke needs no null check; raised only after a valid
        /// create or edit response.
        /// </summary>
        public event Action SuccessSave = () => { };
        /// <summary>
        /// Add-mode constructor: delegates with Guid.Empty as the edit id.
        /// </summary>
        public FormViewModel(IWindow window) : this(window, Guid.Empty)
        {
        }

        public FormViewModel(IWindow window, Guid editId)
        {
            _services = new ERPServices(window);
            _editId = editId;
            // CanCreateOrEdit decides whether the command may run; SafeSaveAsync performs the
            // save.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreateOrEdit);
        }

        /// <summary>
        /// Must be awaited after construction, because it fills Countries, which both the add and
        /// edit paths search. It then either hands over to EditLoadAsync or sets the add-mode
        /// defaults.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<PreloadModel> preLoad;

                // The session is disposed right after the call; the response is handled outside
                // the using block.
                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    preLoad = await app.Supplier.IndexAsync();
                }

                // An invalid preload shows its message and stops, leaving every list empty, so a
                // later save stops at the country check.
                if (!preLoad.IsValid)
                {
                    _services.DisplayMessage(preLoad);
                    return;
                }

                // Filled through the Replace extension rather than by assigning a new collection,
                // so the Countries setter is not used.
                Countries.Replace(preLoad.Model.Countries);

                if (IsEdit)
                {
                    await EditLoadAsync(_editId);
                    return;
                }

                // MaxNumber from the preload is used as the new supplier's number as it stands.
                Number = preLoad.Model.MaxNumber;
                // Setting _isBusy before each assignment keeps the setter from starting a load, so
                // the explicit await that follows runs it once. Cities must exist before a city
                // can be found, and so on down to streets. If a fixed key is absent,
                // FirstOrDefault gives null and the following change method returns at once. For
                // example, a missing country leaves Cities empty, so the city, location and street
                // all end up null.
                _isBusy = true;
                SelectedCountry = Countries.Where(c => c.Key == new Guid("0dc3541c-11f4-488e-982c-08d89ef29329")).FirstOrDefault();
                await OnSelectedCountryChange();

                _isBusy = true;
                SelectedCity = Cities.Where(c => c.Key == new Guid("0dc7841c-22f4-778e-922c-08d89ef54889")).FirstOrDefault();
                await OnSelectedCityChange();

                _isBusy = true;
                SelectedLocation = Locations.Where(c => c.Key == new Guid("0dc3881c-42f4-128e-852c-08d89ef25689")).FirstOrDefault();
                await OnSelectedLocationChange();

                _isBusy = true;
                SelectedStreet = Streets.Where(c => c.Key == new Guid("0dc3651c-82f4-488e-692c-08d89ef28989")).FirstOrDefault();
                await OnSelectedStreetChange();

                // Reached only when all four steps finish; from here, user picks start loads
                // through the setters again.
                _isBusy = false;
            }
            catch (Exception exception)
            {
                // Logged without a message to the user; the caller's await completes normally.
                _services.LogError($"Supplier / FormViewModel / LoadAsync", null, exception);
            }
        }

        /// <summary>
        /// Copies the loaded supplier's fields into the form, then walks the cascade with the
        /// record's country, city, location and street keys in the same busy-guarded order as the
        /// add path. Countries must already be filled by LoadAsync.
        /// </summary>
        private async Task EditLoadAsync(Guid id)
        {
            try
            {
                Response<OutputModel> find;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    find = await app.Supplier.FindAsync(id);
                }

                // The message is shown and Id stays Guid.Empty, which makes SaveAsync skip saving
                // in edit mode.
                if (!find.IsValid)
                {
                    _services.DisplayMessage(find);
                    return;
                }

                var responseModel = find.Model;

                // Once Id is set, SaveAsync calls EditAsync instead of CreateAsync.
                Id = responseModel.Id;
                Name = responseModel.Name;
                Number = responseModel.Number;
                PhoneNumber = responseModel.PhoneNumber;
                SecondPhoneNumber = responseModel.SecondPhoneNumber;
                EnglishName = responseModel.EnglishName;
                OwnarName = responseModel.OwnarName;
                StartDate = responseModel.StartDate;
                Classification = responseModel.Classification;
                Email = responseModel.Email;
                Note = responseModel.Note;
                IsActive = responseModel.IsActive;

                _isBusy = true;
                SelectedCountry = Countries.Where(c => c.Key == responseModel.Country.Key).FirstOrDefault();
                await OnSelectedCountryChange();

                _isBusy = true;
                SelectedCity = Cities.Where(c => c.Key == responseModel.City.Key).FirstOrDefault();
                await OnSelectedCityChange();

                _isBusy = true;
                SelectedLocation = Locations.Where(l => l.Key == responseModel.Location.Key).FirstOrDefault();
                await OnSelectedLocationChange();

                _isBusy = true;
                // The street lookup awaited next sets StreetId, which SaveAsync requires.
                SelectedStreet = Streets.Where(s => s.Key == responseModel.Street.Key).FirstOrDefault();
                await OnSelectedStreetChange();

                _isBusy = false;
            }
            catch (Exception ex)
            {
                // The requested id is logged along with the exception.
                _services.LogError($"Supplier / FormViewModel / EditLoadAsync", id, ex);
            }
        }

        /// <summary>
        /// The command runs the save through SafeExcuteAsync rather than calling SaveAsync
        /// directly.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            await _services.SafeExcuteAsync(SaveAsync);
        }

        /// <summary>
        /// Checks the cascade top-down and reports only the first missing level, so a form with
        /// nothing chosen shows only the country message.
        /// </summary>
        private async Task SaveAsync()
        {
            if (SelectedCountry == null)
            {
                _services.DisplayMessage(Messages.SelectCountry);
                return;
            }

            if (SelectedCity == null)
            {
                _services.DisplayMessage(Messages.SelectCity);
                return;
            }

            if (SelectedLocation == null)
            {
                _services.DisplayMessage(Messages.SelectLocation);
                return;
            }

            // The check uses StreetId, which is set only after the street lookup succeeds, together
            // with the presence of SelectedStreet.
            if (StreetId == default || SelectedStreet == null)
            {
                _services.DisplayMessage(Messages.SelectStreet);
                return;
            }

            // StreetId in the model comes from SelectedStreet.Key, which the street check above
            // has made non-null.
            var inputModel = new InputModel
            {
                Name = Name,
                EnglishName = EnglishName,
                OwnarName = OwnarName,
                Number = Number,
                PhoneNumber = PhoneNumber,
                SecondPhoneNumber = SecondPhoneNumber,
                Classification = Classification,
                Email = Email,
                StartDate = StartDate,
                Note = Note,
                IsActive = IsActive,
                StreetId = SelectedStreet.Key,
            };

            // Guid.Empty here means no record was loaded: an add form creates a new supplier, an
            // edit form whose load failed is not saved.
            if (Id == Guid.Empty)
            {
                if (IsEdit)
                {
                    return;
                }

                await CreateAsync(inputModel);
            }
            else
            {
                await EditAsync(inputModel);
            }
        }

        /// <summary>
        /// Shows the response whether it is valid or not, and raises SuccessSave only when it is
        /// valid. An exception is logged with the input model and nothing is raised.
        /// </summary>
        private async Task CreateAsync(InputModel model)
        {
            try
            {
                Response<OutputModel> create;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    create = await app.Supplier.CreateAsync(model);
                }

                _services.DisplayMessage(create);

                if (!create.IsValid)
                {
                    return;
                }

                SuccessSave.Invoke();
            }
            catch (Exception ex)
            {
                _services.LogError($"Supplier / FormViewModel / CreateAsync", model, ex);
            }
        }

        /// <summary>
        /// Works like CreateAsync, but sends the loaded Id together with the model to the edit
        /// call.
        /// </summary>
        private async Task EditAsync(InputModel model)
        {
            try
            {
                Response<OutputModel> edit;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    edit = await app.Supplier.EditAsync(Id, model);
                }

                _services.DisplayMessage(edit);

                if (!edit.IsValid)
                {
                    return;
                }

                SuccessSave.Invoke();
            }
            catch (Exception ex)
            {
                _services.LogError($"Supplier / FormViewModel / EditAsync", model, ex);
            }
        }

        /// <summary>
        /// Fetches the places under the selected country with GetPlaces and puts them into Cities.
        /// The same GetPlaces call serves every level; only the parent key changes.
        /// </summary>
        private async Task OnSelectedCountryChange()
        {
            if (SelectedCountry == null)
            {
                return;
            }

            try
            {
                Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>> response;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    response = await app.Place.GetPlaces(SelectedCountry.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Cities.Replace(response.Model);

                // Only for a user pick: the lower lists still hold the old country's entries, so
                // they are emptied. Each Clear is queued on the UI dispatcher and awaited, so it
                // has run before the method returns. During a programmatic load, the next step
                // refills them instead.
                if (!_isBusy)
                {
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Locations.Clear();
                    }));

                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Streets.Clear();
                    }));
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"Supplier / FormViewModel / OnSelectedCountryChange", SelectedCountry, ex);
            }
        }

        /// <summary>
        /// Fetches the places under the selected city into Locations.
        /// </summary>
        private async Task OnSelectedCityChange()
        {
            if (SelectedCity == null)
            {
                return;
            }

            try
            {
                Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>> response;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    response = await app.Place.GetPlaces(SelectedCity.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Locations.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Supplier / FormViewModel / OnSelectedCityChange", SelectedCity, ex);
            }
        }

        /// <summary>
        /// Fetches the places under the selected location into Streets.
        /// </summary>
        private async Task OnSelectedLocationChange()
        {
            if (SelectedLocation == null)
            {
                return;
            }

            try
            {
                Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>> response;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    response = await app.Place.GetPlaces(SelectedLocation.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Streets.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Supplier / FormViewModel / OnSelectedLocationChange", SelectedLocation, ex);
            }
        }

        /// <summary>
        /// Resolves the selected street with Place.FindAsync and stores the returned key in
        /// StreetId.
        /// </summary>
        private async Task OnSelectedStreetChange()
        {
            if (SelectedStreet == null)
            {
                return;
            }

            try
            {
                Response<IxdaLor.ERP.Core.Shared.KeyValuePair> findStreet;

                using (var app = await _services.InitializeAsync(reportMessages: false))
                {
                    findStreet = await app.Place.FindAsync(SelectedStreet.Key);
                }

                // StreetId and SelectedStreet are both cleared, so SaveAsync reports the street as
                // missing until another street resolves.
                if (!findStreet.IsValid)
                {
                    _services.DisplayMessage(findStreet);
                    StreetId = default;
                    SelectedStreet = null;
                    return;
                }

                StreetId = findStreet.Model.Key;
            }
            catch (Exception ex)
            {
                // On an exception, StreetId keeps whatever value it had before.
                _services.LogError($"Supplier / FormViewModel / OnSelectedStreetChange", null, ex);
            }
        }
        /// <summary>
        /// Edit mode requires SupplierEdit, and add mode requires SupplierCreate.
        /// </summary>
        private bool CanCreateOrEdit()
        {
            // IsEdit cannot change after construction, so each instance always checks the same
            // permission.
            return IsEdit
                ? _currentUser.HasPermission(EnumPermission.SupplierEdit)
                : _currentUser.HasPermission(EnumPermission.SupplierCreate);
        }
    }
}
