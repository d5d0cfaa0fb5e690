/*
 * Backs a short customer-creation form. Typing in the account search box queries matching
 * accounts, and picking one fetches its balance into PreviousBalance. The create command sends the
 * typed text, phone number and chosen payment type to the Customers service. On success it raises
 * OnSuccessCreate with the new customer and then CloseFrom. The setters start searches and balance
 * lookups without awaiting them, so their results arrive after the setter returns.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class ShortFromViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// Because it starts as an empty delegate, OnSuccessCreate can be raised with no null check
        /// even when nothing subscribes.
        /// </summary>
        public event EventHandler<SuccessCreateEventArgs> OnSuccessCreate = delegate { };

        public event EventHandler? CloseFrom;

        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<KeyValuePair> _accountRows = [];
        private string _accountSeacrchValue;
        private KeyValuePair _accountSelectedRow;
        private decimal previousBalance;
        private string _phoneNumber;

        public ShortFromViewModel(IWindow window)
        {
            this._services = new ERPServices(window);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        }

        public RelayCommand CreateCommand { get; }

        private async Task SafeCreateAsync()
            => await _services.SafeExcuteAsync(ShortCreateAsync);

        private async Task ShortCreateAsync()
        {
            try
            {
                Response<CustomerAccountModel> response;
                #region Initialization.
                // The scope is disposed right after the call; the reply is kept in response and
                // handled outside the block.
                using (var app = await _services.InitializeAsync())
                {
                    // The default option, or no selection at all, sends a null payment type.
                    response = await app.Customers.ShortCreateAsync(AccountSeacrchValue, PhoneNumber, SelectedSaleTypeOption?.Value);
                }
                #endregion Initialization.

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The sender is null, and subscribers are notified before CloseFrom fires.
                this.OnSuccessCreate(null, new SuccessCreateEventArgs { Customer = response.Model });

                this.CloseFrom?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                _services.LogError("Customer / ShortFormViewModel / ShortCreateAsync ",
                   AccountSeacrchValue, ex);
            }

        }

        public string AccountSeacrchValue
        {
            get => _accountSeacrchValue;
            set
            {
                // Setting the same text again does nothing, so no repeated search starts.
                if (this.AccountSeacrchValue != value)
                {
                    _accountSeacrchValue = value;
                    OnPropertyChange(this, nameof(AccountSeacrchValue));

                    // Blank or whitespace text updates the property but does not search, so
                    // AccountRows keeps its earlier contents.
                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue))
                    {
                        // Text equal to the selected row's Value does not search again; with no
                        // row selected, any non-blank text searches. The task is started without
                        // an await, and its own catch handles failures.
                        if (this.AcountSelectedRow?.Value != value)
                            this.FilterAccountAsync().GetAwaiter();
                    }
                }
            }
        }

        public ObservableCollection<KeyValuePair> AccountRows
        {
            get => _accountRows;
            set
            {
                _accountRows = value;
                OnPropertyChange(this, nameof(AccountRows));
            }
        }

        public KeyValuePair AcountSelectedRow
        {
            get => _accountSelectedRow;
            set
            {
                _accountSelectedRow = value;
                OnPropertyChange(this, nameof(AcountSelectedRow));

                // Setting the selection to null keeps the last PreviousBalance instead of fetching
                // a new one.
                if (AcountSelectedRow is not null)
                    this.GetAccountBalanceAsync().GetAwaiter();

            }
        }

        private async Task FilterAccountAsync()
        {
            try
            {
                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.

                #region Handle response.
                // Reads AccountSeacrchValue after the scope opens, so the search may use newer
                // text than the text that started it.
                var response = await app.SalesInvoices.FilterAccountMAsync(AccountSeacrchValue);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // A valid reply replaces the contents of the same collection instead of assigning
                // a new one.
                this.AccountRows.Replace(response.Model);

                #endregion Handle response.
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, ex);
            }
        }

        public decimal PreviousBalance
        {
            get => previousBalance;
            set
            {
                previousBalance = value;
                OnPropertyChange(this, nameof(PreviousBalance));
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

        /// <summary>
        /// The options list is shared static data, and the selection below starts at the default
        /// option.
        /// </summary>
        public IReadOnlyList<SaleTypeOption> SaleTypeOptions => SaleTypeOption.All;

        private SaleTypeOption _selectedSaleTypeOption = SaleTypeOption.Default;
        public SaleTypeOption SelectedSaleTypeOption
        {
            get => _selectedSaleTypeOption;
            set
            {
                _selectedSaleTypeOption = value;
                OnPropertyChange(this, nameof(SelectedSaleTypeOption));
            }
        }

        private async Task GetAccountBalanceAsync()
        {
            try
            {
                #region Initialization.
                using var app = await _services.InitializeAsync();

                #endregion Initialization.

                #region Handle response.
                // Looks up the balance by the selected row's Key; a valid reply becomes
                // PreviousBalance.
                var response = await app.SalesInvoices.GetAccountBalanceAsync(AcountSelectedRow.Key);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                PreviousBalance = response.Model;

                #endregion Handle response.
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, ex);
            }
        }

        private bool CanCreate() => _currentUser.HasPermission(Core.EnumPermission.CreateCustomer);
    }


}
