/*
 * Backs a marketer list screen. It holds the filter inputs, a grid of MarketerGridRow items, the
 * selected row and a PaginationState, and fetches data through ERPServices. LoadAsync pulls an
 * unfiltered page. SearchAsync runs ReloadAsync, which is also the callback given to
 * PaginationState, and ReloadAsync builds a FilterModel from the filter properties and the current
 * page. Each request opens a service app in a using block, shows the message of an invalid
 * response and logs exceptions. Commands are gated by the current user's permissions.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Extentions.Marketers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Wpf.Controls.Pagination;

namespace IxdaLor.ERP.Wpf.ViewModel.Marketers;

public class IndexViewModel : NotifyPropertyChanged
{
    private readonly ERPServices _services;
    /// <summary>
    /// Taken from the shared WpfCurrentUser at construction; CanView and CanDelete query it again
    /// on every call.
    /// </summary>
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    public PaginationState Pagination { get; }

    private ObservableCollection<MarketerGridRow> _marketersRows = new();
    private MarketerGridRow? _selectedMarketer;
    private bool _isEditEnable;
    private string _name;
    private int _number;
    private string _phoneNumber;
    /// <summary>
    /// Starts true and ClearAsync resets it to true, so a fresh screen and a cleared one send the
    /// same filter value.
    /// </summary>
    private bool _isCompletedData = true;
    /// <summary>
    /// Guards against overlapping ReloadAsync requests: it is cleared while a request runs and set
    /// back to true on every exit path after that.
    /// </summary>
    private bool _isAllowedToGetData = true;


    public IndexViewModel()
    {
        _services = new ERPServices();
        // ReloadAsync is handed to PaginationState as a callback, and ReloadAsync in turn reads
        // CurrentPage and PageSize back from it.
        Pagination = new PaginationState(ReloadAsync);

        SearchCommand = new RelayCommand(SearchAsync, CanView);
        ClearCommand = new RelayCommand(ClearAsync, CanView);
        // CanDelete needs both the delete permission and a selected row.
        DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
    }

    #region "Commands"
    public RelayCommand SearchCommand { get; }
    public RelayCommand ClearCommand { get; }
    public RelayCommand DeleteCommand { get; }
    #endregion
    #region "Properties"
    public ObservableCollection<MarketerGridRow> MarketersRows
    {
        get => _marketersRows;
        set
        {
            _marketersRows = value;
            OnPropertyChange(this);
        }
    } 
    public MarketerGridRow? SelectedMarketer
    {
        get { return _selectedMarketer; }
        set
        {
            _selectedMarketer = value;
            OnPropertyChange(this);
            // Editing is enabled exactly when a row is selected; setting null disables it.
            IsEditEnable = SelectedMarketer is not null;
        }
    }

    public bool IsEditEnable
    {
        get => _isEditEnable;
        set
        {
            _isEditEnable = value;
            OnPropertyChange(this);
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this);
        }
    }   
    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange(this);
        }
    }
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            _phoneNumber = value;
            OnPropertyChange(this);
        }
    } 
    public bool IsCompletedData
    {
        get => _isCompletedData;
        set
        {
            _isCompletedData = value;
            OnPropertyChange(this);
        }
    }
    public bool IsAllowedToGetData
    {
        get => _isAllowedToGetData;
        set
        {
            _isAllowedToGetData = value;
            OnPropertyChange(this);
        }
    }
    #endregion

    public async Task LoadAsync()
    {
        try
        {
            Response<PaginationModel<OutputModel>> response;
            using (var app = await _services.InitializeAsync())
            {
                // No filter model is passed here, and unlike ReloadAsync, neither
                // IsAllowedToGetData nor CanView is checked.
                response = await app.Marketers.IndexAsync();
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            MarketersRows.Replace(response.Model.Data.ToGrids());
            Pagination.UpdateTotal(response.Model.Total);

        }
        catch (Exception e)
        {
            _services.LogError("Marketer / IndexViewModel / LoadAsync ", null, e);
        }
    }

    public async Task SearchAsync()
    {
        // A new search always starts at the first page, whatever page was showing before.
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        // Returns without a request while another request is running or the user lacks
        // Marketer_Index; neither return changes the guard.
        if (!IsAllowedToGetData)
            return;
        if (!CanView())
            return;
        var model = new FilterModel
        {
            Name = Name,
            Number = Number,
            PhoneNumber = PhoneNumber,
            IsCompletedData = IsCompletedData,

            CurrentPage = Pagination.CurrentPage,
            PageSize = Pagination.PageSize,
        };

        try
        {
            IsAllowedToGetData = false;
            Response<PaginationModel<OutputModel>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.Marketers.IndexAsync(model);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                IsAllowedToGetData = true;
                return;
            }

            // An empty page clears the grid and sets the total to 0 instead of using the reported
            // Total, e.g. 0 rows with Total 40 still shows a total of 0.
            if (response.Model.Data.Count() < 1)
            {
                MarketersRows.Clear();
                Pagination.UpdateTotal(0);
            }
            else
            {
                MarketersRows.Replace(response.Model.Data.ToGrids());
                Pagination.UpdateTotal(response.Model.Total);
            }

            IsAllowedToGetData = true;

        }
        catch (Exception e)
        {
            // The filter model is logged with the error, and the guard is reopened so later
            // searches are not blocked.
            _services.LogError("Marketer / IndexViewModel / SearchAsync", model, e);
            IsAllowedToGetData = true;
        }
    }

    private async Task DeleteAsync()
    {
        // Nothing is sent unless the user confirms.
        if (!_services.Confirm(Messages.ConfirmDelete))
            return;

        try
        {
            Response response;
            using (var app = await _services.InitializeAsync())
            {
                // SelectedMarketer is read directly because the command's CanDelete guard requires
                // a selection.
                response = await app.Marketers.DeleteAsync(SelectedMarketer.Id);
            }
            // The message is shown for both outcomes; the row leaves the grid only on a valid
            // response, and the page is not fetched again.
            _services.DisplayMessage(response);
            if (!response.IsValid)
                return;

            MarketersRows.Remove(SelectedMarketer);
        }
        catch (Exception e)
        {
            _services.LogError("Marketer / IndexViewModel / DeleteAsync", null, e);
        }
    }

    private async Task ClearAsync()
    {
        // Filters return to their initial values (Number to 0, IsCompletedData to true) before an
        // unfiltered load from the first page.
        Name = null;
        Number = 0;
        PhoneNumber = null;
        IsCompletedData = true;

        Pagination.ResetToFirstPage();
        await LoadAsync();
    }

    private bool CanView()
    {
        // The Marketer_Index permission gates search, clear and the filtered reload.
        return _currentUser.HasPermission(EnumPermission.Marketer_Index);
    }

    private bool CanDelete()
    {
        return _currentUser.HasPermission(EnumPermission.Marketer_Delete) && SelectedMarketer != null;
    }
}
