/*
 * Provides a small WPF form model for quickly creating a supplier from typed text and a phone
 * number. Typing into AccountSeacrchValue queries matching accounts into AccountRows, and picking
 * a row loads that account's balance into PreviousBalance. CreateCommand is enabled only when the
 * current user has the create-supplier permission. It sends the typed text and phone number to the
 * supplier service, then raises OnSuccessCreate with the new key and value and raises CloseFrom.
 * Every server call opens its own ERPApp through the shared ERPServices, shows invalid responses
 * to the user and logs exceptions rather than throwing them.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Supplier;
using IxdaLor.ERP.Wpf.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier
{
	public class ShortFormViewModel : NotifyPropertyChanged
	{
        /// <summary>
        /// Built from the window in the constructor; every call opens an ERPApp, displays an
        /// invalid response or logs an error through it.
        /// </summary>
        private readonly ERPServices _services;
        private string _name;
        private string _accountSeacrchValue;
        private KeyValuePair _accountSelectedRow;
        private decimal previousBalance;
        private string _phoneNumber;
        private ObservableCollection<KeyValuePair> _accountRows = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// Read only by CanCreate, so the command's availability follows the shared user's
        /// permissions.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public ShortFormViewModel(IWindow window)
		{
            _services = new ERPServices(window);
            // Execution goes through SafeCreateAsync, so ShortCreateAsync always runs inside
            // SafeExcuteAsync.
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
		}

        public RelayCommand CreateCommand { get; }

        /// <summary>
        /// Starts with an empty handler, so invoking it works even with no subscriber.
        /// </summary>
        public event EventHandler<KeyValuePair>? OnSuccessCreate = (s, e) => { };
        public decimal PreviousBalance
        {
            get { return previousBalance; }
            set
            {
                previousBalance = value;
                OnPropertyChange();
            }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChange();
            }
        }
        public string AccountSeacrchValue
        {
            get { return _accountSeacrchValue; }
            set
            {
                // Identical assignments are ignored, so re-setting the same text raises no
                // notification and no search.
                if (AccountSeacrchValue != value)
                {
                    _accountSeacrchValue = value;
                    OnPropertyChange();
                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue))
                    {
                        // Skips the query when the text equals the selected row's Value, so text
                        // shown for a picked account does not search again.
                        if (AcountSelectedRow?.Value != value)
                        {
                            // Started without awaiting so the setter returns at once;
                            // FilterAccountAsync catches and logs its own exceptions.
                            FilterAccountAsync().GetAwaiter();
                        }
                    }
                }
            }
        }
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get { return _accountRows; }
            set
            {
                _accountRows = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair AcountSelectedRow
        {
            get { return _accountSelectedRow; }
            set
            {
                _accountSelectedRow = value;
                OnPropertyChange();

                // Any non-null selection starts a balance lookup without awaiting;
                // GetAccountBalanceAsync reads the selected row's Key when it runs.
                if (AcountSelectedRow != null)
                {
                    GetAccountBalanceAsync().GetAwaiter();
                }
            }
        }

        // events
        public event EventHandler CloseFrom;


        // functions
        private async Task SafeCreateAsync()
        {
            await _services.SafeExcuteAsync(ShortCreateAsync);
        }
        private async Task ShortCreateAsync()
        {
            try
            {
                Response<KeyValuePair> result;
                // The app is disposed as soon as the create call returns, before the response is
                // checked.
                using (ERPApp app = await _services.InitializeAsync())
                {
                    // The search text is sent as the supplier's name, so creating needs no
                    // separate name field.
                    result = await app.Supplier.ShortCreateAsync(AccountSeacrchValue, PhoneNumber);
                }
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }


                // Sender is null; handlers get a fresh KeyValuePair copied from the response
                // model.
                OnSuccessCreate?.Invoke(null, new KeyValuePair()
                {
                    Key = result.Model.Key,
                    Value = result.Model.Value
                });

                // Raised only after a valid response, so a failed create leaves the form open.
                if (CloseFrom is not null)
                    CloseFrom.Invoke(this, null);
            }
            catch (Exception e)
            {
                // The search text is logged as context so a failing name can be identified.
                _services.LogError("Supplier / ShortFormViewModel / ShortCreateAsync ", AccountSeacrchValue, e);
            }
        }
        private async Task FilterAccountAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync();

                var result = await app.PurchaseInvoice.FilterAccountMAsync(AccountSeacrchValue);
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                // Results go through Replace on the existing collection, not the AccountRows
                // setter.
                AccountRows.Replace(result.Model);
            }
            catch (Exception e)
            {
                _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, e);
            }
        }
        private async Task GetAccountBalanceAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                // An invalid response leaves PreviousBalance at its previous value.
                var result = await app.PurchaseInvoice.GetAccountBalanceAsync(AcountSelectedRow.Key);
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                PreviousBalance = result.Model;
            }
            catch (Exception e)
            {
                _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, e);
            }
        }

        // validations
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.WpfCreateSupplier);
        }
    }

	public class SuccessCreateEventArgs : EventArgs
    {
        public KeyValuePair Supplier { get; set; }
    }
}
