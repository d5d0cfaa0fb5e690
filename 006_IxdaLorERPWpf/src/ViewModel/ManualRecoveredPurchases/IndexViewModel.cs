/*
 * Browses manual recovered purchases and their detail lines. LoadAsync fills the header list, and
 * SearchAsync refetches it with a FilterModel built from Number, the date range and the department
 * filter. Selecting a header starts LoadSelectedDetailsAsync through the property setter, and
 * clearing the selection empties DetailRows. Each query opens a short-lived app through
 * ERPServices, shows the response's messages when it is invalid, and replaces collection contents
 * instead of assigning new collections. Search and clear-search are enabled only for users with
 * the view permission.
 */
using Microsoft.Win32;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;

public class IndexViewModel : NotifyPropertyChanged
{
    private readonly ERPServices _services;
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    public DepartmentFilterContext DepartmentFilter { get; }
    public RelayCommand SearchCommand { get; }
    public RelayCommand ClearSearchCommand { get; }
    
    /// <summary>
    /// CanEdit is recomputed from the current user's permissions on every read and does not raise a
    /// change notification.
    /// </summary>
    public bool CanEdit => _currentUser.HasPermission(Core.EnumPermission.UpdateManualRecoveredPurchase);
    private ObservableCollection<OutputModel> _manualRecoveredPurchaseRows = new();
    public ObservableCollection<OutputModel> ManualRecoveredPurchaseRows
    {
        get => _manualRecoveredPurchaseRows;
        set
        {
            _manualRecoveredPurchaseRows = value; OnPropertyChange();
        }
    }

    private OutputModel? _selectedManualRecoveredPurchase;
    public OutputModel? SelectedManualRecoveredPurchase
    {
        get => _selectedManualRecoveredPurchase;
        set
        {
            _selectedManualRecoveredPurchase = value; 
            OnPropertyChange();
            if(SelectedManualRecoveredPurchase != null )
            {
                // The detail load is not awaited, so the setter returns before DetailRows is
                // filled. LoadSelectedDetailsAsync catches its own exceptions.
                LoadSelectedDetailsAsync().GetAwaiter();
                return;
            }
            // Reaching this line means the selection is null, so the previous purchase's detail
            // lines are removed.
            DetailRows.Clear();
        }
    }

    private ObservableCollection<DetailOutputModel> _detailRows = new();
    public ObservableCollection<DetailOutputModel> DetailRows { get => _detailRows; set { _detailRows = value; OnPropertyChange(); } }
    

    private int _number = 0;
    public int Number { 
        get => _number; 
        set
        {
            _number = value; 
            OnPropertyChange();
        }
    }

    private DateTime _startDate = DateTime.Now;
    public DateTime StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value; OnPropertyChange();
        }
    }


    private DateTime _endDate = DateTime.Now;
    public DateTime EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value; OnPropertyChange();
        }
    }
     
    public IndexViewModel()
    {
        _services = new ();
        DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
        // The department filter starts loading while the view model is being built, before
        // LoadAsync is called.
        DepartmentFilter.LoadAsync();
        SearchCommand = new RelayCommand(SearchAsync, CanView);
        ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);

    }
    public async Task LoadAsync()
    {
        try
        {
            Response<IEnumerable<OutputModel>> result = default;
            using (var app = await _services.InitializeAsync())
            {
                result = await app.ManualRecoveredPurchases.IndexAsync();
            }
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            // The selected id is captured before the list is replaced so the selection can be
            // restored by Id. For example, if the row with id X is still present, selecting it
            // again reloads its details. If it is gone, FirstOrDefault returns null and the setter
            // clears DetailRows.
            var selectedId = SelectedManualRecoveredPurchase?.Id;
            ManualRecoveredPurchaseRows.Replace(result.Model!);
            if (selectedId != null)
            {
                SelectedManualRecoveredPurchase = ManualRecoveredPurchaseRows.FirstOrDefault(r => r.Id == selectedId.Value);
            }
        }
        catch (Exception ex)
        {
            _services.LogError("ManualRecoveredPurchases / IndexViewModel / LoadAsync ", null, ex);
        }

        
    }

   
    private async Task SearchAsync()
    {
        // The search is refused with a message whenever DateTimeHelper.CompareDate returns true
        // for the start and end dates.
        if (DateTimeHelper.CompareDate(StartDate, EndDate))
        {
            _services.DisplayMessage(StartDateMustGreatherThanEndDate);
            return;
        }
        var model = new FilterModel()
        {
            Number = Number,
            StartDate = StartDate,
            EndDate = EndDate,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments,
        };
     
        try
        {
           
            Response<IEnumerable<OutputModel>> result = default;
            using (var app = await _services.InitializeAsync())
            {
               
                result = await app.ManualRecoveredPurchases.IndexAsync(model);
                
            }
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);

                return;
            }
            // An empty result clears the list instead of leaving the earlier rows showing, and
            // tells the user nothing was found.
            if (result.Model.Count() == 0)
            { 
                _services.DisplayMessage(NoResultFound);
                ManualRecoveredPurchaseRows.Clear();

                return;
            }
            ManualRecoveredPurchaseRows.Replace(result.Model);
        }
        catch (Exception ex)
        {
            
            _services.LogError("ManualRecoveredPurchases / IndexViewModel / SearchAsync ", null, ex);
        }
    }
   
    public async Task LoadSelectedDetailsAsync()
    {

        try
        {
           
            Response<IEnumerable<DetailOutputModel>> result = default;
            using (var app = await _services.InitializeAsync())
            {
                
                // The Id is read from the current selection when this runs, which is just after
                // the setter assigns it.
                result = await app.ManualRecoveredPurchases.GetDetailsAsync(SelectedManualRecoveredPurchase.Id);
            }
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            DetailRows.Replace(result.Model!);

        }
        catch (Exception ex)
        {

            _services.LogError("ManualRecoveredPurchases / IndexViewModel / LoadSelectedDetailsAsync ", SelectedManualRecoveredPurchase, ex);
        }
    }

 
    /// <summary>
    /// The number and both dates are reset, and then a new search runs at once with those values.
    /// The department filter is left as it is.
    /// </summary>
    private async Task ClearSearchAsync()
    {

        Number = 0;
        StartDate = DateTime.Now;
        EndDate = DateTime.Now;
        await SearchAsync();
    }
    private bool CanView()
    {
        return _currentUser.HasPermission(Core.EnumPermission.ViewManualRecoveredPurchase);
    }


}
