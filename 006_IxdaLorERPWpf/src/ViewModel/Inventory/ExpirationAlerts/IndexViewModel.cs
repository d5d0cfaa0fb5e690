/*
 * Loads expiration-alert rows for an inventory grid. Setting IsExpiry stores the flag, notifies
 * the view and starts LoadAsync. LoadAsync opens a service session, asks the inventory API for
 * alert items filtered by that flag, and turns the result into grid rows. An invalid response is
 * shown to the user and leaves the grid unchanged; exceptions are logged, not rethrown.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory.ExpirationAlerts
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private ERPServices _services;
        /// <summary>
        /// Filter passed to the alert query; it is false until the view sets it.
        /// </summary>
        bool isExpiry;
        private ObservableCollection<InventoryDetailsGridRow> _expirationAlertGridRows = new ObservableCollection<InventoryDetailsGridRow>();
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
        }
        public ObservableCollection<InventoryDetailsGridRow> ExpirationAlertGridRows
        {
            get => _expirationAlertGridRows;
            set { _expirationAlertGridRows = value; OnPropertyChange(); }
        }
        public bool IsExpiry
        {
            get => isExpiry;
            set
            {
                isExpiry = value;
                OnPropertyChange();
                // Starts a reload without awaiting it, so the setter returns before the rows
                // arrive; LoadAsync catches and logs its own exceptions.
                LoadAsync().GetAwaiter();
            }
        }
        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.Inventory.GetExpirationAlertItemAsync(IsExpiry);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    ExpirationAlertGridRows.Replace(response.Model.ToGrid());
                }
            }
            catch (Exception ex)
            {
                _services.LogError("ExpirationAlert / IndexViewModel / LoadAsync ", null, ex);

            }
        }
    }
}
