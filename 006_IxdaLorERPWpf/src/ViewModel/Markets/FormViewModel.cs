/*
 * Backs the market create and edit form. It loads lookup data from the server, lets the user pick
 * a city, then an area, then a street, and sends the form as an InputModel on save. LoadAsync
 * prepares a new entry with a server-given number and preset places. EditLoadAsync fills every
 * field from an existing market and sets Id. Choosing a city or area fetches its child places and
 * refills Areas or Streets; the _isBusy flag stops the setters from starting those fetches while
 * EditLoadAsync runs them itself in order. An empty Id makes save a create, otherwise an edit, and
 * both refresh the owning IndexViewModel's search on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Markets
{
    /// <summary>
    /// Each server call opens an app from _services inside a using block, reads the Response, and
    /// shows its message when it is invalid. Exceptions are caught and logged through
    /// _services.LogError with a location string and, where useful, the data involved, so callers
    /// do not see them.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// List screen whose SearchCommand is run after each valid create or edit, so the grid
        /// shows the change.
        /// </summary>
        private readonly IndexViewModel _viewModel;
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// These defaults, together with the true flags below, match what ClearAsync restores, so a
        /// fresh form and a cleared form start out the same.
        /// </summary>
        private MarketClassification _classification = MarketClassification.T;
        private DateTime _startDate = DateTime.Now;
        private int _number;
        private string _name;
        private string _ownerName;
        private string _phoneNumber;
        private string _email;
        private decimal _allowedValue;
        private int _maximumPaymentPeriod;
        private string _note;
        /// <summary>
        /// True while EditLoadAsync sets the selected city and area itself. The SelectedCity and
        /// SelectedArea setters check it so they do not start a second, unawaited load of child
        /// places.
        /// </summary>
        private bool _isBusy = false;
        private bool _isCompletedData = true;
        private bool _isVIP = true;
        private bool _isActive = true;
        private KeyValuePair _selectedCity;
        private KeyValuePair _selectedArea;
        private KeyValuePair _selectedStreet;
        /// <summary>
        /// Cities comes from the server on load. Areas and Streets are refilled by calling Replace
        /// and Clear on these same instances rather than by assigning new collections.
        /// </summary>
        private ObservableCollection<KeyValuePair> _cities = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _areas = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _streets = new ObservableCollection<KeyValuePair>();

        public FormViewModel(IWindow window, IndexViewModel viewModel)
        {
            // The window is passed to ERPServices, which this class uses for messages, logging and
            // opening app connections.
            _services = new ERPServices(window);
            _viewModel = viewModel;
            // The command is enabled only when CanCreateOrEdit holds. SafeSaveAsync runs SaveAsync
            // through _services.SafeExcuteAsync.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreateOrEdit);
        }

        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// Guid.Empty means a new market. EditLoadAsync sets it, ClearAsync resets it, and
        /// SaveAsync picks create or edit from it.
        /// </summary>
        public Guid Id { get; set; }

        public int Number
        {
            get => _number; set
            {
                _number = value;
                OnPropertyChange(nameof(Number));
            }
        }

        public string Name
        {
            get => _name; set
            {
                _name = value;
                OnPropertyChange(nameof(Name));
            }
        }

        public string OwnerName
        {
            get => _ownerName; set
            {
                _ownerName = value;
                OnPropertyChange(nameof(OwnerName));
            }
        }

        public MarketClassification Classification
        {
            get => _classification; set
            {
                _classification = value;
                OnPropertyChange(nameof(Classification));
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber; set
            {
                _phoneNumber = value;
                OnPropertyChange(nameof(PhoneNumber));
            }
        }

        public string Email
        {
            get => _email; set
            {
                _email = value;
                OnPropertyChange(nameof(Email));
            }
        }

        public DateTime StartDate
        {
            get => _startDate; set
            {
                _startDate = value;
                OnPropertyChange(nameof(StartDate));
            }
        }

        public bool IsCompletedData
        {
            get => _isCompletedData; set
            {
                _isCompletedData = value;
                OnPropertyChange(nameof(IsCompletedData));
            }
        }

        public decimal AllowedValue
        {
            get => _allowedValue; set
            {
                _allowedValue = value;
                OnPropertyChange(nameof(AllowedValue));
            }
        }

        public int MaximumPaymentPeriod
        {
            get => _maximumPaymentPeriod; set
            {
                _maximumPaymentPeriod = value;
                OnPropertyChange(nameof(MaximumPaymentPeriod));
            }
        }

        public bool IsVIP
        {
            get => _isVIP; set
            {
                _isVIP = value;
                OnPropertyChange(nameof(IsVIP));
            }
        }

        public bool IsActive
        {
            get => _isActive; set
            {
                _isActive = value;
                OnPropertyChange(nameof(IsActive));
            }
        }

        public string Note
        {
            get => _note; set
            {
                _note = value;
                OnPropertyChange(nameof(Note));
            }
        }

        public ObservableCollection<KeyValuePair> Cities
        {
            get => _cities;
            set
            {
                _cities = value;
                OnPropertyChange(nameof(Cities));
            }
        }

        public KeyValuePair SelectedCity
        {
            get => _selectedCity;
            set
            {
                _selectedCity = value;
                OnPropertyChange(nameof(SelectedCity));

                //if we are not selecting a specific city when loading values from database i wont call OnSelectedCityChange
                if (_selectedCity is not null && !_isBusy)
                {
                    // The task is not awaited, so the setter returns at once and Areas is refilled
                    // when the server answers. A null city, as set by ClearAsync, makes no
                    // request.
                    OnSelectedCityChange().GetAwaiter();
                }
            }
        }

        public ObservableCollection<KeyValuePair> Areas
        {
            get => _areas;
            set
            {
                _areas = value;
                OnPropertyChange(nameof(Areas));
            }
        }

        public KeyValuePair SelectedArea
        {
            get => _selectedArea;
            set
            {
                _selectedArea = value;
                OnPropertyChange(nameof(SelectedArea));

                //if we are not selecting a specific area when loading values from database i wont call OnSelectedAreaChange
                if (_selectedArea is not null && !_isBusy)
                {
                    // Same pattern as SelectedCity: the street list is loaded in the background,
                    // and null or busy skips it.
                    OnSelectedAreaChange().GetAwaiter();
                }
            }
        }

        public ObservableCollection<KeyValuePair> Streets
        {
            get => _streets;
            set
            {
                _streets = value;
                OnPropertyChange(nameof(Streets));
            }
        }

        /// <summary>
        /// Only this key is sent on save. City and area only narrow down which streets can be
        /// picked.
        /// </summary>
        public KeyValuePair SelectedStreet
        {
            get => _selectedStreet;
            set
            {
                _selectedStreet = value;
                OnPropertyChange(nameof(SelectedStreet));
            }
        }

        /// <summary>
        /// Prepares the form for a new market. The server supplies the next number and the city
        /// list, then the city, area and street are preselected by fixed keys.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<Core.Models.Marketers.PreLoadModel> response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.LoadAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Number = response.Model.Number;

                Cities.Replace(response.Model.Cities);

                //---Here we select a predefined city , area and street--
                SelectedCity = Cities.Where(c => c.Key == new Guid("0dc7841c-22f4-778e-922c-08d89ef54889")).FirstOrDefault();
                // Searches whatever Areas holds at this moment. When no entry has the key,
                // FirstOrDefault gives null, the setter loads no streets, and SaveAsync will later
                // ask for an area.
                SelectedArea = Areas.Where(c => c.Key == new Guid("0dc3881c-42f4-128e-852c-08d89ef25689")).FirstOrDefault();
                SelectedStreet = Streets.Where(c => c.Key == new Guid("0dc3651c-82f4-488e-692c-08d89ef28989")).FirstOrDefault();
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / LoadAsync", null, e);
            }
        }

        /// <summary>
        /// Fills the form from an existing market. Because Id ends up non-empty, a later save goes
        /// through EditAsync.
        /// </summary>
        public async Task EditLoadAsync(Guid id)
        {
            try
            {
                Response<ExtendOutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.FindAsync(id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var model = response.Model;

                Id = model.Id;
                Number = model.Number;
                Name = model.Name;
                OwnerName = model.OwnerName;
                Classification = model.Classification;
                Cities.Replace(response.Model.Cities);

                // Setting _isBusy first makes the setters skip their own fetch. Each level is then
                // loaded with an awaited call, so Areas is filled before the area is looked up,
                // and Streets is filled before the street is looked up.
                _isBusy = true;
                SelectedCity = Cities.Where(c => c.Key == model.CityId).FirstOrDefault();
                await OnSelectedCityChange();

                SelectedArea = Areas.Where(a => a.Key == model.AreaId).FirstOrDefault();
                await OnSelectedAreaChange();
                // Reset before the street is set, because the SelectedStreet setter does not read
                // this flag.
                _isBusy = false;
                SelectedStreet = Streets.Where(s => s.Key == model.StreetId).FirstOrDefault();

                PhoneNumber = model.PhoneNumber;
                AllowedValue = model.AllowedValue;
                MaximumPaymentPeriod = model.MaximumPaymentPeriod;
                Email = model.Email;
                Note = model.Note;
                StartDate = model.StartDate;
                IsActive = model.IsActive;
                IsVIP = model.IsVIP;
                IsCompletedData = model.IsCompletedData;
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / EditLoadAsync", null, e);
            }
        }

        /// <summary>
        /// Entry point for SaveCommand. The real work in SaveAsync runs inside
        /// _services.SafeExcuteAsync.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            await _services.SafeExcuteAsync(SaveAsync);
        }

        /// <summary>
        /// Checks the selections from the top level down and stops at the first missing one,
        /// showing its message. For example, with a city and an area but no street, only
        /// SelectStreet is shown and nothing is sent.
        /// </summary>
        private async Task SaveAsync()
        {
            if (SelectedCity is null)
            {
                _services.DisplayMessage(Messages.SelectCity);
                return;
            }

            if (SelectedArea is null)
            {
                _services.DisplayMessage(Messages.SelectLocation);
                return;
            }

            if (SelectedStreet is null)
            {
                _services.DisplayMessage(Messages.SelectStreet);
                return;
            }

            // City and area are not part of the model. The server gets only StreetId for the
            // location.
            var model = new InputModel()
            {
                Number = Number,
                Name = Name,
                OwnerName = OwnerName,
                Classification = Classification,
                AllowedValue = AllowedValue,
                MaximumPaymentPeriod = MaximumPaymentPeriod,
                PhoneNumber = PhoneNumber,
                IsVIP = IsVIP,
                IsCompletedData = IsCompletedData,
                IsActive = IsActive,
                Email = Email,
                Note = Note,
                StartDate = StartDate,
                StreetId = SelectedStreet.Key
            };

            if (Id == Guid.Empty)
            {
                await CreateAsync(model);
            }
            else
            {
                await EditAsync(model);
            }
        }

        /// <summary>
        /// The response message is shown whether the create is valid or not. An invalid response
        /// leaves the typed data in place. A valid one clears the form for the next entry and
        /// searches the list again.
        /// </summary>
        private async Task CreateAsync(InputModel model)
        {
            try
            {
                Response response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.CreateAsync(model);
                }

                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                // ClearAsync also fetches a new Number from the server, so the form is ready for
                // another market.
                await ClearAsync();
                await _viewModel.SearchCommand.ExecuteAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / CreateAsync", model, e);
            }
        }

        /// <summary>
        /// Unlike CreateAsync, this keeps the form's values after a valid edit, so the same market
        /// stays loaded.
        /// </summary>
        private async Task EditAsync(InputModel model)
        {
            try
            {
                Response response;
                using (var app = await _services.InitializeAsync())
                {
                    // Id is passed separately from the model, since InputModel carries no Id.
                    response = await app.Markets.EditAsync(Id, model);
                }

                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                await _viewModel.SearchCommand.ExecuteAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / EditAsync", model, e);
            }
        }

        /// <summary>
        /// Sets Number to the value the server returns. An invalid response shows its message and
        /// leaves Number unchanged.
        /// </summary>
        private async Task GetMaxNumberAsync()
        {
            try
            {
                Response<int> response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.GetMaxNumberAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Number = response.Model;
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / GetMaxNumberAsync", null, e);
            }
        }

        //if we select from combo box we can use SelectionChangedEventHandler but with pressing a key this is not the case
        private async Task OnSelectedCityChange()
        {
            try
            {

                // Loads the places whose parent is the selected city into Areas. It also empties
                // Streets so no street from the former city stays selectable.
                Response<IEnumerable<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.GetPlacesByParentId(SelectedCity.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Areas.Replace(response.Model);
                Streets.Clear();
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / OnSelectedCityChange", SelectedCity, e);
            }
        }

        private async Task OnSelectedAreaChange()
        {
            try
            {

                // Same request keyed by the selected area. Only Streets is refilled, and Areas
                // stays as it is.
                Response<IEnumerable<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.GetPlacesByParentId(SelectedArea.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Streets.Replace(response.Model);
            }
            catch (Exception e)
            {
                _services.LogError("Market / FormViewModel / OnSelectedAreaChange", SelectedArea, e);
            }
        }

        /// <summary>
        /// Returns the fields to the form's starting values and ends by fetching a new Number from
        /// the server.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = Guid.Empty;
            Name = null;
            OwnerName = null;
            // Null makes the setter skip its fetch. Areas and Streets are emptied directly below
            // instead.
            SelectedCity = null;
            Areas.Clear();
            Streets.Clear();
            PhoneNumber = null;
            AllowedValue = 0;
            MaximumPaymentPeriod = 0;
            Email = null;
            Note = null;
            StartDate = DateTime.Now;
            IsActive = true;
            IsVIP = true;
            IsCompletedData = true;
            await GetMaxNumberAsync();
        }

        /// <summary>
        /// Either permission enables SaveCommand, whether the form is creating or editing.
        /// </summary>
        private bool CanCreateOrEdit()
        {
            return _currentUser.HasPermission(EnumPermission.Market_Add)
                || _currentUser.HasPermission(EnumPermission.Market_Edit);
        }
    }
}
