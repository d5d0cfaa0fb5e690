/*
 * Lists company profiles and edits them through one form. LoadAsync fills Profiles. EditCommand
 * copies SelectedProfile into the form fields and records its id in _editingId. SaveCommand builds
 * an InputModel from those fields: it creates a profile when _editingId is null and edits that
 * profile otherwise. DeleteCommand asks for confirmation and removes the selected profile by its
 * own id. After a successful save or delete, the form is reset, which also clears _editingId so
 * the next save creates. The list is then reloaded. Each operation obtains its own app instance
 * from _services.InitializeAsync, and that instance stays open until its method returns.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.CompanyProfiles;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.ViewModel.CompanyProfiles
{
    public class CompanyProfilesViewModel : NotifyPropertyChanged
    {
        private readonly IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;

        /// <summary>
        /// Edit and delete handle a missing selection themselves by returning without action.
        /// </summary>
        public CompanyProfilesViewModel()
        {
            _services = new IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices();

            SaveCommand = new RelayCommand(SaveAsync);
            NewCommand = new RelayCommand(ResetForm);
            EditCommand = new RelayCommand(LoadSelectedIntoForm);
            DeleteCommand = new RelayCommand(DeleteAsync);
        }

        /// <summary>
        /// The same collection instance is kept for the view model's lifetime; reloads clear and
        /// refill it, so bindings keep pointing at it.
        /// </summary>
        public ObservableCollection<OutputModel> Profiles { get; } = new ObservableCollection<OutputModel>();

        public RelayCommand SaveCommand { get; }

        public RelayCommand NewCommand { get; }

        public RelayCommand EditCommand { get; }

        public RelayCommand DeleteCommand { get; }

        #region Properties

        /// <summary>
        /// null means the form describes a new profile. Set by LoadSelectedIntoForm and cleared by
        /// ResetForm; SaveAsync uses it to choose between create and edit.
        /// </summary>
        private System.Guid? _editingId;

        private OutputModel _selectedProfile;

        /// <summary>
        /// Selecting a row alone does not fill the form; EditCommand must be run to copy it in.
        /// </summary>
        public OutputModel SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                _selectedProfile = value;
                OnPropertyChange(nameof(SelectedProfile));
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange(nameof(Name));
            }
        }

        private string _englishName;
        public string EnglishName
        {
            get { return _englishName; }
            set
            {
                _englishName = value;
                OnPropertyChange(nameof(EnglishName));
            }
        }

        private string _note;
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChange(nameof(Note));
            }
        }

        private string _englishNote;
        public string EnglishNote
        {
            get { return _englishNote; }
            set
            {
                _englishNote = value;
                OnPropertyChange(nameof(EnglishNote));
            }
        }

        private string _logoPath;
        public string LogoPath
        {
            get { return _logoPath; }
            set
            {
                _logoPath = value;
                OnPropertyChange(nameof(LogoPath));
            }
        }

        private string _bankAccount;
        public string BankAccount
        {
            get { return _bankAccount; }
            set
            {
                _bankAccount = value;
                OnPropertyChange(nameof(BankAccount));
            }
        }

        private string _statusText;
        /// <summary>
        /// Only ReloadAsync sets this, and only after a valid response.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            private set
            {
                _statusText = value;
                OnPropertyChange(nameof(StatusText));
            }
        }

        #endregion

        public async System.Threading.Tasks.Task LoadAsync()
        {
            await ReloadAsync();
        }

        #region Private functions

        private async System.Threading.Tasks.Task ReloadAsync()
        {
            // A fresh services instance is used for each call and disposed after it; on an
            // invalid response the current list stays as it was.
            using var app = await _services.InitializeAsync();
            var response = await app.CompanyProfile.IndexAsync();

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            Profiles.Clear();
            foreach (var item in response.Model) Profiles.Add(item);

            // With 0 profiles the NoCompanyProfilesYet text is used; with 3, the
            // CompanyProfilesCount text is formatted with 3 as its first argument.
            StatusText = Profiles.Count == 0
                ? TranslationSource.Instance["NoCompanyProfilesYet"]
                : string.Format(TranslationSource.Instance["CompanyProfilesCount"], Profiles.Count);
        }

        private async System.Threading.Tasks.Task SaveAsync()
        {
            // Form values are sent as they stand, with no local checks; after a reset these are
            // empty strings.
            var model = new InputModel
            {
                Name = Name,
                EnglishName = EnglishName,
                Note = Note,
                EnglishNote = EnglishNote,
                LogoPath = LogoPath,
                BankAccount = BankAccount
            };

            using var app = await _services.InitializeAsync();
            // SaveAsync's app instance is declared with using var and is disposed only when the
            // method ends, so it is still open during the ReloadAsync below.
            var response = _editingId == null
                ? await app.CompanyProfile.CreateAsync(model)
                : await app.CompanyProfile.EditAsync(_editingId.Value, model);

            // The response is shown whether it succeeded or failed. On failure the form and
            // _editingId are kept, so the user can correct the fields and save again.
            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            // Resetting clears _editingId, so a save that follows creates a new profile instead of
            // overwriting the one just edited.
            ResetForm();
            await ReloadAsync();
        }

        private async System.Threading.Tasks.Task DeleteAsync()
        {
            if (SelectedProfile == null)
                return;

            if (!_services.Confirm(string.Format(TranslationSource.Instance["DeleteCompanyConfirm"], SelectedProfile.Name)))
                return;

            using var app = await _services.InitializeAsync();
            // The id comes from SelectedProfile, not _editingId, so a profile can be deleted
            // without loading it into the form.
            var response = await app.CompanyProfile.DeleteAsync(SelectedProfile.Id);

            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            // The form is cleared even if it held a different profile than the one deleted.
            ResetForm();
            await ReloadAsync();
        }

        private void LoadSelectedIntoForm()
        {
            if (SelectedProfile == null)
                return;

            // Recording the id switches the next save from create to edit of this profile.
            _editingId = SelectedProfile.Id;
            Name = SelectedProfile.Name;
            EnglishName = SelectedProfile.EnglishName;
            Note = SelectedProfile.Note;
            EnglishNote = SelectedProfile.EnglishNote;
            LogoPath = SelectedProfile.LogoPath;
            BankAccount = SelectedProfile.BankAccount;
        }

        /// <summary>
        /// Fields become empty strings, not null, and _editingId is cleared, so the form returns to
        /// create mode.
        /// </summary>
        private void ResetForm()
        {
            _editingId = null;
            Name = string.Empty;
            EnglishName = string.Empty;
            Note = string.Empty;
            EnglishNote = string.Empty;
            LogoPath = string.Empty;
            BankAccount = string.Empty;
        }

        #endregion
    }
}
