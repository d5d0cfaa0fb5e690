/*
 * Backs a WPF form that maintains a four-level place hierarchy of countries, cities, locations and
 * streets, each with its own grid, name field and New, Create, Edit and Delete commands. LoadAsync
 * fills every grid and the country combo from one preload call. After that the combos cascade:
 * choosing a country fetches its cities, and choosing a city fetches its locations. Picking a grid
 * row copies it into the form, and for cities, locations and streets it also moves the parent
 * combos to match. Each write opens an app scope from the shared ERPServices and shows the
 * response message. On success it patches the local grids and combos in place rather than
 * reloading, then clears that level's form.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Place;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Place;

public class FormViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Shared helper for this window, through which every command and handler opens app scopes,
    /// shows messages and confirmations, logs errors and clears validation errors.
    /// </summary>
    private IxdaLorApp.ERPServices _services;
    private string? _countryName;
    private string? _cityName;
    private string? _locationName;
    private string? _streetName;
    /// <summary>
    /// The row currently chosen in each grid. A non-null value puts that level's form in edit mode,
    /// and the matching Create method refuses to run until New clears it.
    /// </summary>
    private GridRow.CountryGridRow? _selectedCountry;
    private GridRow.CityGridRow? _selectedCity;
    private GridRow.LocationGridRow? _selectedLocation;
    private GridRow.StreetGridRow? _selectedStreet;
    /// <summary>
    /// Items chosen in the parent combos. They supply the parent id and the names that Create and
    /// Edit send for cities, locations and streets.
    /// </summary>
    private ERP.Core.Shared.KeyValuePair? _selectedCountryCmb;
    private ERP.Core.Shared.KeyValuePair? _selectedCityCmb;
    private ERP.Core.Shared.KeyValuePair? _selectedLocationCmb;
    /// <summary>
    /// Grid sources. Create and Edit reassign them through their properties to freshly sorted
    /// copies, so each change raises a notification and bound views switch to the new instance.
    /// </summary>
    private ObservableCollection<GridRow.CountryGridRow> _countryGrid = [];
    private ObservableCollection<GridRow.CityGridRow> _cityGrid = [];
    private ObservableCollection<GridRow.LocationGridRow> _locationGrid = [];
    private ObservableCollection<GridRow.StreetGridRow> _streetGrid = [];
    /// <summary>
    /// Combo sources. CountryRows comes from the preload, while CityRows and LocationRows are
    /// refilled from whichever parent is chosen in the combo above them.
    /// </summary>
    private ObservableCollection<ERP.Core.Shared.KeyValuePair> _countryRows = [];
    private ObservableCollection<ERP.Core.Shared.KeyValuePair> _cityRows = [];
    private ObservableCollection<ERP.Core.Shared.KeyValuePair> _locationRows = [];
    /// <summary>
    /// فیلد و فراخوانی سرویس کاربر جاری برای کنترل سطح دسترسی کاربر
    /// </summary>
    private readonly Application.Contracts.ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;

    /// <summary>
    /// Builds the service helper for the given window and wires sixteen commands, four per level.
    /// New is always enabled. Create, Edit and Delete are gated by the current user's Add_Place,
    /// Edit_Place and Delete_Place permissions, and all four levels share these checks.
    /// </summary>
    public FormViewModel(Wpf.IxdaLorApp.IWindow window)
    {
        _services = new Wpf.IxdaLorApp.ERPServices(window);
        #region Country
        NewCountryCommand = new RelayCommand(ClearCountryAsync, () => true);
        CreateCountryCommand = new RelayCommand(SafeCreateCountryAsync, CanCreate);
        EditCountryCommand = new RelayCommand(EditCountryAsync, CanEdit);
        DeleteCountryCommand = new RelayCommand(DeleteCountryAsync, CanDelete);
        #endregion
        #region City
        NewCityCommand = new RelayCommand(ClearCityAsync, () => true);
        CreateCityCommand = new RelayCommand(SafeCreateCityAsync, CanCreate);
        EditCityCommand = new RelayCommand(EditCityAsync, CanEdit);
        DeleteCityCommand = new RelayCommand(DeleteCityAsync, CanDelete);
        #endregion
        #region Location
        NewLocationCommand = new RelayCommand(ClearLocationAsync, () => true);
        CreateLocationCommand = new RelayCommand(SafeCreateLocationAsync, CanCreate);
        EditLocationCommand = new RelayCommand(EditLocationAsync, CanEdit);
        DeleteLocationCommand = new RelayCommand(DeleteLocationAsync, CanDelete);
        #endregion
        #region Street
        NewStreetCommand = new RelayCommand(ClearStreetAsync, () => true);
        CreateStreetCommand = new RelayCommand(SafeCreateStreetAsync, CanCreate);
        EditStreetCommand = new RelayCommand(EditStreetAsync, CanEdit);
        DeleteStreetCommand = new RelayCommand(DeleteStreetAsync, CanDelete);
        #endregion
    }
    #region Commands
    public RelayCommand NewCountryCommand { get; }
    public RelayCommand CreateCountryCommand { get; }
    public RelayCommand EditCountryCommand { get; }
    public RelayCommand DeleteCountryCommand { get; }
    public RelayCommand NewCityCommand { get; }
    public RelayCommand CreateCityCommand { get; }
    public RelayCommand EditCityCommand { get; }
    public RelayCommand DeleteCityCommand { get; }
    public RelayCommand NewLocationCommand { get; }
    public RelayCommand CreateLocationCommand { get; }
    public RelayCommand EditLocationCommand { get; }
    public RelayCommand DeleteLocationCommand { get; }
    public RelayCommand NewStreetCommand { get; }
    public RelayCommand CreateStreetCommand { get; }
    public RelayCommand EditStreetCommand { get; }
    public RelayCommand DeleteStreetCommand { get; }
    #endregion
    #region CustomBinding


    /// <summary>
    /// Ids copied from the last grid row selection by the OnXGridRowChange handlers. As plain
    /// auto-properties they raise no change notification.
    /// </summary>
    public Guid CountryId { get; private set; }
    public Guid CityId { get; private set; }
    public Guid LocationId { get; private set; }
    public Guid StreeId { get; private set; }
    /// <summary>
    /// Keys of the items last picked in the combos. CmbCountryId and CmbCityId are the ids handed
    /// to FillCityRows and FillLocationRows.
    /// </summary>
    public Guid CmbCountryId { get; private set; }
    public Guid CmbCityId { get; private set; }
    public Guid CmbLocationId { get; private set; }
    public string? CountryeName
    {
        get => _countryName;
        set
        {
            _countryName = value;
            OnPropertyChange(this, nameof(CountryeName));
        }
    }
    public string? CityeName
    {
        get => _cityName;
        set
        {
            _cityName = value;
            OnPropertyChange(this, nameof(CityeName));
        }
    }
    public string? LocationName
    {
        get => _locationName;
        set
        {
            _locationName = value;
            OnPropertyChange(this, nameof(LocationName));
        }
    }
    public string? StreetName
    {
        get => _streetName;
        set
        {
            _streetName = value;
            OnPropertyChange(this, nameof(StreetName));
        }
    }
    public ObservableCollection<GridRow.CountryGridRow> CountryGrids
    {
        get => _countryGrid;
        set
        {
            _countryGrid = value;
            OnPropertyChange(this, nameof(CountryGrids));
        }
    }
    public ObservableCollection<GridRow.CityGridRow> CityGrids
    {
        get => _cityGrid;
        set
        {
            _cityGrid = value;
            OnPropertyChange(this, nameof(CityGrids));
        }
    }
    public ObservableCollection<GridRow.LocationGridRow> LocationGrids
    {
        get => _locationGrid;
        set
        {
            _locationGrid = value;
            OnPropertyChange(this, nameof(LocationGrids));
        }
    }
    public ObservableCollection<GridRow.StreetGridRow> StreetGrids
    {
        get => _streetGrid;
        set
        {
            _streetGrid = value;
            OnPropertyChange(this, nameof(StreetGrids));
        }
    }
    /// <summary>
    /// Besides notifying, the setter copies the row into the form through OnCountryGridRowChange.
    /// Assigning null, as ClearCountryAsync does, leaves the form untouched because the handler
    /// returns early.
    /// </summary>
    public GridRow.CountryGridRow? SelectedCountry
    {
        get => _selectedCountry;
        set
        {
            _selectedCountry = value;
            OnPropertyChange(this, nameof(SelectedCountry));
            OnCountryGridRowChange();
        }
    }
    /// <summary>
    /// Selecting a city row fills its name and moves the country combo to the city's country, and
    /// that in turn reloads the city list.
    /// </summary>
    public GridRow.CityGridRow? SelectedCity
    {
        get => _selectedCity;
        set
        {
            _selectedCity = value;
            OnPropertyChange(this, nameof(SelectedCity));
            OnCityGridRowChange();
        }
    }
    /// <summary>
    /// Selecting a location row sets the country combo, waits for that country's cities, then
    /// selects the location's city in the city combo.
    /// </summary>
    public GridRow.LocationGridRow? SelectedLocation
    {
        get => _selectedLocation;
        set
        {
            _selectedLocation = value;
            OnPropertyChange(this, nameof(SelectedLocation));
            OnLocationGridRowChange();
        }
    }
    /// <summary>
    /// Selecting a street row walks all three combos down from country to location, fetching each
    /// child list on the way.
    /// </summary>
    public GridRow.StreetGridRow? SelectedStreet
    {
        get => _selectedStreet;
        set
        {
            _selectedStreet = value;
            OnPropertyChange(this, nameof(SelectedStreet));
            OnStreetGridRowChange();
        }
    }

    public ObservableCollection<ERP.Core.Shared.KeyValuePair> CountryRows
    {
        get => _countryRows;
        set
        {
            _countryRows = value;
            OnPropertyChange(this, nameof(CountryRows));
        }
    }
    public ObservableCollection<ERP.Core.Shared.KeyValuePair> CityRows
    {
        get => _cityRows;
        set
        {
            _cityRows = value;
            OnPropertyChange(this, nameof(CityRows));
        }
    }
    public ObservableCollection<ERP.Core.Shared.KeyValuePair> LocationRows
    {
        get => _locationRows;
        set
        {
            _locationRows = value;
            OnPropertyChange(this, nameof(LocationRows));
        }
    }
    /// <summary>
    /// Setting this combo starts OnCountryRowChange, which reloads CityRows for the new key and
    /// empties LocationRows. A null value skips both.
    /// </summary>
    public ERP.Core.Shared.KeyValuePair? SelectedCountrycmb
    {
        get => _selectedCountryCmb;
        set
        {
            _selectedCountryCmb = value;
            OnPropertyChange(this, nameof(SelectedCountrycmb));
            OnCountryRowChange();
        }
    }
    /// <summary>
    /// Setting this combo reloads LocationRows for the chosen city. A null value leaves them as
    /// they are.
    /// </summary>
    public ERP.Core.Shared.KeyValuePair? SelectedCitycmb
    {
        get => _selectedCityCmb;
        set
        {
            _selectedCityCmb = value;
            OnPropertyChange(this, nameof(SelectedCitycmb));
            OnCityRowChange();
        }
    }
    /// <summary>
    /// Only records CmbLocationId, because there is no street combo to cascade into.
    /// </summary>
    public ERP.Core.Shared.KeyValuePair? SelectedLocationcmb
    {
        get => _selectedLocationCmb;
        set
        {
            _selectedLocationCmb = value;
            OnPropertyChange(this, nameof(SelectedLocationcmb));
            OnLocationRowChange();
        }
    }
    #endregion
    /// <summary>
    /// Fetches the whole preload model once and fills the four grids and the country combo, then
    /// resets every form. An invalid response is shown and returns before any collection is
    /// touched. An exception is logged and not rethrown.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            // Each operation opens its own app through InitializeAsync, and using var disposes it
            // when the method exits.
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.PreloadModel> response = await app.Place.IndexAsync();
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            // Replace is called on the existing collections rather than reassigning the
            // properties. Sorting follows the hierarchy through Place, where Place.Parent and
            // Place.Parent.Parent walk up one and two levels. Cities sort by country then name,
            // locations by country, city and name, and streets by country, city, location and
            // name.
            CountryGrids.Replace(response.Model.Countrys.OrderBy(c => c.Name).ToCountryGridRows());
            CityGrids.Replace(response.Model.Citys.OrderBy(c => c.Place.Name).ThenBy(c => c.Name).ToCityGridRow());
            CountryRows.Replace(response.Model.ParentCountry.OrderBy(c => c.Value));
            LocationGrids.Replace(response.Model.Location.OrderBy(c => c.Place.Parent.Name).ThenBy(c => c.Place.Name).ThenBy(c => c.Name).ToLocationGridRow());
            StreetGrids.Replace(response.Model.Street.OrderBy(s => s.Place.Parent.Parent.Name).ThenBy(s => s.Place.Parent.Name).ThenBy(s => s.Place.Name).ThenBy(s => s.Name).ToStreetGridRow());
            // Clearing each form afterwards drops any selection left from before the reload and
            // clears validation errors.
            await ClearCountryAsync();
            await ClearCityAsync();
            await ClearLocationAsync();
            await ClearStreetAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / LoadAsync ", " LoadAsync ", ex);
        }
    }

    #region Country
    /// <summary>
    /// Entry point for CreateCountryCommand, which runs CreateCountryAsync through the services'
    /// SafeExcuteAsync wrapper instead of calling it directly. The other three Safe methods follow
    /// the same pattern.
    /// </summary>
    private async Task SafeCreateCountryAsync()
    {
        await _services.SafeExcuteAsync(CreateCountryAsync);
    }
    /// <summary>
    /// Refuses to create while a grid row is selected, so a form showing an existing country is
    /// never posted as a new one. The user must press New first.
    /// </summary>
    public async Task CreateCountryAsync()
    {
        if (SelectedCountry != null)
        {
            _services.DisplayMessage(Core.Resources.Messages.ClearForm);
            return;
        }
        // Only the name and the type are sent, because a country has no parent id.
        var model = new Core.Models.Place.InputModel
        {
            CountryName = CountryeName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Country,
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.CreateAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // The new row is appended, then the property is reassigned to a copy sorted by name so
            // the grid shows the row in order. The combo gets a matching key/value entry sorted
            // the same way. For example, adding Canada to Brazil and Chile gives Brazil, Canada,
            // Chile in both lists.
            CountryGrids.Add(response.Model.ToCountryGridRow());
            CountryGrids = new ObservableCollection<GridRow.CountryGridRow>(CountryGrids.OrderBy(c => c.Name).ToList());
            CountryRows.Add(new ERP.Core.Shared.KeyValuePair { Key = response.Model.Id, Value = response.Model.Name });
            CountryRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(CountryRows.OrderBy(c => c.Value).ToList());
            await ClearCountryAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / CreateCountryAsync ", model, ex);
        }

    }
    /// <summary>
    /// Sends the edited name for the selected country. On success it updates the local copies
    /// instead of reloading: the row itself, its combo entry, and the country name copied onto
    /// every city, location and street row whose CountryId matches.
    /// </summary>
    public async Task EditCountryAsync()
    {
        if (SelectedCountry == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        // CountryId names the edited row in the model as well as in the id argument to EditAsync.
        var model = new Core.Models.Place.InputModel
        {
            CountryId = SelectedCountry.Id,
            CountryName = CountryeName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Country,
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.EditAsync(SelectedCountry.Id, model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var responseModel = response.Model;
            // The selected row object is changed in place. The re-sorted collection holds the same
            // row references, so SelectedCountry still points at the row shown in the grid.
            SelectedCountry.Name = responseModel.Name;
            CountryGrids = new ObservableCollection<GridRow.CountryGridRow>(CountryGrids.OrderBy(c => c.Name).ToList());
            // The combo entry is matched by the id the server returned. If there is no such entry,
            // the rename is skipped.
            var countryRowItem = CountryRows.Where(c => c.Key == responseModel.Id).FirstOrDefault();
            if (countryRowItem != null)
            {
                countryRowItem.Value = responseModel.Name;
                CountryRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(CountryRows.OrderBy(c => c.Value));
            }
            // Child rows carry their own copy of the country name, so each level is patched here
            // by CountryId. ToList gathers the matches before they are changed.
            foreach (var item in LocationGrids.Where(l => l.CountryId == SelectedCountry.Id).ToList())
            {
                item.CountryName = response.Model.Name;
            }
            foreach (var item in CityGrids.Where(l => l.CountryId == SelectedCountry.Id).ToList())
            {
                item.CountryName = response.Model.Name;
            }
            foreach (var item in StreetGrids.Where(l => l.CountryId == SelectedCountry.Id).ToList())
            {
                item.CountryName = response.Model.Name;
            }
            await ClearCountryAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / EditCountryAsync ", model, ex);
        }
    }

    /// <summary>
    /// The selection check sits inside the try, so anything thrown from the confirmation through
    /// the delete call is logged with the selected row. Cancelling the confirmation returns without
    /// sending a request.
    /// </summary>
    public async Task DeleteCountryAsync()
    {
        try
        {
            if (SelectedCountry == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
                return;
            }
            if (!_services.Confirm(Core.Resources.Messages.ConfirmDelete))
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            // DeleteAsync's result is cast to the typed response so IsValid and its message are
            // read the same way as in the other commands. A failed cast lands in the catch.
            Response<Core.Models.Place.OutputModel> response = (Response<Core.Models.Place.OutputModel>)await app.Place.DeleteAsync(SelectedCountry.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // The id is taken before Remove, so the combo lookup does not read SelectedCountry
            // after its row has left the bound collection. If no combo entry matches,
            // FirstOrDefault yields null and Remove removes nothing.
            var deletedCountryId = SelectedCountry.Id;
            CountryGrids.Remove(SelectedCountry);
            CountryRows.Remove(CountryRows.Where(c => c.Key == deletedCountryId).FirstOrDefault());
            await ClearCountryAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / DeleteCountryAsync ", SelectedCountry, ex);
        }
    }

    /// <summary>
    /// Resets the country form in this order: name, then selection, then validation errors. The
    /// selection setter runs OnCountryGridRowChange, which returns on null. The method does no
    /// asynchronous work, but returning a Task lets it back NewCountryCommand and be awaited after
    /// each write.
    /// </summary>
    public async Task ClearCountryAsync()
    {
        CountryeName = null;
        SelectedCountry = null;
        _services.ClearErrors();
        await Task.CompletedTask;
    }

    /// <summary>
    /// This is async void because a property setter calls it and nothing can await it. Failures are
    /// therefore logged here, and the country form is then cleared.
    /// </summary>
    private async void OnCountryGridRowChange()
    {
        try
        {

            if (SelectedCountry == null) return;
            CountryId = SelectedCountry.Id;
            CountryeName = SelectedCountry.Name;

        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnCountryGridRowChange ", SelectedCountry, ex);
            await ClearCountryAsync();
        }
    }

    /// <summary>
    /// Cascades a country combo choice: it records the key and awaits the city list for that
    /// country. It then empties LocationRows so no location from a previously chosen city stays on
    /// offer.
    /// </summary>
    private async void OnCountryRowChange()
    {
        try
        {
            if (SelectedCountrycmb == null) return;

            CmbCountryId = SelectedCountrycmb.Key;
            await FillCityRows(CmbCountryId);
            LocationRows.Clear();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnCountryRowChange ", SelectedCountrycmb, ex);

        }
    }

    #endregion
    #region City
    private async Task SafeCreateCityAsync()
    {
        await _services.SafeExcuteAsync(CreateCityAsync);
    }
    /// <summary>
    /// Needs a cleared form and a country chosen in the combo. The city is created under that
    /// combo's key, not under any row selected in the country grid.
    /// </summary>
    public async Task CreateCityAsync()
    {
        if (SelectedCity != null)
        {
            _services.DisplayMessage(Core.Resources.Messages.ClearForm);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            CountryId = SelectedCountrycmb.Key,
            CountryName = SelectedCountrycmb.Value,
            CityName = CityeName,
            PlaceType = Core.Models.Enums.Place.PlaceType.City,
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.CreateAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var responseModel = response.Model;
            // Uses the same append-then-sort pattern as countries, ordered by country name then
            // city name. The new city is added to CityRows as well.
            CityGrids.Add(responseModel.ToCityGridRow());
            CityGrids = new ObservableCollection<GridRow.CityGridRow>(CityGrids.OrderBy(c => c.CountryName).ThenBy(c => c.Name).ToList());
            CityRows.Add(new ERP.Core.Shared.KeyValuePair { Key = responseModel.Id, Value = responseModel.Name });
            CityRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(CityRows.OrderBy(c => c.Value).ToList());
            await ClearCityAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / CreatCityAsync ", model, ex);
        }

    }
    /// <summary>
    /// An edit can move a city to another country, because the model carries the combo's country.
    /// The old name and CountryId on SelectedCity are compared with the response before they are
    /// overwritten, and that comparison decides which child rows need patching.
    /// </summary>
    public async Task EditCityAsync()
    {
        if (SelectedCity == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCity);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            CityId = SelectedCity.Id,
            CityName = CityeName,
            CountryName = SelectedCountrycmb.Value,
            CountryId = SelectedCountrycmb.Key,
            PlaceType = Core.Models.Enums.Place.PlaceType.City,
        };
        try
        {
            Response<Core.Models.Place.OutputModel> response;
            List<GridRow.LocationGridRow> locationInCity;
            using var app = await _services.InitializeAsync();
            response = await app.Place.EditAsync(SelectedCity.Id, model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // The locations of this city are gathered once and reused for both the rename and the
            // country move.
            locationInCity = LocationGrids.Where(l => l.CityId == SelectedCity.Id).ToList();
            if (SelectedCity.Name != response.Model.Name)
            {
                foreach (var item in locationInCity)
                {
                    item.CityName = response.Model.Name;
                }
            }
            SelectedCity.Name = response.Model.Name;
            SelectedCity.CountryName = response.Model.Place.Name;
            // For example, a city under country A is saved with country B chosen.
            // SelectedCity.CountryId is still A while response.Model.Place.Id is B, so its
            // locations and streets receive B's id and name. This test must run before
            // SelectedCity.CountryId is overwritten below.
            if (SelectedCity.CountryId != response.Model.Place.Id)
            {
                foreach (var item in locationInCity)
                {
                    item.CountryId = response.Model.Place.Id;
                    item.CountryName = response.Model.Place.Name;
                    item.CityName = response.Model.Name;
                }
                foreach (var item in StreetGrids.Where(s => s.CityId == SelectedCity.Id).ToList())
                {
                    item.CountryId = response.Model.Place.Id;
                    item.CountryName = response.Model.Place.Name;
                }
            }
            SelectedCity.CountryId = response.Model.Place.Id;
            CityGrids = new ObservableCollection<GridRow.CityGridRow>(CityGrids.OrderBy(c => c.CountryName).ThenBy(c => c.Name).ToList());
            var cityRowItem = CityRows.Where(c => c.Key == response.Model.Id).FirstOrDefault();
            if (cityRowItem != null)
            {
                cityRowItem.Value = response.Model.Name;
                CityRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(CityRows.OrderBy(c => c.Value).ToList());
            }
            // The city name on this city's locations and streets is rewritten on every successful
            // edit, whether or not the name changed.
            foreach (var item in LocationGrids.Where(l => l.CityId == SelectedCity.Id).ToList())
            {
                item.CityName = response.Model.Name;
            }
            foreach (var item in StreetGrids.Where(l => l.CityId == SelectedCity.Id).ToList())
            {
                item.CityName = response.Model.Name;
            }
            await ClearCityAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / EditCityAsync ", model, ex);
        }
    }

    /// <summary>
    /// After a confirmed and valid delete, removes the city row and its combo entry. The id is kept
    /// before Remove so the combo lookup does not depend on the selection.
    /// </summary>
    public async Task DeleteCityAsync()
    {
        try
        {
            if (SelectedCity == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectCity);
                return;
            }
            if (!_services.Confirm(Core.Resources.Messages.ConfirmDelete))
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = (Response<Core.Models.Place.OutputModel>)await app.Place.DeleteAsync(SelectedCity.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var deletedId = SelectedCity.Id;
            CityGrids.Remove(SelectedCity);
            CityRows.Remove(CityRows.Where(c => c.Key == deletedId).FirstOrDefault());
            await ClearCityAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / DeleteCityAsync ", SelectedCity, ex);
        }
    }

    /// <summary>
    /// Same reset as ClearCountryAsync, applied to the city form.
    /// </summary>
    public async Task ClearCityAsync()
    {
        CityeName = null;
        SelectedCity = null;
        _services.ClearErrors();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Copies the city row into the form and points the country combo at the city's country, and
    /// that setter reloads CityRows through OnCountryRowChange. If no country entry matches, the
    /// combo becomes null and no cascade happens.
    /// </summary>
    private async void OnCityGridRowChange()
    {
        try
        {
            if (SelectedCity == null) return;
            CityId = SelectedCity.Id;
            CityeName = SelectedCity.Name;
            SelectedCountrycmb = _countryRows.Where(i => i.Key == SelectedCity.CountryId).FirstOrDefault();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnCityGridRowChange ", SelectedCity, ex);
            await ClearCityAsync();
        }
    }
    /// <summary>
    /// Records the city key and awaits its locations. Exceptions are logged, but unlike the
    /// grid-row handlers the form is left as it is.
    /// </summary>
    private async void OnCityRowChange()
    {
        try
        {
            if (SelectedCitycmb == null) return;
            CmbCityId = SelectedCitycmb.Key;
            await FillLocationRows(CmbCityId);
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnCityRowChange ", SelectedCitycmb, ex);

        }
    }
    /// <summary>
    /// Asks the place service for the children of the given id and puts the returned ParentPlace
    /// list into CityRows. The key sent is the parameter, not the CountryId property. An invalid
    /// response is shown and leaves CityRows unchanged.
    /// </summary>
    public async Task FillCityRows(Guid CountryId)
    {
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.PreloadModel> response = await app.Place.IndexAsync(CountryId);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            CityRows.Replace(response.Model.ParentPlace);
        }
        catch (Exception ex)
        {
            _services.LogError("Place / FillCityRows ", null, ex);
        }
    }
    #endregion
    #region Location
    private async Task SafeCreateLocationAsync()
    {
        await _services.SafeExcuteAsync(CreateLocationAsync);
    }
    /// <summary>
    /// Needs a cleared form plus both the country and city combos. Only the city key is sent as the
    /// parent id; the country supplies just a name.
    /// </summary>
    public async Task CreateLocationAsync()
    {
        if (SelectedLocation != null)
        {
            _services.DisplayMessage(Core.Resources.Messages.ClearForm);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        if (SelectedCitycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCity);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            CityName = SelectedCitycmb.Value,
            CountryName = SelectedCountrycmb.Value,
            LocationyName = LocationName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Location,
            CityId = SelectedCitycmb.Key
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.CreateAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var responseModel = response.Model;
            // Sorted by country, city, then location name, matching the order LoadAsync uses. The
            // new entry also goes into LocationRows.
            LocationGrids.Add(responseModel.ToLocationGridRow());
            LocationGrids = new ObservableCollection<GridRow.LocationGridRow>(LocationGrids.OrderBy(c => c.CountryName).ThenBy(c => c.CityName).ThenBy(c => c.Name).ToList());
            LocationRows.Add(new ERP.Core.Shared.KeyValuePair { Key = responseModel.Id, Value = responseModel.Name });
            LocationRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(LocationRows.OrderBy(c => c.Value).ToList());
            await ClearLocationAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / CreatCLocationAsync ", model, ex);
        }

    }
    /// <summary>
    /// An edit can move a location to another city. Its street rows are collected first, and the
    /// rename and move checks read SelectedLocation before its fields are overwritten. In the
    /// response, Place is the city and Place.Parent is the country.
    /// </summary>
    public async Task EditLocationAsync()
    {
        if (SelectedLocation == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectLocation);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        if (SelectedCitycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCity);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            LocationId = SelectedLocation.Id,
            CityName = SelectedCitycmb.Value,
            CountryName = SelectedCountrycmb.Value,
            LocationyName = LocationName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Location,
            CityId = SelectedCitycmb.Key
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.EditAsync(SelectedLocation.Id, model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var responseModel = response.Model;
            var streetsInLocation = StreetGrids.Where(s => s.LocationId == SelectedLocation.Id).ToList();
            if (SelectedLocation.Name != responseModel.Name)
            {
                foreach (var item in streetsInLocation)
                {
                    item.LocationName = responseModel.Name;
                }
            }
            // For example, location L is moved from city C1 to C2. SelectedLocation.CityId is C1
            // and responseModel.Place.Id is C2, so every street in L receives C2 and C2's country.
            if (SelectedLocation.CityId != responseModel.Place.Id)
            {
                foreach (var item in streetsInLocation)
                {
                    item.CountryId = responseModel.Place.Parent.Id;
                    item.CountryName = responseModel.Place.Parent.Name;
                    item.CityId = responseModel.Place.Id;
                    item.CityName = responseModel.Place.Name;
                }
            }
            SelectedLocation.Name = responseModel.Name;
            SelectedLocation.CityId = responseModel.Place.Id;
            SelectedLocation.CityName = responseModel.Place.Name;
            SelectedLocation.CountryName = responseModel.Place.Parent.Name;
            SelectedLocation.CountryId = responseModel.Place.Parent.Id;
            LocationGrids = new ObservableCollection<GridRow.LocationGridRow>(LocationGrids.OrderBy(c => c.CountryName).ThenBy(c => c.CityName).ThenBy(c => c.Name).ToList());
            // Renames this location's entry in LocationRows and re-sorts the list. If there is no
            // match, this step is skipped.
            var cityRowItem = LocationRows.Where(l => l.Key == responseModel.Id).FirstOrDefault();
            if (cityRowItem != null)
            {
                cityRowItem.Value = responseModel.Name;
                LocationRows = new ObservableCollection<ERP.Core.Shared.KeyValuePair>(LocationRows.OrderBy(c => c.Value).ToList());
            }
            await ClearLocationAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / EditLocationAsync ", model, ex);

        }
    }

    /// <summary>
    /// Follows the same confirmed-delete flow as cities, removing the grid row and the LocationRows
    /// entry by the saved id.
    /// </summary>
    public async Task DeleteLocationAsync()
    {
        try
        {
            if (SelectedLocation == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectLocation);
                return;
            }
            if (!_services.Confirm(Core.Resources.Messages.ConfirmDelete))
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = (Response<Core.Models.Place.OutputModel>)await app.Place.DeleteAsync(SelectedLocation.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var deletedId = SelectedLocation.Id;
            LocationGrids.Remove(SelectedLocation);
            LocationRows.Remove(LocationRows.Where(l => l.Key == deletedId).FirstOrDefault());
            await ClearLocationAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / DeleteLocationAsync ", SelectedLocation, ex);
        }
    }
    public async Task ClearLocationAsync()
    {
        LocationName = null;
        SelectedLocation = null;
        _services.ClearErrors();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Mirrors the location row into the form and sets both parent combos. FillCityRows is awaited
    /// here so _cityRows holds this country's cities before the city combo is looked up. Setting
    /// the country combo also starts OnCountryRowChange, which fetches the same list.
    /// SingleOrDefault throws if a key appears twice, and any exception is only logged.
    /// </summary>
    private async void OnLocationGridRowChange()
    {
        try
        {
            if (SelectedLocation == null) return;
            LocationId = SelectedLocation.Id;
            LocationName = SelectedLocation.Name;
            SelectedCountrycmb = _countryRows.Where(i => i.Key == SelectedLocation.CountryId).SingleOrDefault();
            CmbCountryId = SelectedCountrycmb.Key;
            await FillCityRows(CmbCountryId);
            SelectedCitycmb = _cityRows.Where(i => i.Key == SelectedLocation.CityId).SingleOrDefault();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnLocationGridRowChange ", SelectedLocation, ex);

        }
    }
    /// <summary>
    /// The catch clears the location form after logging.
    /// </summary>
    private async void OnLocationRowChange()
    {
        try
        {
            if (SelectedLocationcmb == null) return;
            CmbLocationId = SelectedLocationcmb.Key;
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnLocationRowChange ", SelectedLocationcmb, ex);
            await ClearLocationAsync();
        }
    }
    /// <summary>
    /// Works like FillCityRows one level down: the children of the city id land in LocationRows.
    /// </summary>
    public async Task FillLocationRows(Guid CityId)
    {
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.PreloadModel> response = await app.Place.IndexAsync(CityId);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            LocationRows.Replace(response.Model.ParentPlace);
        }
        catch (Exception ex)
        {
            _services.LogError("Place / FillLocationRows ", null, ex);
        }
    }
    #endregion
    #region Street
    private async Task SafeCreateStreetAsync()
    {
        await _services.SafeExcuteAsync(CreateStreetAsync);
    }
    /// <summary>
    /// Needs a cleared form and all three combos. The location key is the parent id, while country
    /// and city contribute names only. Streets have no combo list, so only the grid is updated.
    /// </summary>
    public async Task CreateStreetAsync()
    {
        if (SelectedStreet != null)
        {
            _services.DisplayMessage(Core.Resources.Messages.ClearForm);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        if (SelectedCitycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCity);
            return;
        }
        if (SelectedLocationcmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectLocation);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            CountryName = SelectedCountrycmb.Value,
            CityName = SelectedCitycmb.Value,
            LocationyName = SelectedLocationcmb.Value,
            StreetName = StreetName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Street,
            LocationId = SelectedLocationcmb.Key
        };
        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.CreateAsync(model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            // Sorted by country, city, location, then street name, matching the load order.
            StreetGrids.Add(response.Model.ToStreetGridRow());
            StreetGrids = new ObservableCollection<GridRow.StreetGridRow>(StreetGrids
                .OrderBy(c => c.CountryName)
                .ThenBy(c => c.CityName)
                .ThenBy(s => s.LocationName)
                .ThenBy(s => s.Name)
                .ToList());
            await ClearStreetAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / CreateStreetAsync ", model, ex);
        }

    }
    /// <summary>
    /// The street selection and all three combos are checked before the model reads them.
    /// </summary>
    public async Task EditStreetAsync()
    {
        if (SelectedStreet == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectStreet);
            return;
        }
        if (SelectedCountrycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCountry);
            return;
        }
        if (SelectedCitycmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectCity);
            return;
        }
        if (SelectedLocationcmb == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectLocation);
            return;
        }
        var model = new Core.Models.Place.InputModel
        {
            StreetId = SelectedStreet.Id,
            CountryName = SelectedCountrycmb.Value,
            CityName = SelectedCitycmb.Value,
            LocationyName = SelectedLocationcmb.Value,
            StreetName = StreetName,
            PlaceType = Core.Models.Enums.Place.PlaceType.Street,
            LocationId = SelectedLocationcmb.Key
        };

        try
        {
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = await app.Place.EditAsync(SelectedStreet.Id, model);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            var responseModel = response.Model;
            // In the response, Place is the location, Place.Parent the city and
            // Place.Parent.Parent the country. The row's whole ancestry is therefore refreshed,
            // which also covers a move to another location.
            SelectedStreet.Name = responseModel.Name;
            SelectedStreet.LocationName = responseModel.Place.Name;
            SelectedStreet.LocationId = responseModel.Place.Id;
            SelectedStreet.CityName = responseModel.Place.Parent.Name;
            SelectedStreet.CityId = responseModel.Place.Parent.Id;
            SelectedStreet.CountryName = responseModel.Place.Parent.Parent.Name;
            SelectedStreet.CountryId = responseModel.Place.Parent.Parent.Id;
            StreetGrids = new ObservableCollection<GridRow.StreetGridRow>(StreetGrids
                .OrderBy(c => c.CountryName)
                .ThenBy(c => c.CityName)
                .ThenBy(s => s.LocationName)
                .ThenBy(s => s.Name)
                .ToList());
            await ClearStreetAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / EditStreetAsync", model, ex);
        }
    }

    /// <summary>
    /// Streets have no combo list, so a confirmed and valid delete only removes the grid row.
    /// </summary>
    public async Task DeleteStreetAsync()
    {
        try
        {
            if (SelectedStreet == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectStreet);
                return;
            }
            if (!_services.Confirm(Core.Resources.Messages.ConfirmDelete))
            {
                return;
            }
            using var app = await _services.InitializeAsync();
            Response<Core.Models.Place.OutputModel> response = (Response<Core.Models.Place.OutputModel>)await app.Place.DeleteAsync(SelectedStreet.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }
            StreetGrids.Remove(SelectedStreet);
            await ClearStreetAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / DeleteStreetAsync", SelectedStreet, ex);
        }
    }

    /// <summary>
    /// Same reset as the other Clear methods, applied to the street form.
    /// </summary>
    public async Task ClearStreetAsync()
    {
        StreetName = null;
        SelectedStreet = null;
        _services.ClearErrors();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Drives all three combos from the street row in turn: country, the awaited city list, city,
    /// the awaited location list, then location. Each lookup reads the list just filled. Setting
    /// the city combo also starts OnCityRowChange, which fetches the same locations. On any
    /// exception the error is logged and the street form is cleared.
    /// </summary>
    private async void OnStreetGridRowChange()
    {
        try
        {
            if (SelectedStreet == null) return;
            StreeId = SelectedStreet.Id;
            StreetName = SelectedStreet.Name;
            SelectedCountrycmb = _countryRows.Where(i => i.Key == SelectedStreet.CountryId).FirstOrDefault();
            CmbCountryId = SelectedCountrycmb.Key;
            await FillCityRows(CmbCountryId);
            SelectedCitycmb = _cityRows.Where(i => i.Key == SelectedStreet.CityId).FirstOrDefault();
            CmbCityId = SelectedCitycmb.Key;
            await FillLocationRows(CmbCityId);
            SelectedLocationcmb = _locationRows.Where(i => i.Key == SelectedStreet.LocationId).FirstOrDefault();
        }
        catch (Exception ex)
        {
            _services.LogError("Place / OnStreetGridRowChange ", SelectedStreet, ex);
            await ClearStreetAsync();
        }
    }
    #endregion
    /// <summary>
    /// Permission checks used as the CanExecute test for every level's Create, Edit and Delete
    /// commands. The answer comes from the shared current-user service.
    /// </summary>
    private bool CanCreate() => _currentUser.HasPermission(Core.EnumPermission.Add_Place);
    private bool CanEdit() => _currentUser.HasPermission(Core.EnumPermission.Edit_Place);
    private bool CanDelete() => _currentUser.HasPermission(Core.EnumPermission.Delete_Place);
}
