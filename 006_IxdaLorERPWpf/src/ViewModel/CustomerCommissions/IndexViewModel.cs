/*
 * Lets the user pay out customer commissions. LoadAsync fills the commission grid and the
 * payment-account list. The exchange command sends the selected commissions with the chosen
 * payment account and note, then drops the paid rows. An idempotency Guid goes with each request;
 * it is created at construction and replaced only after a successful exchange, so a run that
 * carries an old key is ignored. CanExcute is false while an exchange runs.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.CustomerCommissions;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using System.Data;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.CustomerCommissions
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<CommissionGridRow> _commissionRows = [];
        private ObservableCollection<KeyValuePair> _paymentAccountRows = [];
        private KeyValuePair _selectedPaymentAccount;
        private string _note;
        private bool _canExcute = true;


        public IndexViewModel()
        {
            _services = new();
            // The command has no can-execute check; CanExcute is exposed separately for the view
            // to bind to.
            ExchangeCommand = new RelayCommand(SafeExchangeAsync);
            this.IdempotentId = Guid.NewGuid();
        }

        public RelayCommand ExchangeCommand { get; }
        public Guid IdempotentId { get; private set; }

        public ObservableCollection<CommissionGridRow> CommissionRows
        {
            get => _commissionRows;
            set
            {
                _commissionRows = value;
                OnPropertyChange(this, nameof(CommissionRows));
            }
        }

        public ObservableCollection<KeyValuePair> PaymentAccountRows
        {
            get => _paymentAccountRows;
            set
            {
                _paymentAccountRows = value;
                OnPropertyChange(this, nameof(PaymentAccountRows));
            }
        }

        public KeyValuePair SelectedPaymentAccount
        {
            get => _selectedPaymentAccount;
            set
            {
                _selectedPaymentAccount = value;
                OnPropertyChange(this, nameof(SelectedPaymentAccount));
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

        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange(this, nameof(CanExcute));
            }
        }

        /// <summary>
        /// There is no try here, so a failure while opening the scope or during the call reaches
        /// the caller of LoadAsync.
        /// </summary>
        public async Task LoadAsync()
        {
            Response<PreLoadModel> response;
            #region Initialization.
            using (var app = await _services.InitializeAsync())
            {
                response = await app.Commissions.IndexAsync();
            }
            #endregion Initialization.

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // Both collections are refilled in place.
            this.CommissionRows.Replace(response.Model.Commissions.ToGrids());
            this.PaymentAccountRows.Replace(response.Model.PaymentAccounts);
        }

        private async Task SafeExchangeAsync()
        {
            // The key is read when the command runs and is handed to SafeExcuteAsync together with
            // ExchangeAsync.
            var idempotencyKey = this.IdempotentId;
            await _services.SafeExcuteAsync(ExchangeAsync, idempotencyKey);
        }

        private async Task ExchangeAsync(Guid idempotentId)
        {
            // If a successful exchange has since replaced IdempotentId, the old key no longer
            // matches and the call ends without sending anything.
            if (idempotentId != this.IdempotentId)
                return;

            try
            {
                // Set before any check so that the finally below restores it on every path, early
                // returns included.
                CanExcute = false;

                var selectedCommissions = this
                    .CommissionRows
                    .Where(c => c.IsSelected)
                    .ToList();

                if (selectedCommissions.Count == 0)
                {
                    _services.DisplayMessage(Messages.SelectCommissionBefor);
                    return;
                }

                // All selected rows must share one account. For example, rows for accounts A, A
                // and B form two groups and are refused.
                if (selectedCommissions
                    .GroupBy(s => s.Account.Key)
                    .ToList().Count > 1)
                {
                    _services.DisplayMessage(Messages.CommissionShouldBeSameAccount);
                    return;
                }

                if (this.SelectedPaymentAccount is null)
                {
                    _services.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }


                // Selected rows are sent as a map from Id to invoice number; ToDictionary throws
                // on a repeated Id, and the catch below logs it.
                var model = new InputModel
                {
                    Commissions = selectedCommissions.ToDictionary(c => c.Id, c => c.SalesInvoiceNumber),
                    PaymentAccountId = this.SelectedPaymentAccount.Key,
                    Note = this.Note,
                    UserId = _currentUser.Id
                };

                Response<Core.Models.Voucher.OutputModel> response;
                #region Initialization.
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Commissions.ExchangeAsync(model);
                }
                #endregion Initialization.

                #region Handle response.
                // The reply's message is shown whether or not the reply is valid.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                // ToList takes a snapshot of the unselected rows before the same collection is
                // refilled with them.
                this.CommissionRows.Replace(
                    this.CommissionRows.Where(c => !c.IsSelected).ToList());
                // Clearing issues a new IdempotentId, so a later exchange carries a new key only
                // after a success.
                await this.ClearAsync();
                #endregion Handle response.
            }
            catch (Exception ex)
            {
                _services.LogError("Customer Commission / IndexViewModel / ExchangeAsync", null, ex);
            }
            finally
            {
                this.CanExcute = true;
            }
        }

        private async Task ClearAsync()
        {
            // Commission rows are left as they are; only the key, the payment account and the note
            // are reset.
            IdempotentId = Guid.NewGuid();
            this.SelectedPaymentAccount = null;
            this.Note = null;
            await Task.CompletedTask;
        }
    }
}
