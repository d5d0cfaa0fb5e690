/*
 * Lists the accounts under one account tree number, one page at a time. A search resets the pager
 * to the first page and reloads. ReloadAsync reads the page and size from PaginationState, asks
 * the account service for that page, and writes the rows and the total back. A boolean flag keeps
 * a second reload from starting while one is running.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.DisplayAccounts
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private AccountGridRow _selectedAccount;
        private readonly ERPServices _services;
        /// <summary>
        /// Tree number sent with every SearchAsync call; it decides which accounts are listed.
        /// </summary>
        private readonly string _accountTreeNumber;

        public PaginationState Pagination { get; }

        private bool _isAllowedToGetAccountData = true; // يبدأ مسموح

        private ObservableCollection<AccountGridRow> _accountRows = new ObservableCollection<AccountGridRow>();
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel(string accountTreeNumber)
        {
            _services = new ERPServices();
            _accountTreeNumber = accountTreeNumber;

            // ReloadAsync is handed to PaginationState, and each reload reads CurrentPage and
            // PageSize back from that same object.
            Pagination = new PaginationState(ReloadAsync);

            // The command is enabled only while the user has the ViewAccountTree permission.
            SearchAccountCommand = new RelayCommand(SearchAccountAsync, CanView);
        }

        public RelayCommand SearchAccountCommand { get; }

        public ObservableCollection<AccountGridRow> AccountRows
        {
            get { return _accountRows; }
            set { _accountRows = value; OnPropertyChange(); }
        }

        public AccountGridRow SelectedAccount
        {
            get { return _selectedAccount; }
            set { _selectedAccount = value; OnPropertyChange(); }
        }

        public bool IsAllowedToGetAccountData
        {
            get { return _isAllowedToGetAccountData; }
            set
            {
                _isAllowedToGetAccountData = value;
                OnPropertyChange();
            }
        }

        public async Task SearchAccountAsync()
        {
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }
        private async Task ReloadAsync()
        {
            // The flag is false while a request is running, so a second call returns at once
            // instead of overlapping it. Every exit below sets the flag back to true: invalid
            // reply, empty page, success and exception.
            if (!IsAllowedToGetAccountData)
                return;

            // NameOrNumber is always sent empty; only the tree number and the page change between
            // calls.
            var model = new FilterModel()
            {
                NameOrNumber = string.Empty, 
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize,
            };

            try
            {
                IsAllowedToGetAccountData = false;
                Core.Shared.Response<Core.Models.Pagination.PaginationModel<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Account.SearchAsync(_accountTreeNumber, model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetAccountData = true;
                    return;
                }
                // An empty page clears the grid and reports a total of 0. Otherwise the rows are
                // replaced and the server's Total goes to the pager.
                if (response.Model.Data.Count() < 1)
                {
                    AccountRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    AccountRows.Replace<AccountGridRow>(response.Model.Data.ToGrids());
                    Pagination.UpdateTotal(response.Model.Total);
                }
                IsAllowedToGetAccountData = true;

            }
            catch (Exception ex)
            {
                _services.LogError("DisplayAccounts / SearchAccountAsync", model, ex);
                IsAllowedToGetAccountData = true;
            }

        }

        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.ViewAccountTree);
        }
    }
}
