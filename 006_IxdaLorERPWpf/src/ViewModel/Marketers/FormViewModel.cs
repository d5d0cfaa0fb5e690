/*
 * Backs a form for creating or editing one marketer record and sends it to the server through the
 * ERP services. Each field is a property that raises change notifications. Place lists cascade:
 * choosing a city fetches its child places into Areas and MarkitingAreas and empties Streets,
 * choosing an area fetches Streets, and typing a market area name searches marketing areas.
 * LoadAsync prepares an empty form, while EditLoadAsync fills it from a saved record and sets
 * _isBusy so it can run the cascade itself, in order. Saving checks the four selections, builds an
 * InputModel, creates or edits depending on Id, and then refreshes the list view.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Marketers
{
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Read only by CanCreateOrEdit, which checks the create or edit permission.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Created per form from the owning window. Every server call, message and error log goes
        /// through it.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// The list view; its SearchCommand is run after a successful create or edit so the list
        /// shows the change.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Set by LoadAsync, by EditLoadAsync from the saved record, and by GetMaxNumberAsync after
        /// each successful create.
        /// </summary>
        private int _Number;
        private string? _name;
        /// <summary>
        /// Search text for marketing areas; a non-blank value starts a search from the
        /// MarketAreaName setter.
        /// </summary>
        private string? _marketAreaName;

        #region Text Box Properties

        private string? _cardNumber = null;
        private string? _passportNumber = null;
        private string? _phoneNumber = null;
        private string? _email = null;

        #endregion

        #region Other Properties

        /// <summary>
        /// A new form starts with the VIP classification and IsVIP true. They are separate fields
        /// and both are sent in the InputModel.
        /// </summary>
        private MarketerClassification _classification = MarketerClassification.VIP;
        private decimal _allowedValue;
        private int _maximumPaymentPeriod;
        /// <summary>
        /// Taken when the form is constructed; ClearAsync sets it to the current time again.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private string? _note = null;

        #endregion

        #region Flags

        private bool _isCompletedData = true;
        /// <summary>
        /// Set only by EditLoadAsync while it selects the city and area, so the SelectedCity and
        /// SelectedArea setters skip their own fetches.
        /// </summary>
        private bool _isBusy;
        private bool _isVIP = true;
        private bool _isActive = true;

        #endregion

        #region Collections

        /// <summary>
        /// Bound lists. Most code refills these instances; EditLoadAsync instead assigns
        /// MarkitingAreas a new collection.
        /// </summary>
        private ObservableCollection<KeyValuePair> _cities = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _areas = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _streets = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _markitingAreas = new ObservableCollection<KeyValuePair>();

        #endregion

        #region Selections

        /// <summary>
        /// Null means nothing is chosen; SaveAsync refuses to save while any of these four is null.
        /// </summary>
        private KeyValuePair? _selectedCity;
        private KeyValuePair? _selectedArea;
        private KeyValuePair? _selectedStreet;
        private KeyValuePair? _selectedMarketeArea;

        #endregion

        #region Commands

        public RelayCommand CreateCommand { get; }

        #endregion

        #region Proberties

        /// <summary>
        /// Guid.Empty means create mode. EditLoadAsync sets it and ClearAsync resets it, and it
        /// picks both the permission in CanCreateOrEdit and the create-or-edit branch in SaveAsync.
        /// It raises no change notification.
        /// </summary>
        public Guid Id { get; set; }

        public int Number
        {
            get => _Number;
            set
            {
                _Number = value;
                OnPropertyChange();
            }
        }

        public string? Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }

        public string? CardNumber
        {
            get => _cardNumber;
            set
            {
                _cardNumber = value;
                OnPropertyChange();
            }
        }

        public string? PassportNumber
        {
            get => _passportNumber;
            set
            {
                _passportNumber = value;
                OnPropertyChange();
            }
        }

        public string? PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChange();
            }
        }

        public string? Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChange();
            }
        }

        public MarketerClassification Classification
        {
            get => _classification;
            set
            {
                _classification = value;
                OnPropertyChange();
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange();
            }
        }

        public bool IsCompletedData
        {
            get => _isCompletedData;
            set
            {
                _isCompletedData = value;
                OnPropertyChange();
            }
        }

        public decimal AllowedValue
        {
            get => _allowedValue;
            set
            {
                _allowedValue = value;
                OnPropertyChange();
            }
        }

        public int MaximumPaymentPeriod
        {
            get => _maximumPaymentPeriod;
            set
            {
                _maximumPaymentPeriod = value;
                OnPropertyChange();
            }
        }

        public bool IsVIP
        {
            get => _isVIP;
            set
            {
                _isVIP = value;
                OnPropertyChange();
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChange();
            }
        }

        public string? Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<KeyValuePair> Cities
        {
            get => _cities;
            set
            {
                _cities = value;
                OnPropertyChange();
            }
        }

        public KeyValuePair? SelectedCity
        {
            get => _selectedCity;
            set
            {
                _selectedCity = value;
                OnPropertyChange();

                // The call starts the area fetch and the setter returns before it finishes, so the
                // lists change when the response arrives. Null, as set by ClearAsync, fetches
                // nothing.
                if (SelectedCity is not null && !_isBusy)
                {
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
                OnPropertyChange();
            }
        }

        public KeyValuePair? SelectedArea
        {
            get => _selectedArea;
            set
            {
                _selectedArea = value;
                OnPropertyChange();

                // Starts the street fetch for the chosen area in the same non-waiting way as
                // SelectedCity.
                if (SelectedArea is not null && !_isBusy)
                {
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
                OnPropertyChange();
            }
        }

        /// <summary>
        /// No fetch here. Its Key becomes the StreetId that SaveAsync sends.
        /// </summary>
        public KeyValuePair? SelectedStreet
        {
            get => _selectedStreet;
            set
            {
                _selectedStreet = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Filled from three places: the chosen city's child places, a name search, or the single
        /// saved entry in edit mode.
        /// </summary>
        public ObservableCollection<KeyValuePair> MarkitingAreas
        {
            get => _markitingAreas;
            set
            {
                _markitingAreas = value;
                OnPropertyChange();
            }
        }

        public KeyValuePair? SelectedMarketeArea
        {
            get => _selectedMarketeArea;
            set
            {
                _selectedMarketeArea = value;
                OnPropertyChange();
            }
        }

        public string? MarketAreaName
        {
            get => _marketAreaName;
            set
            {
                _marketAreaName = value;
                OnPropertyChange();

                // Null or whitespace text skips the search, so clearing the name in ClearAsync
                // sends no request.
                if (!string.IsNullOrWhiteSpace(MarketAreaName))
                {
                    OnMarketAreaNameChange().GetAwaiter();
                }
            }
        }

        #endregion

        public FormViewModel(IWindow window, IndexViewModel indexViewModel)
        {
            _services = new ERPServices(window);
            _indexViewModel = indexViewModel;

            // SafeSaveAsync runs the save, and CanCreateOrEdit is given as the command's second
            // delegate for the permission check.
            CreateCommand = new RelayCommand(SafeSaveAsync, CanCreateOrEdit);
        }

        /// <summary>
        /// Prepares a new-marketer form from a preload model holding the number and the city list.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<PreLoadModel> response;

                // The app is disposed before the response is checked; every server call in this
                // class follows this pattern.
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.LoadAsync();
                }

                // An invalid response is shown to the user and leaves the form as it was.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Number = response.Model.Number;
                // Cities is refilled through Replace on the existing instance, not reassigned.
                Cities.Replace(response.Model.Cities);

                // Each default is looked up by a fixed key in the current list. A key that is not
                // present gives null and leaves that selection empty.
                SelectedCity = Cities.Where(c => c.Key == Guid.Parse("0dc7841c-22f4-778e-922c-08d89ef54889"))?.FirstOrDefault();
                SelectedArea = Areas.Where(c => c.Key == Guid.Parse("0dc3881c-42f4-128e-852c-08d89ef25689"))?.FirstOrDefault();
                SelectedMarketeArea = Areas.Where(c => c.Key == Guid.Parse("0dc3881c-42f4-128e-852c-08d89ef25689"))?.FirstOrDefault();
                SelectedStreet = Streets.Where(c => c.Key == Guid.Parse("0dc3651c-82f4-488e-692c-08d89ef28989"))?.FirstOrDefault();

            }
            catch (Exception e)
            {
                // Logged with a context label and no payload.
                _services.LogError("Marketer / FormViewModel / LoadAsync", null, e);

            }

        }

        /// <summary>
        /// Fills the form from the saved marketer with the given id, so Id becomes non-empty and
        /// saving edits that record.
        /// </summary>
        public async Task EditLoadAsync(Guid id)
        {
            try
            {
                Response<ExtendOutputModel> response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.FindAsync(id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                ExtendOutputModel model = response.Model;

                Id = model.Id;
                Name = model.Name;
                Number = model.Number;
                Classification = model.Classification;
                Cities.Replace(model.Cities);

                // With _isBusy set, the setters below do not fetch, and the awaited calls run the
                // cascade in order. The city's places must be in Areas before the area can be
                // found, and the area's streets must be in Streets before the street lookup.
                // Without the flag, each setter would also start its own fetch in parallel.
                _isBusy = true;
                SelectedCity = Cities.Where(c => c.Key == model.CityId)?.FirstOrDefault();
                await OnSelectedCityChange();
                SelectedArea = Areas.Where(a => a.Key == model.AreaId)?.FirstOrDefault();
                await OnSelectedAreaChange();
                // Cleared before the street is chosen; the SelectedStreet setter never fetches
                // anyway.
                _isBusy = false;
                SelectedStreet = Streets.Where(s => s.Key == model.StreetId)?.FirstOrDefault();
                // Replaces the city's places that OnSelectedCityChange put in MarkitingAreas with
                // a new list holding only the saved marketing area, which is then selected as its
                // first item.
                MarkitingAreas = new ObservableCollection<KeyValuePair> { model.MarketingArea };
                SelectedMarketeArea = MarkitingAreas.FirstOrDefault();

                PhoneNumber = model.PhoneNumber;
                CardNumber = model.CardNumber;
                PassportNumber = model.PassportNumber;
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
                _services.LogError("Marketer / FormViewModel / EditLoadAsync", id, e);

            }

        }

        /// <summary>
        /// Runs SaveAsync inside the services' SafeExcuteAsync wrapper; it is the command's execute
        /// delegate.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            await _services.SafeExcuteAsync(SaveAsync);
        }

        private async Task SaveAsync()
        {
            // Checks the permission again, so a call that bypasses the command's gate still needs
            // the right permission.
            if (!CanCreateOrEdit())
            {
                return;
            }

            // Checks city, area, street and marketing area in that order; the first one missing
            // shows its message and stops the save. City and area are only checked; the model
            // carries the street and marketing area keys.
            if (SelectedCity == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectCity);
                return;
            }

            if (SelectedArea == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectLocation);
                return;
            }

            if (SelectedStreet == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectStreet);
                return;
            }

            if (SelectedMarketeArea == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectMarktingArea);
                return;
            }

            InputModel model =
                    new InputModel
                    {
                        Number = Number,
                        Name = Name,
                        AllowedValue = AllowedValue,
                        MaximumPaymentPeriod = MaximumPaymentPeriod,
                        PhoneNumber = PhoneNumber,
                        IsVIP = IsVIP,
                        IsCompletedData = IsCompletedData,
                        IsActive = IsActive,
                        Email = Email,
                        Note = Note,
                        StartDate = StartDate,
                        StreetId = SelectedStreet.Key,
                        MarketingAreaId = SelectedMarketeArea.Key,
                        CardNumber = CardNumber,
                        PassportNumber = PassportNumber,
                        Classification = Classification
                    };

            // An empty Id creates a new record; any other Id edits the record loaded by
            // EditLoadAsync.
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
        /// Sends a new marketer. On success it clears the form for the next entry and refreshes the
        /// list.
        /// </summary>
        private async Task CreateAsync(InputModel model)
        {
            try
            {
                Response response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.CreateAsync(model);
                }

                // Shown for both valid and invalid responses, so the user always sees the server's
                // message.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // ClearAsync ends by fetching a number from the server, so the cleared form
                // carries a new number before the list refresh runs.
                await ClearAsync();
                await _indexViewModel.SearchCommand.ExecuteAsync();

            }
            catch (Exception e)
            {
                _services.LogError("Marketer / FormViewModel / CreateAsync", model, e);

            }
        }

        /// <summary>
        /// Sends changes for the record in Id. On success it keeps the form filled and only
        /// refreshes the list.
        /// </summary>
        private async Task EditAsync(InputModel model)
        {
            try
            {
                Response response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.EditAsync(Id, model);
                }

                _services.DisplayMessage(response);

                if (response.IsValid)
                {
                    await _indexViewModel.SearchCommand.ExecuteAsync();
                }

            }
            catch (Exception e)
            {
                _services.LogError("Marketer / FormViewModel / EditAsync", model, e);

            }
        }

        /// <summary>
        /// Sets Number to the value the server returns; called only from ClearAsync after a create.
        /// </summary>
        private async Task GetMaxNumberAsync()
        {
            try
            {
                Response<int> response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.GetMaxNumberAsync();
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
                _services.LogError("Marketer / FormViewModel / GetMaxNumberAsync", null, e);

            }
        }

        #region Auto Fill Help Methods

        /// <summary>
        /// Uses the chosen city's Key as the parent id. For example, choosing a city whose places
        /// are A1 and A2 puts both in Areas and in MarkitingAreas and empties Streets, because the
        /// old streets belonged to the previous area.
        /// </summary>
        private async Task OnSelectedCityChange()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    // SelectedCity is read when the method runs. Both callers reach it only while
                    // a city is set: the setter when its value is non-null, and EditLoadAsync
                    // after selecting one.
                    response = await app.Marketers.GetPlacesByParentId(SelectedCity.Key);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                Areas.Replace(response.Model);
                MarkitingAreas.Replace(response.Model);
                Streets.Clear();

            }
            catch (Exception e)
            {
                _services.LogError("Marketer / FormViewModel / OnSelectedCityChange", SelectedCity, e);

            }
        }

        /// <summary>
        /// Fetches the children of the chosen area and puts them in Streets; the street selection
        /// is left as it is.
        /// </summary>
        private async Task OnSelectedAreaChange()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.GetPlacesByParentId(SelectedArea.Key);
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
                _services.LogError("Marketer / FormViewModel / OnSelectedAreaChange", SelectedCity, e);

            }
        }

        /// <summary>
        /// Searches marketing areas by the typed name and puts the matches in MarkitingAreas,
        /// replacing any list set from the chosen city.
        /// </summary>
        private async Task OnMarketAreaNameChange()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;

                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Marketers.SearchAreaByName(MarketAreaName);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                MarkitingAreas.Replace(response.Model);

            }
            catch (Exception e)
            {
                _services.LogError("Marketer / FormViewModel / OnMarketAreaNameChange", MarketAreaName, e);

            }
        }

        #endregion

        /// <summary>
        /// Resets the form to create mode after a successful create. None of the resets triggers a
        /// fetch: SelectedCity becomes null and MarketAreaName becomes null, and both setters
        /// ignore those values.
        /// </summary>
        private async Task ClearAsync()
        {
            // Properites
            Id = Guid.Empty;
            Name = null;

            SelectedCity = null;
            // The dependent lists are emptied directly, because a null city fetches nothing that
            // would replace them.
            Areas.Clear();
            Streets.Clear();
            MarketAreaName = null;
            MarkitingAreas.Clear();

            // Text Box Properties
            PhoneNumber = null;
            CardNumber = null;
            PassportNumber = null;
            AllowedValue = decimal.Zero;
            MaximumPaymentPeriod = 0;
            Email = null;
            Note = null;

            // Other Properties
            StartDate = DateTime.Now;

            // Flags
            IsActive = true;
            IsVIP = true;
            IsCompletedData = true;


            // Runs last, after the other fields are reset, and gives the new form its number from
            // the server.
            await GetMaxNumberAsync();
        }

        /// <summary>
        /// Create mode needs the create permission and edit mode needs the edit permission.
        /// </summary>
        private bool CanCreateOrEdit()
        {
          // Because the mode comes from Id, the edit permission applies once EditLoadAsync sets
          // Id, and the create permission applies again once ClearAsync resets it.
          return Id == Guid.Empty
              ? _currentUser.HasPermission(EnumPermission.CreateMarketer)
              : _currentUser.HasPermission(EnumPermission.EditMarketer);
        }

    }

}
