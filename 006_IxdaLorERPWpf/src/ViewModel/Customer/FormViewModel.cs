/*
 * Backs a form that adds a new customer or edits an existing one, depending on whether a non-empty
 * id was passed to the constructor. LoadAsync must run first: in edit mode it fetches the customer
 * and copies every field into the bound properties, and in add mode it only fills Number from the
 * service. CreateCommand saves through the services' SafeExcuteAsync wrapper, turning the current
 * property values into an InputModel and calling create or edit. Each service call opens an app
 * from InitializeAsync(false) in a using block, and the app is disposed before the response is
 * read. Errors are logged and not rethrown, and SuccessSave fires only after a valid save
 * response.
 */
using Microsoft.Extensions.Hosting;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Interop;
using TalroNex.MVVM.ViewModel;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.View;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Created once per form from the window and used for every service call, message and error
        /// log in this class.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Fixed at construction, so the form's mode never changes; Guid.Empty means add mode.
        /// </summary>
        private readonly Guid _editId;

        private string _name;
        private int _number;
        private string _phoneNumber;
        private string _secondPhoneNumber;
        private string _email;
        private decimal _allowedValue;
        private int _maximumPaymentPeriod;
        private string _note;
        /// <summary>
        /// Add-mode constructor: chaining with Guid.Empty makes IsEdit false for this instance.
        /// </summary>
        public FormViewModel(IWindow window): this(window, Guid.Empty) { }

        /// <summary>
        /// Read each time CanCreateOrEdit runs, so the permission check uses whatever this shared
        /// user holds at that moment.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// In add mode the start date defaults to the moment the form was built; in edit mode
        /// EditLoadAsync overwrites it with the stored value.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        /// <summary>
        /// These flags default to true for a new customer and are replaced by the loaded values
        /// when editing.
        /// </summary>
        private bool _isVIP = true;
        private bool _isCompletedData = true;
        private bool _isActive = true;
        private SaleTypeOption _selectedSaleTypeOption = SaleTypeOption.Default;

        /// <summary>
        /// Starts with an empty delegate, so SuccessSave() can be invoked without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action SuccessSave = () => { };

        public FormViewModel(IWindow window, Guid editId)
        {
            _services = new ERPServices(window);
            _editId = editId;

            // Permission is checked through CanCreateOrEdit for the form's mode.
            CreateCommand = new RelayCommand(SafeSaveAsync, CanCreateOrEdit);
        }

        /// <summary>
        /// One command serves both modes; SaveAsync decides between create and edit.
        /// </summary>
        public RelayCommand CreateCommand { get; }

        public bool IsEdit => _editId != Guid.Empty;

        /// <summary>
        /// Title text comes from the TranslationSource lookup, using a different key for each mode.
        /// </summary>
        public string Title => IsEdit ? TranslationSource.Instance["EditCustomerTitle"] : TranslationSource.Instance["AddCustomerTitle"];

        /// <summary>
        /// Public and settable, but within this class only EditLoadAsync assigns it; SaveAsync
        /// branches on it and EditAsync sends it as the customer key.
        /// </summary>
        public Guid Id { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;

                OnPropertyChange(this, nameof(Name));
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

        public string Email
        {
            get => _email;
            set
            {
                _email = value;

                OnPropertyChange(this, nameof(Email));
            }
        }

        public decimal AllowedValue
        {
            get => _allowedValue;
            set
            {
                _allowedValue = value;

                OnPropertyChange(this, nameof(AllowedValue));
            }
        }

        public int MaximumPaymentPeriod
        {
            get => _maximumPaymentPeriod;
            set
            {
                _maximumPaymentPeriod = value;

                OnPropertyChange(this, nameof(MaximumPaymentPeriod));
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;

                OnPropertyChange(this, nameof(StartDate));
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

        public bool IsVIP
        {
            get => _isVIP;
            set
            {
                _isVIP = value;
                OnPropertyChange(this, nameof(IsVIP));
            }
        }

        public bool IsCompletedData
        {
            get => _isCompletedData;
            set
            {
                _isCompletedData = value;
                OnPropertyChange(this, nameof(IsCompletedData));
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

        /// <summary>
        /// The combo box choices come straight from SaleTypeOption.All; SelectedSaleTypeOption
        /// starts as SaleTypeOption.Default.
        /// </summary>
        public IReadOnlyList<SaleTypeOption> SaleTypeOptions => SaleTypeOption.All;

        public SaleTypeOption SelectedSaleTypeOption
        {
            get => _selectedSaleTypeOption;
            set
            {
                _selectedSaleTypeOption = value;
                OnPropertyChange(this, nameof(SelectedSaleTypeOption));
            }
        }

        /// <summary>
        /// Picks the load path from the fixed mode: edit mode fetches the record by _editId, and
        /// add mode only asks for a number.
        /// </summary>
        public async Task LoadAsync()
        {
            if (IsEdit)
            {
                await EditLoadAsync(_editId);
            }
            else
            {
                await GetMaxNumberAsync();
            }
        }

        private async Task EditLoadAsync(Guid id)
        {
            try
            {
                // Declared outside the using block so the response can still be read after the app
                // is disposed.
                var response = default(Core.Shared.Response<OutputModel>);
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.FindAsync(id);
                }

                // On an invalid response the message is shown and no property is touched, so Id
                // stays empty and a later save returns without calling the service.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var model = response.Model;

                // Properties are assigned one at a time, each raising its change notification; an
                // exception partway through leaves the earlier ones already set.
                Id = model.Id;
                Name = model.Name;
                Number = model.Number;
                PhoneNumber = model.PhoneNumber;
                SecondPhoneNumber = model.SecondPhoneNumber;
                AllowedValue = model.AllowedValue;
                MaximumPaymentPeriod = model.MaximumPaymentPeriod;
                Email = model.Email;
                Note = model.Note;
                StartDate = model.StartDate;
                IsActive = model.IsActive;
                IsVIP = model.IsVIP;
                IsCompletedData = model.IsCompletedData;
                // Maps the stored DefaultSaleType value back to the option object the selector
                // binds to.
                SelectedSaleTypeOption = SaleTypeOption.FromValue(model.DefaultSaleType);
            }
            catch (Exception ex)
            {
                // The id is logged as context and the exception is swallowed, so LoadAsync
                // completes normally and the caller is not told that the load failed.
                _services.LogError("Customer / FormViewModel / EditLoadAsync", id, ex);
            }
        }

        private async Task SafeSaveAsync()
        {
            // The command's execute delegate; the save work is passed to SafeExcuteAsync rather
            // than called directly.
            await _services.SafeExcuteAsync(SaveAsync);
        }

        private async Task SaveAsync()
        {
            // Snapshot of the current property values; DefaultSaleType becomes null when no sale
            // type option is selected.
            var model = new InputModel()
            {
                Name = Name,
                Number = Number,
                PhoneNumber = PhoneNumber,
                SecondPhoneNumber = SecondPhoneNumber,
                Email = Email,
                IsActive = IsActive,
                IsVIP = IsVIP,
                IsCompletedData = IsCompletedData,
                AllowedValue = AllowedValue,
                MaximumPaymentPeriod = MaximumPaymentPeriod,
                StartDate = StartDate,
                Note = Note,
                DefaultSaleType = SelectedSaleTypeOption?.Value
            };

            // Create or edit is chosen by Id, not by IsEdit. Only EditLoadAsync sets Id from the
            // loaded model, so an edit form whose load failed or never ran still has an empty Id
            // and is not saved.
            if (Id == Guid.Empty)
            {
                if (IsEdit)
                {
                    return;
                }

                // Add mode with an empty Id: the model goes to the create call.
                await CreateAsync(model);
            }
            else
            {
                // Reached only after a successful edit load, because that is the only place Id is
                // set here.
                await EditAsync(model);
            }
        }

        private async Task CreateAsync(InputModel model)
        {
            try
            {
                var response = default(Core.Shared.Response<OutputModel>);
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.CreateAsync(model);
                }

                // Unlike the load paths, the response message is shown whether the save succeeded
                // or failed.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // Raised only after a valid response, so subscribers can rely on the record having
                // been stored.
                SuccessSave();
            }
            catch (Exception ex)
            {
                // The input model is logged as context and the exception is swallowed, so
                // SuccessSave is not raised and the form stays open with its values.
                _services.LogError("Customer / FormViewModel / CreateAsync", model, ex);
            }
        }

        private async Task EditAsync(InputModel model)
        {
            try
            {
                var response = default(Core.Shared.Response<OutputModel>);
                using (var app = await _services.InitializeAsync(false))
                {
                    // Uses Id taken from the loaded record rather than _editId; both hold the same
                    // value only when the loaded record's id matches the requested one.
                    response = await app.Customers.EditAsync(Id, model);
                }

                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                SuccessSave();
            }
            catch (Exception ex)
            {
                // As in CreateAsync, a failure is logged with the model and SuccessSave is
                // skipped.
                _services.LogError("Customer / FormViewModel / EditAsync", model, ex);
            }
        }

        private async Task GetMaxNumberAsync()
        {
            try
            {
                var response = default(Core.Shared.Response<int>);
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Customers.GetMaxNumberAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Number takes the service's value exactly as returned; the user can still change
                // it before saving.
                Number = response.Model;
            }
            catch (Exception ex)
            {
                // This call has no input, so null is passed as the log context.
                _services.LogError("Customer / FormViewModel / GetMaxNumberAsync", null, ex);
            }
        }

        /// <summary>
        /// Edit mode requires CustomerEdit, and add mode requires CustomerCreate.
        /// </summary>
        private bool CanCreateOrEdit()
        {
            // IsEdit cannot change after construction, so a given form always checks the same
            // permission.
            return IsEdit
                ? _currentUser.HasPermission(EnumPermission.CustomerEdit)
                : _currentUser.HasPermission(EnumPermission.CustomerCreate);
        }
    }
}
