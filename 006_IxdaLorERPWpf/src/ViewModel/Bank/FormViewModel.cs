/*
 * Maintains the list of banks through a grid of rows and one Name field. LoadAsync fills the grid
 * from the bank service. Selecting a row copies its Id and Name into the form, where Edit and
 * Delete act on the selected row. Each command initializes its own app instance, shows the service
 * result and, on success, updates the grid locally rather than reloading it, then clears the form.
 * A non-default Id marks the form as showing an existing bank, so Create is refused until the form
 * is cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Bank;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Bank
{
    /// <summary>
    /// Raises change notification on Name so that renaming a row after an edit refreshes the grid
    /// without rebuilding it.
    /// </summary>
    public class BankGridRow : NotifyPropertyChanged
    {
        private string _name = null!;

        public Guid Id { get; set; }
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChange(); }
        }
    }

    public class FormViewModel : NotifyPropertyChanged
    {
        ERPServices? _services;
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private string? _name;
        private BankGridRow? _selectedBank;
        /// <summary>
        /// Starts empty so that Replace, Add and Remove always have a collection to work on.
        /// </summary>
        private ObservableCollection<BankGridRow>? _bankRows = new();

        public FormViewModel(IWindow window) :
            base()
        {
            _services = new ERPServices(window);
            // New is always enabled; the other three are gated by the user's bank permissions.
            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync!, CanCreate);
            EditCommand = new RelayCommand(EditAsync!, CanEdit);
            DeleteCommand = new RelayCommand(DeleteAsync!, CanDelete);
        }

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public Guid Id { get; private set; }
        public string? Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }
        public BankGridRow? SelectedBank
        {
            get { return _selectedBank; }
            set
            {
                _selectedBank = value;
                OnPropertyChange();
                // A null selection, as set by ClearAsync, leaves the form fields as they are
                // instead of copying from a row.
                if (_selectedBank != null)
                    LoadSelectedFromGrid();
            }
        }

        public ObservableCollection<BankGridRow>? BankRows
        {
            get { return _bankRows; }
            set { _bankRows = value; OnPropertyChange(); }
        }

        /// <summary>
        /// Loads the bank grid rows.
        /// </summary>
        public async Task LoadAsync()
        {
            // An invalid result shows its message and leaves the grid unchanged; a valid one
            // replaces the rows and resets the form.
            try
            {
                using var app = await _services!.InitializeAsync();

                var result = await app.Bank.IndexAsync();
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                BankRows.Replace(result.Model.Banks.ToGridRows());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Bank / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Runs CreateAsync through the services' SafeExcuteAsync wrapper.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            await _services!.SafeExcuteAsync(CreateAsync);
        }
        public async Task CreateAsync()
        {
            // Id is set only by selecting a grid row, so pressing Create while a bank is loaded
            // shows the clear form message instead of creating a duplicate.
            if (Id != default)
            {
                _services!.DisplayMessage(Messages.ClearForm);
                return;
            }

            var model = new InputModel()
            {
                Name = Name!,
            };

            try
            {
                using var app = await _services!.InitializeAsync();

                var result = await app.Bank.CreateAsync(model);
                // The result's message is shown whether or not it is valid.
                _services.DisplayMessage(result);
                if (!result.IsValid)
                    return;

                // The new row is built from the returned model, not from the input.
                BankRows.Add(result.Model.ToGridRow());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services!.LogError("Bank / CreatAsync ", model, ex);
            }
        }

        public async Task EditAsync()
        {
            if (SelectedBank == null)
            {
                _services!.DisplayMessage(Messages.SelectBank);
                return;
            }

            var model = new InputModel()
            {
                Name = Name!,
            };

            try
            {
                using var app = await _services!.InitializeAsync();

                // Uses the selected row's Id; after a selection it equals the Id property.
                var result = await app.Bank.EditAsync(SelectedBank.Id, model);
                _services.DisplayMessage(result);
                if (!result.IsValid)
                    return;

                // Updates the existing row in place through its change notification.
                SelectedBank.Name = result.Model!.Name!;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services!.LogError("Bank / EditAsync ", model, ex);
            }
        }

        public async Task DeleteAsync()
        {
            if (SelectedBank == null)
            {
                _services!.DisplayMessage(Messages.SelectBank);
                return;
            }

            // Declining the confirmation cancels silently.
            if (_services!.Confirm(Messages.ConfirmDelete) == false)
                return;

            try
            {
                using var app = await _services.InitializeAsync();

                var result = await app.Bank.DeleteAsync(SelectedBank.Id);
                _services.DisplayMessage(result);
                if (!result.IsValid)
                    return;

                // The row is removed locally only after the service reports success.
                BankRows.Remove(SelectedBank);
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services!.LogError("Bank / DeleteAsync ", SelectedBank, ex);
            }
        }

        /// <summary>
        /// Name is emptied before SelectedBank is set to null, and the null selection does not
        /// reload any fields, so the form ends up blank.
        /// </summary>
        public async Task ClearAsync()
        {
            Id = default;
            Name = string.Empty;
            SelectedBank = null;
            _services!.ClearErrors();
            await Task.CompletedTask;
        }

        private void LoadSelectedFromGrid()
        {
            Id = _selectedBank!.Id;
            Name = _selectedBank.Name;
        }
        private bool CanCreate()
        {

            return _currentUser.HasPermission(EnumPermission.BankCreate);
        }

        private bool CanEdit()
        {
            return _currentUser.HasPermission(EnumPermission.BankEdit);
        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.BankDelete);
        }
    }
}
