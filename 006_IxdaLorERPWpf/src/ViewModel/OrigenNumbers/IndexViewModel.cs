/*
 * Backs an editable list of origin numbers. LoadAsync fills GridRows, and picking a row fetches
 * that record into Id and Name. The create, edit and delete commands send Name to the application
 * layer and patch GridRows in place on success, then reset the form with ClearAsync. Each call
 * opens its own ERPApp without a transaction and disposes it when the call ends. Id works as the
 * form's mode: Guid.Empty is a blank form ready for create, and any other value means a loaded
 * row.
 */
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.OrigenNumbers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core;
namespace IxdaLor.ERP.Wpf.ViewModel.OrigenNumbers
{
    public class IndexViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Raised with the new row after a successful create. Starting it with an empty handler
        /// keeps the field non-null, so invoking it needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        public event Action<KeyValuePair> SuccessCreateItemInList = (KeyValuePair a) => { };
        private ERPServices _services;
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            // New is always enabled, and the other three commands are gated by the current user's
            // permissions. Create alone goes through SafeCreateAsync, which hands CreateAsync to
            // ERPServices.SafeExcuteAsync; Edit and Delete are not wrapped that way.
            NewCommand = new(ClearAsync, () => true);
            CreateCommand = new(SafeCreateAsync, CanCreate);
            EditCommand = new(EditAsync, CanEdit);
            DeleteCommand = new(DeleteAsync, CanDelete);
        }

        #region RelayCommand
        public TalroNex.MVVM.ViewModel.RelayCommand NewCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand CreateCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand EditCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand DeleteCommand { get; }
        #endregion

        /// <summary>
        /// Guid.Empty while the form is blank. Only OnRowChange sets it from a fetched record, and
        /// CreateAsync refuses to run while it holds a value.
        /// </summary>
        public Guid Id { get; private set; }

        private string _name;
        public string Name { get { return _name; } set { _name = value; OnPropertyChange(); } }

        private ObservableCollection<KeyValuePair> _gridRows = new();
        public ObservableCollection<KeyValuePair> GridRows { get { return _gridRows; } set { _gridRows = value; OnPropertyChange(); } }

        private KeyValuePair _selectedRow;
        public KeyValuePair SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value; OnPropertyChange();

                // Null is skipped so that ClearAsync, which sets SelectedRow to null, does not
                // trigger a lookup. Any other value starts OnRowChange without awaiting it, so
                // this setter returns before Id and Name are filled.
                if (SelectedRow != null)
                {
                    OnRowChange();
                }
            }
        }

        protected virtual void OnSuccessCreateItemInList(KeyValuePair outputModel)
        {
            SuccessCreateItemInList(outputModel);
        }

        public async Task LoadAsync()
        {
            // Declared outside the try so the catch can log it. It still holds its default value
            // if the failure comes before IndexAsync returns.
            Response<List<KeyValuePair>> response = default;
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                response = await app.OrigenNumber.IndexAsync();

                // A failed load leaves GridRows untouched but still resets the form.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    await ClearAsync();
                    return;
                }
                // The existing collection is refilled rather than replaced, so GridRows keeps the
                // same instance.
                GridRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("OrigenNumber / " + nameof(LoadAsync) + " ", response, ex);
            }
        }

        #region  Create
        private async Task SafeCreateAsync()
        {
            await _services.SafeExcuteAsync(CreateAsync);
        }
        private async Task CreateAsync()
        {
            // A non-empty Id means a loaded row is in the form, so create is refused and the user
            // is asked to clear first.
            if (Id != Guid.Empty)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            InputModel model = new()
            {
                Name = Name,
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                Response<OutputModel> response = await app.OrigenNumber.CreateAsync(model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // The grid gets the new row before ClearAsync wipes the form. Subscribers are told
                // after the clear, and KeyValuePair() is called on the response model a second
                // time for them.
                GridRows.Add(response.Model.KeyValuePair());
                await ClearAsync();
                SuccessCreateItemInList(response.Model.KeyValuePair());
            }
            catch (Exception ex)
            {
                _services.LogError("OrigenNumber / CreatAsync ", model, ex);
            }
        }
        #endregion

        #region Edit
        private async Task EditAsync()
        {
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectMeasurUnit);
                return;
            }
            InputModel model = new()
            {
                Name = Name
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                Response<KeyValuePair> response = await app.OrigenNumber.EditAsync(SelectedRow.Key, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                // Only the row's Value is taken from the response. This must happen before
                // ClearAsync sets SelectedRow to null.
                SelectedRow.Value = response.Model.Value;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("OrigenNumber / " + nameof(EditAsync) + " ", model, ex);
            }
        }
        #endregion

        #region Delete
        private async Task DeleteAsync()
        {
            try
            {
                // These checks sit inside the try, so anything thrown by DisplayMessage or Confirm
                // is logged here rather than propagated.
                if (SelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectMeasurUnit);
                    return;
                }

                if (!_services.Confirm(Messages.ConfirmDelete))
                {
                    return;
                }
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                Response response = await app.OrigenNumber.DeleteAsync(SelectedRow.Key);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // The row is removed while SelectedRow still points at it; ClearAsync afterwards
                // sets it to null.
                GridRows.Remove(SelectedRow);
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("OrigenNumber / " + nameof(DeleteAsync) + " ", SelectedRow, ex);
            }
        }
        #endregion

        /// <summary>
        /// It is async void because a property setter starts it, and it catches its own exceptions
        /// since no caller awaits it.
        /// </summary>
        private async void OnRowChange()
        {
            try
            {
                Response<OutputModel> response;
                // The app is disposed as soon as FindAsync returns, before the response is
                // inspected.
                using (ERPApp app = await _services.InitializeAsync(hasTransaction: false))
                {
                    response = await app.OrigenNumber.FindAsync(SelectedRow.Key);
                }
                if (!response.IsValid)
                {
                    // A failed lookup shows a fixed message instead of the response's own, then
                    // resets the form.
                    _services.DisplayMessage(Messages.OrigenNumbernotfound);
                    await ClearAsync();
                    return;
                }
                Id = response.Model.Id;
                Name = response.Model.Name;
            }
            catch (Exception ex)
            {
                _services.LogError("OrigenNumber / " + nameof(OnRowChange) + " ", SelectedRow, ex);
            }
        }
        /// <summary>
        /// It completes synchronously; returning a Task lets it serve as NewCommand's action and be
        /// awaited by the other methods.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = Guid.Empty;
            Name = string.Empty;
            SelectedRow = null;
            _services.ClearErrors();

            await Task.CompletedTask;
        }

        #region Premisss
        /// <summary>
        /// Each of these permission predicates asks the shared current user about one
        /// EnumPermission value.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.CreateOrigenNumbers);
        }
        private bool CanEdit()
        {
            return _currentUser.HasPermission(EnumPermission.EditOrigenNumbers);

        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.DeleteOrigenNumbers);

        }
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.ViewOrigenNumbers);

        }
        #endregion
    }
}
