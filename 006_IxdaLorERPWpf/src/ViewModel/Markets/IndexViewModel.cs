/*
 * Drives the market list screen. It fetches pages of markets from the server, turns them into
 * MarketGridRow items for the grid, and lets the user filter, page, clear and delete. ReloadAsync
 * reads the filter fields Name, Number, PhoneNumber and IsCompletedData, and PaginationState also
 * calls it when the page changes. IsAllowedToGetData blocks a reload while another is running.
 * Permissions on the current user decide whether viewing and deleting are enabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.Markets;
using IxdaLor.ERP.Wpf.Extentions.SharedExtensions;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Markets
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<MarketGridRow> _marketRows = new ObservableCollection<MarketGridRow>();
        private MarketGridRow _selectedMarket;
        private bool _isEditEnable;
        private string _name;
        private int _number;
        private string _phoneNumber;
        private bool _isCompletedData = true;
        /// <summary>
        /// ReloadAsync turns this off for the length of a request and back on at every exit,
        /// whether the response is valid or invalid or an exception occurs. A reload started in the
        /// meantime returns at once.
        /// </summary>
        private bool _isAllowedToGetData = true;
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData; set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(nameof(IsAllowedToGetData));
            }
        }

        public PaginationState Pagination { get; }

        public IndexViewModel()
        {
            _services = new ERPServices();
            // Pagination calls ReloadAsync itself, so changing page re-runs the query with the
            // current filter and the new page.
            Pagination = new PaginationState(ReloadAsync);

            // Search and Clear need the view permission. Delete needs the delete permission.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearCommand = new RelayCommand(ClearAsync, CanView);
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
        }

        public RelayCommand SearchCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand ClearCommand { get; }

        public ObservableCollection<MarketGridRow> MarketRows
        {
            get => _marketRows;
            set
            {
                _marketRows = value;
                OnPropertyChange(nameof(MarketRows));
            }
        }

        public MarketGridRow SelectedMarket
        {
            get => _selectedMarket;
            set
            {
                _selectedMarket = value;
                OnPropertyChange(nameof(SelectedMarket));
                IsEditEnable = SelectedMarket != null; // Only enable if an item is selected
            }
        }

        public bool IsEditEnable
        {
            get => _isEditEnable;
            set
            {
                _isEditEnable = value;
                OnPropertyChange(nameof(IsEditEnable));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(nameof(Name));
            }
        }


        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(nameof(Number));
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChange(nameof(PhoneNumber));
            }
        }

        public bool IsCompletedData
        {
            get => _isCompletedData;
            set
            {
                _isCompletedData = value;
                OnPropertyChange(nameof(IsCompletedData));
            }
        }

        /// <summary>
        /// Fetches without a filter and without the IsAllowedToGetData or CanView checks that
        /// ReloadAsync makes. ClearAsync calls it after resetting the filters.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<PaginationModel<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    // first time we load all data without any filter
                    response = await app.Markets.IndexAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                MarketRows.Replace(response.Model.Data.ToGrids());
                Pagination.UpdateTotal(response.Model.Total);
            }
            catch (Exception e)
            {
                _services.LogError("Market / IndexViewModel / LoadAsync", null, e);
            }
        }

        /// <summary>
        /// A new search always starts at page one. For example, if the user is on page 3 and
        /// searches with a new Name, page 1 is requested.
        /// </summary>
        public async Task SearchAsync()
        {
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }

        private async Task ReloadAsync()
        {
            if (!IsAllowedToGetData)
            {
                return;
            }

            if (!CanView())
            {
                return;
            }

            // Built before the try so the catch can log it along with the error.
            var model = new FilterModel()
            {
                Name = Name,
                Number = Number,
                PhoneNumber = PhoneNumber,
                IsCompletedData = IsCompletedData,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };

            try
            {
                IsAllowedToGetData = false;
                Response<PaginationModel<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.IndexAsync(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetData = true;
                    return;
                }

                // An empty result clears the grid and sets the total to 0 instead of using the
                // server's Total.
                if (response.Model.Data.Count() < 1)
                {
                    MarketRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    MarketRows.Replace(response.Model.Data.ToGrids());
                    Pagination.UpdateTotal(response.Model.Total);
                }
                IsAllowedToGetData = true;
            }
            catch (Exception e)
            {
                _services.LogError("Market / IndexViewModel / SearchAsync", model, e);
                IsAllowedToGetData = true;
            }
        }

        /// <summary>
        /// Asks for confirmation first. On a valid delete the row is removed from MarketRows
        /// locally, without reloading the list or changing the pagination total.
        /// </summary>
        private async Task DeleteAsync()
        {
            if (!_services.Confirm(Messages.ConfirmDelete))
            {
                return;
            }

            try
            {
                Response response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Markets.DeleteAsync(SelectedMarket.Id);
                }

                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                

                MarketRows.Remove(SelectedMarket);
            }
            catch (Exception e)
            {
                _services.LogError("Market / IndexViewModel / DeleteAsync", SelectedMarket, e);
            }
        }

        /// <summary>
        /// Resets the filters to their defaults and returns to page one, then reloads through
        /// LoadAsync, which sends no filter.
        /// </summary>
        private async Task ClearAsync()
        {
            Name = null;
            Number = 0;
            PhoneNumber = null;
            IsCompletedData = true;
            Pagination.ResetToFirstPage();
            await LoadAsync();
        }

        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.Market_View);
        }

        public bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.Market_Delete);
        }
    }

    /// <summary>
    /// Row shape for the grid. StrClassification and StrIsCompletedData give display text for the
    /// enum and bool columns through the DisplayName and Translate extensions.
    /// </summary>
    public class MarketGridRow
    {
        public Guid Id { get; set; }

        public int Number { get; set; }

        public string Name { get; set; }

        public string OwnerName { get; set; }

        public MarketClassification Classification { get; set; }

        public string StrClassification => Classification.DisplayName();

        public string PhoneNumber { get; set; }

        public bool IsCompletedData { get; set; }

        public string StrIsCompletedData => IsCompletedData.Translate();
    }
}
