using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.Ships;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.ViewModel.Ships
{
    /// <summary>
    /// View model for the ship registry page.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// This page sets up its services without a window, unlike the shortage screen.
        /// </summary>
        private readonly ERPServices _services = new();
        /// <summary>
        /// Null means Save creates a new ship; a value means Save edits that ship.
        /// </summary>
        private Guid? _editingId;
        private OutputModel? _selectedShip;
        private string? _name;
        private string? _number;
        private string? _ownerName;
        private string? _referenceNumber;
        private string? _searchTerm;
        /// <summary>
        /// Stays null until the first successful reload sets it.
        /// </summary>
        private string _statusText;

        /// <summary>
        /// Gets the command used to create or update the current ship.
        /// </summary>
        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// Gets the command used to reset the form.
        /// </summary>
        public RelayCommand NewCommand { get; }

        /// <summary>
        /// Gets the command used to edit the selected ship.
        /// </summary>
        public RelayCommand EditCommand { get; }

        /// <summary>
        /// Gets the command used to delete the selected ship.
        /// </summary>
        public RelayCommand DeleteCommand { get; }

        /// <summary>
        /// Gets the command used to reload ships.
        /// </summary>
        public RelayCommand SearchCommand { get; }

        /// <summary>
        /// Gets the loaded ships.
        /// </summary>
        public ObservableCollection<OutputModel> Ships { get; } = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexViewModel"/> class.
        /// </summary>
        public IndexViewModel()
        {
            // These commands are built with no permission check, so they can always run.
            SaveCommand = new RelayCommand(SaveAsync);
            NewCommand = new RelayCommand(ResetForm);
            EditCommand = new RelayCommand(LoadSelectedIntoForm);
            DeleteCommand = new RelayCommand(DeleteAsync);
            SearchCommand = new RelayCommand(ReloadAsync);
        }

        /// <summary>
        /// Gets or sets the currently selected ship.
        /// </summary>
        public OutputModel? SelectedShip
        {
            get => _selectedShip;
            set
            {
                _selectedShip = value;
                OnPropertyChange(this, nameof(SelectedShip));
            }
        }

        /// <summary>
        /// Gets or sets the ship name.
        /// </summary>
        public string? Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the ship number.
        /// </summary>
        public string? Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }

        /// <summary>
        /// Gets or sets the owner name.
        /// </summary>
        public string? OwnerName
        {
            get => _ownerName;
            set
            {
                _ownerName = value;
                OnPropertyChange(this, nameof(OwnerName));
            }
        }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        public string? ReferenceNumber
        {
            get => _referenceNumber;
            set
            {
                _referenceNumber = value;
                OnPropertyChange(this, nameof(ReferenceNumber));
            }
        }

        /// <summary>
        /// Gets or sets the ship search term.
        /// </summary>
        public string? SearchTerm
        {
            get => _searchTerm;
            set
            {
                _searchTerm = value;
                OnPropertyChange(this, nameof(SearchTerm));
            }
        }

        /// <summary>
        /// Gets the status text shown on the page.
        /// </summary>
        public string StatusText
        {
            get => _statusText;
            private set
            {
                _statusText = value;
                OnPropertyChange(this, nameof(StatusText));
            }
        }

        /// <summary>
        /// Loads the ship list.
        /// </summary>
        public async Task LoadAsync()
        {
            await ReloadAsync();
        }

        /// <summary>
        /// Reloads ships using the current search term.
        /// </summary>
        private async Task ReloadAsync()
        {
            // The app scope is not disposed here. Unlike the shortage screen, this method also has
            // no try/catch, so an exception goes back to the caller.
            var app = await _services.InitializeAsync(false);
            var response = await app.Ship.IndexAsync(SearchTerm);
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // The list is cleared only after a valid response, so a failed reload keeps the ships
            // shown before.
            Ships.Clear();
            foreach (var ship in response.Model)
            {
                Ships.Add(ship);
            }

            // The count format receives the number of ships as its first argument, for example 3
            // ships gives the count text for 3.
            StatusText = Ships.Count == 0
                ? TranslationSource.Instance["NoShipsRegistered"]
                : string.Format(TranslationSource.Instance["ShipsCountFormat"], Ships.Count);
        }

        /// <summary>
        /// Saves the current ship.
        /// </summary>
        private async Task SaveAsync()
        {
            var model = new InputModel
            {
                Name = Name,
                Number = Number,
                OwnerName = OwnerName,
                ReferenceNumber = ReferenceNumber
            };

            var app = await _services.InitializeAsync(false);
            // Which call runs depends only on _editingId. Selecting another ship without pressing
            // Edit still saves to the ship loaded before.
            var response = _editingId.HasValue
                ? await app.Ship.EditAsync(_editingId.Value, model)
                : await app.Ship.CreateAsync(model);

            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }

            // The form is reset before reloading so a later save is a create, not another edit of
            // the same ship.
            ResetForm();
            await ReloadAsync();
        }

        /// <summary>
        /// Deletes the selected ship.
        /// </summary>
        private async Task DeleteAsync()
        {
            if (SelectedShip == null)
            {
                return;
            }

            // Nothing is deleted unless the user confirms the prompt that names the ship.
            if (!_services.Confirm(string.Format(TranslationSource.Instance["ConfirmDeleteShipFormat"], SelectedShip.Name)))
            {
                return;
            }

            var app = await _services.InitializeAsync(false);
            var response = await app.Ship.DeleteAsync(SelectedShip.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }

            // Resetting clears _editingId as well, so a later save cannot target the deleted ship.
            ResetForm();
            await ReloadAsync();
        }

        /// <summary>
        /// Loads the selected ship into the editable form.
        /// </summary>
        private void LoadSelectedIntoForm()
        {
            if (SelectedShip == null)
            {
                return;
            }

            // The Id is copied here rather than read from SelectedShip at save time, so the edit
            // target stays fixed until the form is reset.
            _editingId = SelectedShip.Id;
            Name = SelectedShip.Name;
            Number = SelectedShip.Number;
            OwnerName = SelectedShip.OwnerName;
            ReferenceNumber = SelectedShip.ReferenceNumber;
        }

        /// <summary>
        /// Resets the editable ship form.
        /// </summary>
        private void ResetForm()
        {
            // Clearing the Id puts the form back in create mode. The fields are set to empty
            // strings, not null.
            _editingId = null;
            Name = string.Empty;
            Number = string.Empty;
            OwnerName = string.Empty;
            ReferenceNumber = string.Empty;
        }
    }
}
