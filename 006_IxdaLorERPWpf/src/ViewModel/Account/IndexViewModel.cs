/*
 * A WPF view model for an accounting screen that works on one accounts-tree node at a time. It
 * lists that node's accounts page by page, creates or renames an account, lists one account's
 * movements between two dates with totals and a closing balance, and opens the report window for
 * the document behind a chosen movement. Every server call opens an app from
 * _services.InitializeAsync inside a using block. A response that is not valid goes to
 * DisplayMessage, and exceptions go to LogError. LoadAsync fills AccountsTreeNodes, and setting
 * SelectedAccountTree loads the first page of accounts. SelectedAccount and NameOfAccount then
 * decide whether a save creates or renames.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.AccountDetail;
using IxdaLor.ERP.Wpf.Extentions.AccountsTree;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountsTree;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using System.Windows;

namespace IxdaLor.ERP.Wpf.ViewModel.Account
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built in the constructor with ReloadAccountsAsync as its callback. That method reads
        /// CurrentPage and PageSize from it and writes back the total count through UpdateTotal.
        /// </summary>
        public PaginationState Pagination { get; }

        /// <summary>
        /// Guard that stops ReloadAccountsAsync from overlapping itself. That method sets it to
        /// false while a request runs and sets it back to true on the invalid, success and
        /// exception paths.
        /// </summary>
        private bool _isAllowedToGetAccountData = true;

        #region Variables
        private string _nameOfAccount;
        private ObservableCollection<AccountGridRow> _accountRows = [];
        private AccountGridRow _selectedAccount;
        /// <summary>
        /// Source of the permission checks in CanCreateOrEdit and CanView.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ERPServices _services;
        private string _searchNameOrNumber;
        private string accountName;
        private ObservableCollection<AccountDetailRow> _accountDetailRows = [];
        private AccountsTreeNode selectedAccountTree;
        /// <summary>
        /// The date range defaults to the current month, and ResetSearchDate puts these same values
        /// back.
        /// </summary>
        private DateTime _startDate = DateTimeHelper.FirstDayOfCurrentMonth;
        private DateTime _endDate = DateTimeHelper.LastDayOfCurrentMonth;
        private ObservableCollection<AccountsTreeNode> _accountsTreeNodes = [];
        /// <summary>
        /// Sent as the IsMoreThanZero flag of every account search filter.
        /// </summary>
        private bool _isMoreThanZero = true;
        private decimal _totalDebtor;
        private AccountDetailRow _selectedAccountDetail;
        private decimal _totalCreditor;
        private string _strAccountBalance;
        /// <summary>
        /// Set to false at the start of SaveAsync and set back to true in the finally blocks of
        /// CreateAsync and EditeAsync. It is therefore restored on early returns and on exceptions
        /// too.
        /// </summary>
        private bool _canExcute = true;
        #endregion

        #region Commands
        /// <summary>
        /// Runs through SafeSaveAsync and is enabled only when CanCreateOrEdit allows it.
        /// </summary>
        public RelayCommand SaveCommand { get; }
        public RelayCommand ClearCommand { get; }
        public RelayCommand SearchAccountCommand { get; }
        public RelayCommand SearchAccountDetailsCommand { get; }
        public RelayCommand GetOperationDetailsCommand { get; }
        #endregion

        #region Properties
        public decimal TotalDebtor
        {
            get => _totalDebtor;
            set
            {
                _totalDebtor = value;
                OnPropertyChange();
            }
        }

        public decimal TotalCreditor
        {
            get => _totalCreditor;
            set
            {
                _totalCreditor = value;
                OnPropertyChange();
            }
        }

        public string StrAccountBalance
        {
            get => _strAccountBalance;
            set
            {
                _strAccountBalance = value;
                OnPropertyChange();
            }
        }

        public string NameOfAccount
        {
            get => _nameOfAccount;
            set
            {
                _nameOfAccount = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<AccountGridRow> AccountRows
        {
            get => _accountRows;
            set
            {
                _accountRows = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// A non-null selection copies the row's name into NameOfAccount so it can be edited, while
        /// null clears that text. ClearAsync relies on this to reset the form, and SaveAsync relies
        /// on the null or non-null value to choose between creating and renaming.
        /// </summary>
        public AccountGridRow SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                _selectedAccount = value;
                OnPropertyChange();
                if (SelectedAccount != null)
                {
                    OnSelectedAccountChange();
                    return;
                }
                NameOfAccount = string.Empty;
            }
        }

        public ObservableCollection<AccountsTreeNode> AccountsTreeNodes
        {
            get { return _accountsTreeNodes; }
            set
            {
                _accountsTreeNodes = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// The discard starts the account fetch without awaiting it, so the setter returns before
        /// the rows arrive. For that reason OnSelectedAccountTreeChange has to catch its own
        /// exceptions.
        /// </summary>
        public AccountsTreeNode SelectedAccountTree
        {
            get => selectedAccountTree;
            set
            {
                selectedAccountTree = value;
                OnPropertyChange();
                if (SelectedAccountTree != null)
                {
                    _ = OnSelectedAccountTreeChange();
                }
            }
        }

        /// <summary>
        /// Raises a change notification on every write, so bindings see each time a reload starts
        /// and ends.
        /// </summary>
        public bool IsAllowedToGetAccountData
        {
            get { return _isAllowedToGetAccountData; }
            set { _isAllowedToGetAccountData = value; OnPropertyChange(); }
        }

        public string SearchNameOrNumber
        {
            get => _searchNameOrNumber;
            set
            {
                _searchNameOrNumber = value;
                OnPropertyChange();
            }
        }

        public bool IsMoreThanZero
        {
            get => _isMoreThanZero;
            set
            {
                _isMoreThanZero = value;
                OnPropertyChange();
            }
        }

        public string AccountName
        {
            get => accountName;
            set
            {
                accountName = value;
                OnPropertyChange();
            }
        }
        public ObservableCollection<AccountDetailRow> AccountDetailRows
        {
            get => _accountDetailRows;
            set
            {
                _accountDetailRows = value;
                OnPropertyChange();
            }
        }
        public AccountDetailRow SelectedAccountDetail
        {
            get => _selectedAccountDetail;
            set
            {
                _selectedAccountDetail = value;
                OnPropertyChange();
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange();
            }
        }
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChange();
            }
        }

        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;

                OnPropertyChange();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Each instance builds its own ERPServices around the given window. ClearCommand is always
        /// enabled, and GetOperationDetailsCommand is created without a can-execute predicate.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            Pagination = new PaginationState(ReloadAccountsAsync);

            SaveCommand = new(SafeSaveAsync, CanCreateOrEdit);
            ClearCommand = new(ClearAsync, () => true);
            SearchAccountCommand = new(SearchAccountAsync, CanView);
            SearchAccountDetailsCommand = new(SearchAccountDetailsAsync, CanView);
            GetOperationDetailsCommand = new(GetOperationDetailsAsync);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Fetches the whole accounts tree and converts it with ToTreeViewAsync. The existing
        /// AccountsTreeNodes instance is then refilled through Replace rather than reassigned, so
        /// the property itself never changes.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                // Declared before the using block so the result is still available after the app
                // is disposed.
                var response = default(Core.Shared.Response<ICollection<Core.Models.AccountingModels.AccountsTreeModels.OutputModel>>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.LoadAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var nodes = await response.Model.ToTreeViewAsync();
                AccountsTreeNodes.Replace(nodes);
            }
            catch (Exception exc)
            {
                _services.LogError("Account / LoadAsync ", null, exc);
            }
        }
        /// <summary>
        /// Passes SaveAsync through _services.SafeExcuteAsync rather than calling it directly.
        /// </summary>
        private async Task SafeSaveAsync() => await _services.SafeExcuteAsync(SaveAsync);
        /// <summary>
        /// With no selected account, the name creates a new account under the selected tree node;
        /// otherwise it renames the selected account. CanExcute turned off here is turned back on
        /// by the finally block of whichever method runs.
        /// </summary>
        public async Task SaveAsync()
        {
            CanExcute = false;
            if (SelectedAccount == null)
            {
                await CreateAsync();
                return;
            }

            await EditeAsync();
        }
        /// <summary>
        /// Needs a selected tree node, and without one shows a message and returns, with the
        /// finally block still restoring CanExcute. DisplayMessage runs before the validity check,
        /// so successful responses show a message as well. The new account is appended to the
        /// visible rows without a fresh search, and the form is then cleared.
        /// </summary>
        public async Task CreateAsync()
        {
            var model = new Core.Models.AccountingModels.AccountModels.InputModel();

            try
            {
                if (SelectedAccountTree == null)
                {
                    _services.DisplayMessage(Messages.SelectAccountsTree);
                    return;
                }

                model.AccountTreeId = SelectedAccountTree.Id;
                model.Name = NameOfAccount;
                var response = default(Core.Shared.Response<Core.Models.AccountingModels.AccountModels.OutputModel>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.CreateAsync(model);
                }

                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                var addedModel = response.Model;
                AccountRows.Add(new()
                {
                    Id = addedModel.Id,
                    Number = addedModel.Number,
                    Name = addedModel.Name,
                    Debtor = addedModel.Debtor,
                    Creditor = addedModel.Creditor,
                    Type = addedModel.Type
                });
                await ClearAsync();
            }
            catch (Exception exc)
            {
                _services.LogError("Account / CreateAsync ", model, exc);
            }
            finally
            {
                CanExcute = true;
            }


        }
        /// <summary>
        /// Depends on SelectedAccount being non-null, which SaveAsync guarantees before calling it.
        /// The model is built before the try block so LogError can include it.
        /// </summary>
        public async Task EditeAsync()
        {
            var model = new EditModel() { AccountId = SelectedAccount.Id, Name = NameOfAccount };

            try
            {
                var response = default(Core.Shared.Response<string>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.EditeAsync(model);
                }

                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                // The server returns the stored name as a string, and it is written into the
                // existing row in place. ClearAsync then deselects the row and empties the name
                // box.
                SelectedAccount.Name = response.Model;

                await ClearAsync();
            }
            catch (Exception exc)
            {
                _services.LogError("Account / EditAsync ", model, exc);
            }
            finally { CanExcute = true; }
        }
        /// <summary>
        /// A new search always restarts at page 1 before fetching. Without a selected tree node it
        /// shows a message instead.
        /// </summary>
        public async Task SearchAccountAsync()
        {
            if (SelectedAccountTree == null)
            {
                _services.DisplayMessage(Messages.SelectAccountsTree);
                return;
            }
            Pagination.ResetToFirstPage();
            await ReloadAccountsAsync();
        }
        /// <summary>
        /// Returns silently when no node is selected or a fetch is already running. For example, a
        /// second page change made while the first request is pending sees
        /// IsAllowedToGetAccountData as false and does nothing.
        /// </summary>
        private async Task ReloadAccountsAsync()
        {
            if (SelectedAccountTree == null) return;
            if (!IsAllowedToGetAccountData) return;

            var model = new Core.Models.AccountingModels.AccountModels.FilterModel()
            {
                NameOrNumber = SearchNameOrNumber,
                IsMoreThanZero = IsMoreThanZero,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };
            try
            {
                IsAllowedToGetAccountData = false;
                var response = default(Core.Shared.Response<PaginationModel<Core.Models.AccountingModels.AccountModels.OutputModel>>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.SearchAsync(SelectedAccountTree.Id, model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetAccountData = true;
                    return;
                }

                // An empty page clears the rows and sets the total to 0. Otherwise the rows are
                // replaced and the server's total is passed to Pagination.
                if (response.Model.Data.Count() < 1)
                {
                    AccountRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    AccountRows.Replace(response.Model.Data.ToGrids());
                    Pagination.UpdateTotal(response.Model.Total);
                }
                IsAllowedToGetAccountData = true;
            }
            catch (Exception exc)
            {
                _services.LogError("Account / SearchAccountAsync", model, exc);
                IsAllowedToGetAccountData = true;
            }
        }
        /// <summary>
        /// Needs a selected account. When DateTimeHelper.CompareDate returns true for the start and
        /// end dates, it shows a message and sends no request. On success it sets the statement
        /// title, fills the movement rows and recomputes the totals and the balance text.
        /// </summary>
        public async Task SearchAccountDetailsAsync()
        {
            if (SelectedAccount == null)
            {
                _services.DisplayMessage(Messages.SelectAccount);
                return;
            }

            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }

            var model = new Core.Models.AccountingModels.AccountDetailModels.FilterModel()
            {
                StartDate = StartDate,
                EndDate = EndDate
            };
            try
            {
                var response = default(Core.Shared.Response<ICollection<Core.Models.AccountingModels.AccountDetailModels.OutputModel>>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.GetAccountDetails(SelectedAccount.Id, model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                AccountName = Titles.AccountStatement + SelectedAccount.Name;

                AccountDetailRows.Replace(response.Model.ToGrids());
                // Sums over every returned row, so debits of 100 and 50 give a TotalDebtor of 150.
                TotalDebtor = AccountDetailRows.Sum(x => x.Debtor);
                TotalCreditor = AccountDetailRows.Sum(x => x.Creditor);
                // The rows come oldest first, so the last row's running balance is the balance at
                // the end of the range.
                StrAccountBalance = $"{TranslationSource.Instance["Balance"]}: {(AccountDetailRows.LastOrDefault()?.Balance ?? 0):N2}";
            }
            catch (Exception exc)
            {
                // The filter model is logged as context, and the totals and rows keep their
                // previous values.
                _services.LogError("Account / SearchAccountDetailAsync", model, exc);
            }
        }
        /// <summary>
        /// Runs fire-and-forget from the SelectedAccountTree setter, so its exceptions must be
        /// caught here. It does not check or set IsAllowedToGetAccountData, and its filter applies
        /// the current search text, as the later pages do.
        /// </summary>
        public async Task OnSelectedAccountTreeChange()
        {
            // Selecting a new node always starts again from page 1.
            Pagination.ResetToFirstPage();

            var model = new Core.Models.AccountingModels.AccountModels.FilterModel()
            { 
                NameOrNumber = SearchNameOrNumber,
                IsMoreThanZero = IsMoreThanZero,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };
            try
            {
                var response = default(Core.Shared.Response<PaginationModel<Core.Models.AccountingModels.AccountModels.OutputModel>>);
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.SearchAsync(SelectedAccountTree.Id, model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                AccountRows.Replace(response.Model.Data.ToGrids());
                Pagination.UpdateTotal(response.Model.Total);
            }
            catch (Exception exc)
            {
                // Logs the selected node itself as the context object.
                _services.LogError("Account / OnSelectedAccountTreeChange", SelectedAccountTree, exc);
            }

        }
        /// <summary>
        /// Reads SelectedAccount without a null check, which holds because the setter calls it only
        /// after its own null test.
        /// </summary>
        public void OnSelectedAccountChange()
        {
            NameOfAccount = SelectedAccount.Name;
        }
        /// <summary>
        /// Opens the report window for the document behind the selected movement, choosing the
        /// fetch from OperationType. When a fetch returns no model, no window opens and no message
        /// is shown. Operation types without a case also do nothing. Each window is created and
        /// shown while the app is still open inside the using block.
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
                    // When OperationNumber does not parse, number is left at 0 and the request is
                    // still sent with 0.
                    _ = int.TryParse(SelectedAccountDetail.OperationNumber, out var number);
                    switch (SelectedAccountDetail.OperationType)
                    {
                        case OperationType.SaleBill:
                        // Sale bills and sales returns both use the sales invoice lookup and the
                        // sales invoice report.
                        case OperationType.SALESRETURNIINVOICE:
                            var soResponse = await app.AccountTreeReport.GetSalesInvoiceAsync(number);
                            if (soResponse.Model == null) 
                                break;

                            new SalesInvoiceReport(soResponse.Model).Show();
                            break;
                        case OperationType.PurchaseBill:
                            var piResponse = await app.AccountTreeReport.GetPurchaseWithDetailsByNumber(number);
                            if (piResponse.Model == null)
                                break;

                            new PurchasInvoiceReport(piResponse.Model).Show();
                            break;

                        case OperationType.RecoveredPurchase:
                            var rpiResponse = await app.AccountTreeReport.GetRecoveredPurchaseWithDetailsByNumber(number);
                            if (rpiResponse.Model == null)
                                break;

                            new RecoveredPurchaseReport(rpiResponse.Model).Show();
                            break;

                        case OperationType.RecoveredSale:
                            var rsiResponse = await app.AccountTreeReport.GetRecoveredSalesInvoiceAsync(number);
                            if (rsiResponse.Model == null)
                                break;

                            new RecoveredSaleReport(rsiResponse.Model).Show();
                            break;

                        case OperationType.ReceiptVoucher:
                            // VoucherType.Receive here and VoucherType.Exchange in the next case
                            // pick which voucher kind is looked up, and both open a VoucherReport.
                            var rvResponse = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Receive, number);
                            if (rvResponse.Model == null)
                                break;

                            new VoucherReport(rvResponse.Model).Show();
                            break;

                        case OperationType.ExchangeVoucher:
                            var pvResponse = await app.AccountTreeReport.GetVoucherAsync(VoucherType.Exchange, number);
                            if (pvResponse.Model == null)
                                break;

                            new VoucherReport(pvResponse.Model).Show();
                            break;


                    }
                }
            }

            catch (Exception exc)
            {
                _services.LogError("Account / SearchAccountDetailAsync", null, exc);
            }


        }
        /// <summary>
        /// Setting SelectedAccount to null also empties NameOfAccount through its setter, so the
        /// next save creates a new account. Awaiting Task.CompletedTask only gives the method the
        /// Task shape that ClearCommand needs.
        /// </summary>
        private async Task ClearAsync()
        {
            NameOfAccount = string.Empty;
            SelectedAccount = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised for StartDate or
        /// EndDate.
        /// </summary>
        public void ResetSearchDate()
        {
            _startDate = DateTimeHelper.FirstDayOfCurrentMonth;
            _endDate = DateTimeHelper.LastDayOfCurrentMonth;
        }

        /// <summary>
        /// Needs either UpdateAccount or CreateAccount permission. With no node selected it returns
        /// true, and CreateAsync then shows the select-tree message. A node whose Number starts
        /// with "5" disables saving, so "5102" is blocked while "1203" is allowed.
        /// </summary>
        private bool CanCreateOrEdit()
        {
            if (!_currentUser.HasPermission(Core.EnumPermission.UpdateAccount) && !_currentUser.HasPermission(Core.EnumPermission.CreateAccount)) return false;
            if (SelectedAccountTree == null) return true;

            return !SelectedAccountTree.Number.StartsWith("5");
        }
       
        /// <summary>
        /// Enables both search commands only for users who hold ViewAccount.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(Core.EnumPermission.ViewAccount);
        #endregion
    }
}
