/*
 * Backs a paged, filtered list of user log entries. LoadAsync shows an unfiltered first page.
 * SearchAsync checks the date range, goes back to page one and calls ReloadAsync. ReloadAsync
 * builds a FilterModel from the filter properties, the pagination state and the department filter.
 * PaginationState is given ReloadAsync, so page changes reload with the current filters.
 * IsAllowedToGetData serves as a busy flag: ReloadAsync returns at once while it is false, clears
 * it during the request and sets it again on every exit path.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.UserLogs;

public class IndexViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
    private readonly IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;
    private System.DateTime? _startDate;
    private System.DateTime? _endDate;
    private string _userName;
    private IxdaLor.ERP.Core.Models.Enums.UserLogs.LogProcessType _selectedProcessType;

    public IxdaLor.ERP.Wpf.Controls.Pagination.PaginationState Pagination { get; }

    private readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = IxdaLor.ERP.Wpf.Service.WpfCurrentUser.Shared;
    private bool _isAllowedToGetData = true;
    private System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Models.UserLogs.OutputModel> _userLogRows = new System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Models.UserLogs.OutputModel>();

    public IndexViewModel()
    {
        // Unlike the user form, these services are created without a window.
        _services = new IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices();
        DepartmentFilter = new IxdaLor.ERP.Wpf.ViewModel.Shared.DepartmentFilterContext(_currentUser, _services);
        // Started without await, so the constructor returns before department data is loaded; a
        // reload run before then uses whatever GetEffectiveDepartmentId returns at that moment.
        DepartmentFilter.LoadAsync();
        // Pagination calls back into ReloadAsync, so moving between pages reruns the search with
        // the current filters.
        Pagination = new IxdaLor.ERP.Wpf.Controls.Pagination.PaginationState(new System.Func<System.Threading.Tasks.Task>(ReloadAsync));
        // Search needs ViewUserLogs permission; Clear is always enabled and reloads through
        // ReloadAsync.
        SearchCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(SearchAsync), new System.Func<bool>(CanView));
        ClearCommand = new TalroNex.MVVM.ViewModel.RelayCommand(new System.Func<System.Threading.Tasks.Task>(ClearAsync), new System.Func<bool>(() => true));
    }

    public IxdaLor.ERP.Wpf.ViewModel.Shared.DepartmentFilterContext DepartmentFilter { get; }
    public TalroNex.MVVM.ViewModel.RelayCommand SearchCommand { get; }

    public TalroNex.MVVM.ViewModel.RelayCommand ClearCommand { get; }

    public System.Collections.ObjectModel.ObservableCollection<IxdaLor.ERP.Core.Models.UserLogs.OutputModel> UserLogRows
    {
        get => _userLogRows;
        set
        {
            _userLogRows = value;
            OnPropertyChange(this, "UserLogRows");
        }
    }

    public System.DateTime? StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            OnPropertyChange(this, "StartDate");
        }
    }

    public System.DateTime? EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            OnPropertyChange(this, "EndDate");
        }
    }

    public string UserName
    {
        get => _userName;
        set
        {
            _userName = value;
            OnPropertyChange(this, "UserName");
        }
    }

    public IxdaLor.ERP.Core.Models.Enums.UserLogs.LogProcessType SelectedProcessType
    {
        get => _selectedProcessType;
        set
        {
            _selectedProcessType = value;
            OnPropertyChange(this, "SelectedProcessType");
        }
    }

    /// <summary>
    /// Public with change notification, so views can bind to it while a reload is running.
    /// </summary>
    public bool IsAllowedToGetData
    {
        get => _isAllowedToGetData;
        set
        {
            _isAllowedToGetData = value;
            OnPropertyChange(this, "IsAllowedToGetData");
        }
    }

    /// <summary>
    /// Unfiltered first page. It ignores IsAllowedToGetData and all filters, so it can be used
    /// to show the default view.
    /// </summary>
    public async System.Threading.Tasks.Task LoadAsync()
    {
        try
        {
            IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<IxdaLor.ERP.Core.Models.UserLogs.OutputModel>> response;
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                response = await app.UserLogs.IndexAsync();
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions.Replace(UserLogRows, response.Model.Data);
            Pagination.UpdateTotal(response.Model.Total);
        }
        catch (System.Exception exception)
        {
            _services.LogError("UserLog / LoadAsync", null, exception);
        }
    }

    public async System.Threading.Tasks.Task SearchAsync()
    {
        // When DateTimeHelper.CompareDate reports the pair as invalid, a message is shown and no
        // request is made.
        if (IxdaLor.ERP.Wpf.Helpers.Date.DateTimeHelper.CompareDate(StartDate, EndDate))
        {
            _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.StartDateMustGreatherThanEndDate);
            return;
        }

        // Going back to page one keeps an old page number from outliving a new filter, for example
        // page 5 when the new result has only 2 pages.
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    private async System.Threading.Tasks.Task ReloadAsync()
    {
        // A call made while another reload is running is dropped, not queued, so a page click
        // during a search has no effect.
        if (!IsAllowedToGetData)
        {
            return;
        }

        // The filter is built from the current property values before the busy flag is cleared;
        // the department comes from DepartmentFilter.
        IxdaLor.ERP.Core.Models.UserLogs.FilterModel model = new IxdaLor.ERP.Core.Models.UserLogs.FilterModel
        {
            StartDate = StartDate,
            EndDate = EndDate,
            UserName = UserName,
            ProcessType = SelectedProcessType,
            CurrentPage = Pagination.CurrentPage,
            PageSize = Pagination.PageSize,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
        };

        try
        {
            IsAllowedToGetData = false;
            IxdaLor.ERP.Core.Shared.Response<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<IxdaLor.ERP.Core.Models.UserLogs.OutputModel>> response;
            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false))
            {
                response = await app.UserLogs.SearchAsync(model);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                IsAllowedToGetData = true;
                return;
            }

            // An empty page clears the grid and forces the total to 0, whatever Total the response
            // reports.
            if (System.Linq.Enumerable.Count(response.Model.Data) < 1)
            {
                UserLogRows.Clear();
                Pagination.UpdateTotal(0);
            }
            else
            {
                IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions.Replace(UserLogRows, response.Model.Data);
                Pagination.UpdateTotal(response.Model.Total);
            }

            IsAllowedToGetData = true;
        }
        catch (System.Exception exception)
        {
            _services.LogError("UserLog / SearchAsync", null, exception);
            // The busy flag is restored here as well; without this, one exception would block
            // every later reload.
            IsAllowedToGetData = true;
        }
    }

    /// <summary>
    /// Resets the text, date and process-type filters and returns to page one, then reloads. The
    /// department filter is not reset. Unlike LoadAsync, this goes through ReloadAsync, so the busy
    /// flag and the department filter still apply.
    /// </summary>
    private async System.Threading.Tasks.Task ClearAsync()
    {
        StartDate = null;
        EndDate = null;
        UserName = string.Empty;
        SelectedProcessType = default;
        Pagination.ResetToFirstPage();
        await ReloadAsync();
    }

    /// <summary>
    /// Enables SearchCommand only for users with ViewUserLogs permission.
    /// </summary>
    private bool CanView()
    {
        return _currentUser.HasPermission(IxdaLor.ERP.Core.EnumPermission.ViewUserLogs);
    }
}
