/*
 * Lists treasuries in a grid and lets the user create, rename, delete and switch the treasury used
 * by this device; it also defines the row type the grid shows. LoadAsync fills the grid, and the
 * constructor does not call it. Each command opens a fresh session through InitializeAsync, calls
 * the treasury API and shows the response. On success it changes the bound rows in place instead
 * of reloading the grid. Selecting a row fetches that treasury into the Id and Name form fields.
 * ClearAsync resets the form and the selection after each successful command.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.Treasury;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Treasury
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Permission checks for the create, edit and delete commands read this shared current
        /// user.
        /// </summary>
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ERPServices _services;
        private string _name;
        private TreasuryGridRow _selectedRow;
        private ObservableCollection<TreasuryGridRow> _gridRows = new ObservableCollection<TreasuryGridRow>();
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            // New is always enabled because its predicate returns true, and changing availability
            // reuses the edit permission.
            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            EditCommand = new RelayCommand(EditAsync, CanEdit);
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
            ChangeAvailabilityCommand = new RelayCommand(ChangeAvailabilityAsync, CanEdit);
        }

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand ChangeAvailabilityCommand { get; }

        public Guid Id { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<TreasuryGridRow> GridRows
        {
            get => _gridRows;
            set
            {
                _gridRows = value;
                OnPropertyChange(this);
            }
        }

        public TreasuryGridRow SelectedRow
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                OnPropertyChange(this);
                // Only a non-null selection starts a lookup, so ClearAsync setting SelectedRow to
                // null does not trigger a fetch.
                if (SelectedRow != null) OnSelectedChange();
            }
        }
        #region Commands

        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Treasury.IndexAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The loaded rows go into the existing bound collection instead of assigning a new
                // one to GridRows.
                GridRows.Replace(response.Model.ToGridRows());
            }
            catch (Exception e)
            {
                _services.LogError(" Treasury/ LoadAsync ", null, e);
            }
        }

        private async Task SafeCreateAsync()
        {
            // Create is the only command routed through SafeExcuteAsync; the other commands are
            // bound directly.
            await _services.SafeExcuteAsync(CreateAsync);
        }

        private async Task CreateAsync()
        {
            // Only OnSelectedChange sets Id, so a non-default Id means a selected treasury is
            // still loaded. The user must clear the form before creating, so the loaded record is
            // not used as input for a new one.
            if (Id != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            var model = new InputModel()
            {
                Name = Name
            };
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Treasury.CreateAsync(model);
                _services.DisplayMessage(response);
                if (!response.IsValid) return;
                GridRows.Add(response.Model.ToGridRow());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Treasury/ CreatAsync ", model, ex);
            }
        }
        private async Task EditAsync()
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectTreasury);
                return;
            }

            var model = new InputModel()
            {
                Name = Name
            };
            try
            {
                using var app = await _services.InitializeAsync();
                // The target comes from the selected row's Id, while only the Name field is sent
                // as the new data.
                var response = await app.Treasury.EditAsync(SelectedRow.Id, model);
                _services.DisplayMessage(response);
                if (!response.IsValid) return;
                // The row is updated in place, and its Name setter raises change notification so
                // the grid shows the server's name.
                SelectedRow.Name = response.Model.Name;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Treasury/ EditAsync ", model, ex);
            }
        }
        private async Task DeleteAsync()
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectTreasury);
                return;
            }

            // ERPSettingProperty.TreasuryId is the treasury this device uses, so it can be neither
            // deleted nor switched away from here.
            if (SelectedRow.Id == ERPSettingProperty.TreasuryId)
            {
                _services.DisplayMessage(Messages.TreasuryUsedByThisDevice);
                return;
            }
            // The confirmation comes before any server call, and declining leaves everything
            // unchanged.
            if (!_services.Confirm(Messages.ConfirmDelete)) return;
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Treasury.DeleteAsync(SelectedRow.Id);
                _services.DisplayMessage(response);
                if (!response.IsValid) return;
                // The row is removed while SelectedRow still points to it, because the following
                // ClearAsync sets the selection to null.
                GridRows.Remove(SelectedRow);
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Treasury/ DeleteAsync ", SelectedRow, ex);
            }
        }

        private async Task ChangeAvailabilityAsync()
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectTreasury);
                return;
            }

            if (SelectedRow.Id == ERPSettingProperty.TreasuryId)
            {
                _services.DisplayMessage(Messages.TreasuryUsedByThisDevice);
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync();
                // Both the device's current treasury and the chosen one are sent, so the server
                // can handle the switch between them.
                var response = await app.Treasury.ChangeAvailabilityAsync(ERPSettingProperty.TreasuryId, SelectedRow.Id);
                _services.DisplayMessage(response);
                if (!response.IsValid) return;
                SelectedRow.IsAvailable = response.Model.IsAvailable;
                // The previous device treasury is found before TreasuryId is overwritten below. It
                // is marked available locally without another fetch.
                var beforecurrentTreasury = GridRows.Where(g => g.Id == ERPSettingProperty.TreasuryId).FirstOrDefault();
                if (beforecurrentTreasury != null)
                    beforecurrentTreasury.IsAvailable = true;

                // The device setting now points to the chosen treasury, and the account id comes
                // from the response model.
                ERPSettingProperty.TreasuryId = SelectedRow.Id;
                ERPSettingProperty.TreasuryAccountId = response.Model.AccountId;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Treasury/ ChangeAvailabilityAsync ", SelectedRow, ex);
            }
        }
        #endregion
        #region Additions

        /// <summary>
        /// This is async void because the SelectedRow setter starts it and cannot await it. Every
        /// failure is handled inside, either by a message or by logging.
        /// </summary>
        private async void OnSelectedChange()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Treasury.FindAsync(SelectedRow.Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    // A failed lookup clears the form and the selection, so the form never holds
                    // values from a different row.
                    await ClearAsync();
                    return;
                }
                Id = response.Model.Id;
                Name = response.Model.Name;
            }
            catch (Exception e)
            {
                _services.LogError(" Treasury/ OnSelectedChange ", SelectedRow, e);
            }

        }

        /// <summary>
        /// Resets the form, drops the selection and clears displayed errors. It returns a Task so
        /// it can back NewCommand as well as the other commands.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = default;
            Name = string.Empty;
            SelectedRow = null;
            _services.ClearErrors();

            await Task.CompletedTask;
        }

        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.CreateTreasury);
        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditTreasury);
        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.DeleteTreasury);
        #endregion
    }

    /// <summary>
    /// A grid row whose Name and IsAvailable raise change notifications, so commands can update
    /// rows in place.
    /// </summary>
    public class TreasuryGridRow : NotifyPropertyChanged
    {
        private string _name;
        private bool _isAvailable;


        public Guid Id { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this);
            }
        }
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                _isAvailable = value;
                // This raises the notification for StrIsAvailable, the text derived from this
                // flag. For example, setting true makes the grid show Titles.Yes.
                OnPropertyChange(this, nameof(StrIsAvailable));
            }
        }
        /// <summary>
        /// This is computed on each read, so it has no field and depends on the notification raised
        /// by IsAvailable.
        /// </summary>
        public string StrIsAvailable => IsAvailable ? Titles.Yes : Titles.No;
    }
}
