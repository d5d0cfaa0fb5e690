/*
 * Backs the payment method form. LoadAsync pulls payment methods and banks in one PreloadModel and
 * turns the methods into PaymentGridRow items for PaymentRows and the banks into BankRows.
 * Choosing a payment row fetches its record into Name, BankAccountNumber, DiscountPercentage and
 * the matching SelectedBank. Create, edit and delete send those fields with SelectedBank.Key, then
 * patch PaymentRows directly instead of reloading. Id is Guid.Empty for a blank form and blocks
 * create otherwise. Each call opens and disposes its own ERPApp without a transaction, and
 * ClearAsync resets the form after each successful load or change.
 */
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.PaymentMethod;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod
{
    public class FormViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {

        /// <summary>
        /// Shared user whose permissions decide whether Create, Edit and Delete may execute.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ERPServices _services;
        public FormViewModel(IWindow window)
        {

            _services = new ERPServices(window);

            NewCommand = new(ClearAsync, () => true);
            CreateCommand = new(SafeCreateAsync, CanCreate);
            EditCommand = new(EditAsync, CanEdit);
            DeleteCommand = new(DeleteAsync, CanDelete);
        }

        #region RelayCommand
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        #endregion

        public Guid Id { get; private set; }

        private string _name;
        public string Name { get { return _name; } set { _name = value; OnPropertyChange(); } }

        private string _bankAccountNumber;
        public string BankAccountNumber { get { return _bankAccountNumber; } set { _bankAccountNumber = value; OnPropertyChange(); } }

        /// <summary>
        /// Passed unchanged into InputModel for create and edit; ClearAsync resets it to 0.
        /// </summary>
        private decimal _discountPercentage;

        public decimal DiscountPercentage { get { return _discountPercentage; } set { _discountPercentage = value; OnPropertyChange(); } }

        private PaymentGridRow _selectedPayment;
        public PaymentGridRow SelectedPayment
        {
            get { return _selectedPayment; }
            set
            {
                _selectedPayment = value; OnPropertyChange();
                // Null is ignored so ClearAsync can drop the selection without a lookup. A row
                // starts OnSelectedPaymentChange unawaited, so the form fills in after this setter
                // has returned.
                if (SelectedPayment != null)
                {
                    OnSelectedPaymentChange();
                }
            }
        }
        private ObservableCollection<PaymentGridRow> _paymentRows = new();
        public ObservableCollection<PaymentGridRow> PaymentRows { get { return _paymentRows; } set { _paymentRows = value; OnPropertyChange(); } }

        private ObservableCollection<KeyValuePair> _bankRows = new();
        public ObservableCollection<KeyValuePair> BankRows { get { return _bankRows; } set { _bankRows = value; OnPropertyChange(); } }

        /// <summary>
        /// Its Key is sent as the bank id on create and edit, and both refuse to run while it is
        /// null.
        /// </summary>
        private KeyValuePair _selectedBank;
        public KeyValuePair SelectedBank { get { return _selectedBank; } set { _selectedBank = value; OnPropertyChange(); } }

        public async Task LoadAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                Response<PreloadModel> response = await app.PaymentMethod.IndexAsync();
                // On failure nothing is replaced and the form is not cleared, unlike the success
                // path.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Both lists are refilled in place before the clear, so the form starts blank
                // against the fresh data.
                PaymentRows.Replace(response.Model.PaymentMethods.ToGridRows());
                BankRows.Replace(response.Model.Banks);

                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("PaymentMethod / " + nameof(LoadAsync) + " ", null, ex);
            }
        }

        #region  Create
        private async Task SafeCreateAsync()
        {
            await _services.SafeExcuteAsync(CreateAsync);
        }
        public async Task CreateAsync()
        {
            // A loaded record (non-empty Id) is checked first, then a missing bank; either case
            // only shows a message.
            if (Id != Guid.Empty)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            if (SelectedBank == null)
            {
                _services.DisplayMessage(Messages.SelectBank);
                return;
            }
            InputModel model = new()
            {
                Name = Name,
                BankAccountNumber = BankAccountNumber,
                DiscountPercentage = DiscountPercentage
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);


                // The bank id travels as its own argument, separate from the InputModel fields.
                Response<OutputModel> response = await app.PaymentMethod.CreateAsync(SelectedBank.Key, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // The new grid row is built from the server's response, not from the form, so it
                // carries the stored id.
                PaymentRows.Add(response.Model.ToGridRow());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("PaymentMethod / CreatAsync ", model, ex);
            }
        }
        #endregion

        #region Edit
        public async Task EditAsync()
        {
            if (SelectedPayment == null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }
            if (SelectedBank == null)
            {
                _services.DisplayMessage(Messages.SelectBank);
                return;
            }
            // DiscountPercentage is set here, as in CreateAsync.
            InputModel model = new()
            {
                Name = Name,
                BankAccountNumber = BankAccountNumber,
                DiscountPercentage = DiscountPercentage
            };
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                // The record is addressed by the selected grid row's Id, not by the form's Id.
                Response<OutputModel> response = await app.PaymentMethod.EditAsync(SelectedPayment.Id, SelectedBank.Key, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                // The selected row is patched field by field before ClearAsync nulls
                // SelectedPayment. Name, BankAccountNumber and BankName raise change
                // notifications, while Id, BankId and DiscountPercentage are plain properties that
                // do not.
                var responseModel = response.Model;
                SelectedPayment.Id = responseModel.Id;
                SelectedPayment.Name = responseModel.Name;
                SelectedPayment.BankAccountNumber = responseModel.BankAccountNumber;
                SelectedPayment.BankName = responseModel.Bank.Value;
                SelectedPayment.BankId = responseModel.Bank.Key;
                SelectedPayment.DiscountPercentage = responseModel.DiscountPercentage;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("PaymentMethod / " + nameof(EditAsync) + " ", model, ex);
            }
        }
        #endregion

        #region Delete
        public async Task DeleteAsync()
        {
            // These checks run outside the try, so anything thrown by DisplayMessage or Confirm is
            // not caught here.
            if (SelectedPayment == null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }

            if (!_services.Confirm(Messages.ConfirmDelete))
            {
                return;
            }
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);

                Response response = await app.PaymentMethod.DeleteAsync(SelectedPayment.Id);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // Removed while SelectedPayment still holds the row; ClearAsync then sets it to
                // null.
                PaymentRows.Remove(SelectedPayment);
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("PaymentMehtod / " + nameof(DeleteAsync) + " ", Id, ex);
            }
        }
        #endregion
        /// <summary>
        /// Resets every field and both selections. Setting SelectedPayment to null does not start a
        /// lookup. It completes synchronously.
        /// </summary>
        public async Task ClearAsync()
        {
            Id = Guid.Empty;
            Name = string.Empty;
            BankAccountNumber = string.Empty;
            SelectedPayment = null;
            DiscountPercentage = 0;
            SelectedBank = null;
            _services.ClearErrors();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Started unawaited from the SelectedPayment setter, so it is async void and handles its
        /// own exceptions. The ERPApp lives until the end of the try block, after the fields are
        /// set.
        /// </summary>
        private async void OnSelectedPaymentChange()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync(hasTransaction: false);
                Response<OutputModel> response = await app.PaymentMethod.FindAsync(SelectedPayment.Id);
                if (!response.IsValid)
                {
                    // On failure the response's own message is shown and the form is cleared.
                    _services.DisplayMessage(response);
                    await ClearAsync();
                    return;
                }
                var responseModel = response.Model;
                Id = responseModel.Id;
                Name = responseModel.Name;
                BankAccountNumber = responseModel.BankAccountNumber;
                DiscountPercentage = responseModel.DiscountPercentage;
                // The bank is looked up in BankRows by key rather than taken from the response, so
                // SelectedBank becomes one of the listed items. If no item in BankRows has that
                // key, for instance before LoadAsync has run, FirstOrDefault leaves it null.
                SelectedBank = BankRows.Where(b => b.Key == responseModel.Bank?.Key).FirstOrDefault();

            }
            catch (Exception ex)
            {
                _services.LogError("PaymentMethod / " + nameof(OnSelectedPaymentChange) + " ", SelectedPayment, ex);
            }

        }

        #region Premisss
        /// <summary>
        /// These canExecute predicates each check one EnumPermission for the shared current user.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.CreatePaymentMethod);
        }
        private bool CanEdit()
        {
            return _currentUser.HasPermission(EnumPermission.EditPaymentMethod);

        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.DeletePaymentMethod);

        }
        #endregion
    }

}
