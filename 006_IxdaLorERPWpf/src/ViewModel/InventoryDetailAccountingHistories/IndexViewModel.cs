/*
 * Drives a paged, filtered list of inventory detail accounting history rows. LoadAsync fetches an
 * unfiltered result set. SearchAsync, ClearAsync and the pagination state all lead into
 * ReloadAsync, which builds a FilterModel from the date range, user name and current page, then
 * replaces the bound rows. IsAllowedToGetData acts as a busy flag so that only one ReloadAsync
 * call talks to the service at a time, and every exit path of that method sets it back to true.
 * The total returned by the service is pushed into Pagination after each successful fetch.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Helpers.Date;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryDetailAccountingHistories;

public class IndexViewModel : NotifyPropertyChanged
{
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private readonly ERPServices _services;

    /// <summary>
    /// Starts true so the first reload may run; ReloadAsync clears it while a request is in flight.
    /// </summary>
    private bool _isAllowedToGetData = true;
    private DateTime? _startDate;
    private DateTime? _endDate;
    private string _userName;
    /// <summary>
    /// Created empty up front because the load methods call Replace and Clear on this collection
    /// rather than assigning a new one.
    /// </summary>
    private ObservableCollection<OutputModelGridRow> _userLogRows = new();

    public PaginationState Pagination { get; }

    public IndexViewModel()
    {
        _services = new ERPServices();
        
        // ReloadAsync is the delegate PaginationState is built with, so the pagination state can
        // trigger the same filtered reload that a search uses.
        Pagination = new PaginationState(ReloadAsync);
        
        // Search is enabled only for users with the Inventory116 permission, while Clear is always
        // enabled.
        SearchCommand = new RelayCommand(SearchAsync, CanView);
        ClearCommand = new RelayCommand(ClearAsync, () => true);
    }

    public RelayCommand SearchCommand { get; }
    public RelayCommand ClearCommand { get; }

    public ObservableCollection<OutputModelGridRow> UserLogRows
    {
        get => _userLogRows;
        set
        {
            _userLogRows = value;
            OnPropertyChange();
        }
    }


    public DateTime? StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            OnPropertyChange();
        }
    }


    public DateTime? EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            OnPropertyChange();
        }
    }

    public string UserName
    {
        get => _userName;
        set
        {
            _userName = value;
            OnPropertyChange();
        }
    }

    public bool IsAllowedToGetData
    {
        get => _isAllowedToGetData;
        set
        {
            _isAllowedToGetData = value;
            OnPropertyChange();
        }
    }

    public async Task LoadAsync()
    {
        // Unlike ReloadAsync, this sends no filter and ignores the IsAllowedToGetData guard; the
        // using block releases the app scope before the response is examined.
        try
        {
            Response<PaginationModel<OutputModel>> response;

            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.InventoryDetailAccountingHistories.IndexAsync();
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            UserLogRows.Replace(response.Model.Data.ToGrid());
            
            Pagination.UpdateTotal(response.Model.Total);
        }
        catch (Exception ex)
        {
            _services.LogError("InventoryDetailAccountingHistories / LoadAsync", null, ex);
        }
    }

    public async Task SearchAsync()
    {
        // If DateTimeHelper.CompareDate returns true for the chosen start and end dates, a message
        // is shown and neither the page nor the rows change.
        if (DateTimeHelper.CompareDate(StartDate, EndDate))
        {
            _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
            return;
        }

        // A new search goes back to page one before reloading, so the filtered results are shown
        // from their first page.
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        // Returns silently while another reload is still running, so overlapping calls from the
        // commands and the pagination state do not stack requests.
        if (!IsAllowedToGetData)
        {
            return;
        }

        // The filter is read before the busy flag is set, capturing the page number and size that
        // are current when the call starts.
        var model = new FilterModel
        {
            StartDate = StartDate,
            EndDate = EndDate,
            UserName = UserName,
            CurrentPage = Pagination.CurrentPage,
            PageSize = Pagination.PageSize
        };

        try
        {
            IsAllowedToGetData = false;

            Response<PaginationModel<OutputModel>> response;
            
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.InventoryDetailAccountingHistories.SearchAsync(model);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                IsAllowedToGetData = true;
                return;
            }

            // An empty page clears the grid and sets the total to 0 instead of using the returned
            // Total; otherwise, with for example Total 57 and page size 20, pagination receives 57
            // and the grid shows the rows of the requested page.
            if (response.Model.Data.Count() < 1)
            {
                UserLogRows.Clear();
                Pagination.UpdateTotal(0);
            }
            else
            {
                UserLogRows.Replace(response.Model.Data.ToGrid());
                Pagination.UpdateTotal(response.Model.Total);
            }

            IsAllowedToGetData = true;
        }
        catch (Exception ex)
        {
            _services.LogError("InventoryDetailAccountingHistories / SearchAsync", null, ex);
            // The flag is restored here as well, otherwise one failed request would leave every
            // later search, clear and page change returning early.
            IsAllowedToGetData = true;
        }
    }

    private async Task ClearAsync()
    {
        StartDate = null;
        EndDate = null;
        UserName = string.Empty;

        // A cleared filter starts again from page one, like a new search.
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    private bool CanView()
    {
        return _currentUser.HasPermission(EnumPermission.Inventory116);
    }
}
