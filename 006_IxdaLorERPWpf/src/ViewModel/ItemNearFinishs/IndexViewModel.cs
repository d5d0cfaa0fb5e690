/*
 * Loads the list of items near finishing from the application layer and shows it in a bindable
 * grid collection. LoadAsync opens an app instance through ERPServices and requests the list. If
 * the response is invalid, its messages are shown and the grid is left unchanged. Otherwise the
 * model is converted to grid rows and handed to Replace on the existing collection. Any exception
 * is logged and not rethrown.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using static IxdaLor.ERP.Core.Resources.Messages;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using IxdaLor.ERP.Core.Shared;

using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
public class IndexViewModel : NotifyPropertyChanged
{
    private ERPServices _services;

    private ObservableCollection<ItemNearFinishGridRow> _itemNearFinishGridRows = new();
    public ObservableCollection<ItemNearFinishGridRow> ItemNearFinishGridRows
    {
        get => _itemNearFinishGridRows;
        set
        {
            _itemNearFinishGridRows = value;
            OnPropertyChange();
        }
    }

    public IndexViewModel(IWindow window)
    {
        _services = new ERPServices(window);
    }

    public async Task LoadAsync()
    {

        try
        {
            // The using declaration disposes the app only when the try block ends, so it stays
            // alive through the grid update below.
            using var app = await _services.InitializeAsync();
            var result = await app.ItemNearFinish.GetItemNearFinishAsync();
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            // Replace is called on the collection the view is already bound to, so the
            // ItemNearFinishGridRows setter never runs.
            ItemNearFinishGridRows.Replace(result.Model.ToItemNearFinishGrid());

        }
        catch (Exception ex)
        {
            // No response object exists at this point to attach, so null is logged with the
            // exception.
            _services.LogError("ItemNearFinish / IndexViewModel / LoadAsync ", null, ex);
        }
    }
}
