/*
 * Backs an account statement screen for one account. The constructor starts loading the account's
 * wallets. A search sends the date range, the effective department and the chosen wallet to the
 * account service and fills the grid from the reply. A second command uses the selected row's
 * operation type and number to fetch the matching document and open a report window for it. Every
 * service call opens an app through ERPServices.InitializeAsync inside a using block, so each
 * request gets its own scope, disposed when the call ends.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.WalletModels;
using IxdaLor.ERP.Wpf.Extentions.AccountDetail;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System.Collections.ObjectModel;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using Messages = IxdaLor.ERP.Core.Resources.Messages;
using Titles = IxdaLor.ERP.Core.Resources.Titles;

namespace IxdaLor.ERP.Wpf.ViewModel.DisplayAccountDetails
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private string accountName;
        private AccountDetailRow _selectedAccountDetail;
        private ObservableCollection<AccountDetailRow> _accountDetailRows = new ObservableCollection<AccountDetailRow>();
        /// <summary>
        /// The search range starts as the current week as given by DateTimeHelper, until StartDate
        /// and EndDate replace it.
        /// </summary>
        private DateTime _startDate = DateTimeHelper.FirstDayOfCurrentWeek;
        private DateTime _endDate = DateTimeHelper.LastDayOfCurrentWeek;
        /// <summary>
        /// Key is the account id sent to every service call; Value is the account's name, added to
        /// the statement title after a valid search.
        /// </summary>
        private readonly Core.Shared.KeyValuePair _account;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private WalletOptionModel _selectedWallet;

        public ObservableCollection<WalletOptionModel> Wallets { get; } = new ObservableCollection<WalletOptionModel>();

        /// <summary>
        /// The account pair is stored before the filter and commands are built, and
        /// LoadWalletsAsync is started last. Its task is not awaited, so the constructor returns
        /// before wallets arrive and SelectedWallet stays null until the reply is applied.
        /// </summary>
        public IndexViewModel(Core.Shared.KeyValuePair account) // id here is an account id
        {
            _services = new ERPServices();
            _account = account;

            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);

            SearchAccountDetailsCommand = new RelayCommand(SearchAccountDetailsAsync);
            GetOperationDetailsCommand = new RelayCommand(GetOperationDetailsAsync);
            LoadWalletsAsync();
        }

        /// <summary>
        /// Fills Wallets for the account. An invalid reply or a null model leaves the list empty,
        /// and any exception is swallowed, so searches then send a null WalletId.
        /// </summary>
        private async Task LoadWalletsAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Account.GetAccountWalletsAsync(_account.Key);
                    if (!response.IsValid || response.Model == null) return;

                    Wallets.Replace(response.Model);
                    // Prefers the base-currency wallet, falls back to the first, and with an empty
                    // list SelectedWallet becomes null.
                    SelectedWallet = Wallets.FirstOrDefault(w => w.IsBaseCurrency) ?? Wallets.FirstOrDefault();
                    // IsWalletSelectorVisible is computed from Wallets.Count and has no setter, so
                    // its change must be raised by hand once the list is filled.
                    OnPropertyChange(nameof(IsWalletSelectorVisible));
                }
            }
            catch { /* non-critical */ }
        }

        public WalletOptionModel? SelectedWallet
        {
            get { return _selectedWallet; }
            set { _selectedWallet = value; OnPropertyChange(); }
        }

        /// <summary>
        /// Shown only when there is a choice: with one wallet it is collapsed, with two or more it
        /// is visible.
        /// </summary>
        public Visibility IsWalletSelectorVisible =>
            Wallets.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

        public DepartmentFilterContext DepartmentFilter { get; }

        public RelayCommand SearchAccountDetailsCommand { get; }
        public RelayCommand GetOperationDetailsCommand { get; }

        public string AccountName
        {
            get { return accountName; }
            set { accountName = value; OnPropertyChange(); }
        }
        public ObservableCollection<AccountDetailRow> AccountDetailRows
        {
            get { return _accountDetailRows; }
            set { _accountDetailRows = value; OnPropertyChange(); }
        }

        public AccountDetailRow SelectedAccountDetail
        {
            get { return _selectedAccountDetail; }
            set { _selectedAccountDetail = value; OnPropertyChange(); }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; 
                OnPropertyChange();
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; 
                OnPropertyChange();
            }
        }

        public async Task SearchAccountDetailsAsync()
        {
            // When DateTimeHelper.CompareDate returns true for this pair, a message is shown and
            // no request is made.
            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }

            var model = new FilterModel()
            {
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                WalletId = SelectedWallet?.Id,
            };
            try
            {
                Core.Shared.Response<ICollection<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.GetAccountDetailsByAccountIdAsync(_account.Key, model);
                }

                // An invalid reply shows its message and leaves the title and the existing rows
                // unchanged.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Set only after a valid reply: for an account Value of "Cash" the heading is
                // Titles.AccountStatement followed by "Cash".
                AccountName = Titles.AccountStatement + _account.Value;
                // Rows are replaced inside the existing collection instance, not by assigning
                // AccountDetailRows, so no property change for the collection is raised.
                AccountDetailRows.Replace<AccountDetailRow>(response.Model.ToGrids());
            }
            catch (Exception ex)
            {
                _services.LogError("DisplayAccountDetails / SearchAccountDetailAsync", model, ex);
            }
        }
        /// <summary>
        /// Opens the document behind the selected statement row. OperationType picks both the
        /// report service call and the report window. Receipt and exchange vouchers share
        /// GetVoucherAsync and VoucherReport and differ only in the VoucherType passed.
        /// </summary>
        public async Task GetOperationDetailsAsync()
        {
            if (SelectedAccountDetail == null)
            {
                _services.DisplayMessage(Messages.SelectAccountDetail);
                return;
            }

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    // The parse result is ignored: a number that does not parse leaves
                    // operationNumber at 0, and 0 is what gets requested.
                    int.TryParse(SelectedAccountDetail.OperationNumber, out int operationNumber);

                    // Operation types without a case open nothing, and in each case a null Model
                    // also opens nothing and shows no message.
                    switch (SelectedAccountDetail.OperationType)
                    {
                        case Core.Models.Enums.BonodAccount.OperationType.SaleBill:
                            var salesInvoiceResponse = await app.AccountTreeReport.GetSalesInvoiceAsync(operationNumber);
                            if (salesInvoiceResponse.Model != null)
                                new SalesInvoiceReport(salesInvoiceResponse.Model).Show();
                            break;

                        case Core.Models.Enums.BonodAccount.OperationType.PurchaseBill:
                            var purchaseInvoiceResponse = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(operationNumber);
                            if (purchaseInvoiceResponse.Model != null)
                                new PurchasInvoiceReport(purchaseInvoiceResponse.Model).Show();
                            break;

                        case Core.Models.Enums.BonodAccount.OperationType.ReceiptVoucher:
                            var receiptVoucherResponse = await app.AccountTreeReport.GetVoucherAsync(Core.Models.Enums.Vouchers.VoucherType.Receive, operationNumber);
                            if (receiptVoucherResponse.Model != null)
                                new VoucherReport(receiptVoucherResponse.Model).Show();
                            break;

                        case Core.Models.Enums.BonodAccount.OperationType.ExchangeVoucher:
                            var exchangeVoucherResponse = await app.AccountTreeReport.GetVoucherAsync(Core.Models.Enums.Vouchers.VoucherType.Exchange, operationNumber);
                            if (exchangeVoucherResponse.Model != null)
                                new VoucherReport(exchangeVoucherResponse.Model).Show();
                            break;

                        case Core.Models.Enums.BonodAccount.OperationType.RecoveredPurchase:
                            var recoveredPurchaseResponse = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(operationNumber);
                            if (recoveredPurchaseResponse.Model != null)
                                new RecoveredPurchaseReport(recoveredPurchaseResponse.Model).Show();
                            break;

                        case Core.Models.Enums.BonodAccount.OperationType.RecoveredSale:
                            var recoveredSaleResponse = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(operationNumber);
                            if (recoveredSaleResponse.Model != null)
                                new RecoveredSaleReport(recoveredSaleResponse.Model).Show();
                            break;
                    }



                }
            }
            catch (Exception ex)
            {
                _services.LogError("DisplayAccountDetails / SearchAccountDetailAsync", null, ex);
            }
        }
    }
}
