/*
 * Lists saved item damages in the Fixed state for the department chosen through DepartmentFilter
 * and shows the detail rows of the selected damage. SearchCommand sends a filter built from the
 * department context and replaces the list. Selecting a row in that list fetches its details into
 * a second grid. Both commands need the ViewItemDamage permission.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.ItemDamageDetails;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System.Collections.ObjectModel;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemDamages;

public class IndexViewModel : NotifyPropertyChanged
{
    #region Properties

    //================================= Operation Property

    private ERPServices _services;

    //================================= Public Property

    private ItemDamageGridRow _itemDamageSelectedRow;

    //================================= Collection Property
    
    private ObservableCollection<ItemDamageGridRow> _itemDamageGridRows = new();
    
    private ObservableCollection<ItemDamageDetailGridRow> _itemDamageDetailGridRows = new();

    public IndexViewModel(IWindow window)
    {
        _services = new ERPServices(window);

        // _currentUser has a field initializer, so it is already set when the department context
        // receives it. LoadAsync is started without being awaited, so the constructor returns
        // before loading finishes.
        DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
        DepartmentFilter.LoadAsync();

        SearchCommand = new RelayCommand(SearchAsync , CanView);
        ClearSearchCommand = new RelayCommand(Clear , CanView);
    }

    #endregion

    #region Command
    
    public RelayCommand SearchCommand { get; }
    public RelayCommand ClearSearchCommand { get; }
    
    #endregion

    #region Function

    #region Get

    readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    public ObservableCollection<ItemDamageGridRow> ItemDamageGridRows
    {
        get { return _itemDamageGridRows; }
        set
        {
            _itemDamageGridRows = value;
            OnPropertyChange();
        }
    }

    public ItemDamageGridRow ItemDamageSelectedRow
    {
        get { return _itemDamageSelectedRow; }
        set
        {
            _itemDamageSelectedRow = value;
            OnPropertyChange();
            // Selecting a damage loads its details at once; the task is not awaited.
            if (ItemDamageSelectedRow != null)
            {
                GetItemDamageDetailsById().GetAwaiter();
            }
        }
    }


    /// <summary>
    /// Only damages in the Fixed state are requested. The department comes from
    /// GetEffectiveDepartmentId, along with the sub-department flag.
    /// </summary>
    private async void SearchAsync()
    {
         var filter = new FilterModel()
        {
            DamageState = DamageState.Fixed,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
        };

        try
        {
            using var app = await _services.InitializeAsync();
            var request = await app.ItemDamage.IndexAsync(filter);
            if (!request.IsValid)
            {
                _services.DisplayMessage(request);
                return;
            }
            ItemDamageGridRows.Replace(request.Model.ToGrid());
        }
        catch (Exception e)
        {
            _services.LogError("ItemDamages / IndexViewModel / SearchAsync", null, e);
        }
    }

    /// <summary>
    /// Empties both grids and keeps the department choice.
    /// </summary>
    private void Clear()
    {
        ItemDamageGridRows.Clear();
        ItemDamageDetailGridRows.Clear();
    }


    public ObservableCollection<ItemDamageDetailGridRow> ItemDamageDetailGridRows
    {
        get { return _itemDamageDetailGridRows; }
        set
        {
            _itemDamageDetailGridRows = value;
            OnPropertyChange();
        }
    }



    
    /// <summary>
    /// Fetches details by the selected damage's Id and replaces the detail grid; on an invalid
    /// response the previous details stay shown.
    /// </summary>
    private async Task GetItemDamageDetailsById()
    {
        if(ItemDamageSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItemDamage);
        }
        try
        {
            using var app = await _services.InitializeAsync();
             var itemDamageDetails = await app.ItemDamage.GetItemDamageDetailsById(ItemDamageSelectedRow.Id);
            if (!itemDamageDetails.IsValid)
            {
                _services.DisplayMessage(itemDamageDetails);
                return;
            }


            ItemDamageDetailGridRows.Replace(itemDamageDetails.Model.ToOutputModel());
        }
        catch (Exception e)
        {
            _services.LogError("ItemDamage / GetItemDamageDetailsById ", ItemDamageSelectedRow, e);
        }
    }

    private bool CanView()
    {
        return _currentUser.HasPermission(EnumPermission.ViewItemDamage);
    }
    
    #endregion

    #endregion

    #region DepartmentFilter

    public DepartmentFilterContext DepartmentFilter { get; }

    #endregion
}
