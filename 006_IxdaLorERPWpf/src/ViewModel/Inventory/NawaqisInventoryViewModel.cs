/*
 * Drives a report screen that lists items missing from the main inventory but available in a
 * chosen other inventory. LoadAsync fills InventoryRows for the inventory picker. The view then
 * sets InventorySelectedRow and runs SearchCommand, whose SearchAsync passes the selected key to
 * the inventory report service and shows the returned rows. IsSearchEnabled stops a second search
 * from starting while one is running, and it is set back to true on every exit path once cleared.
 * The command's can-execute check requires the invoice report permission.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory
{
    public class NawaqisInventoryViewModel: NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        public NawaqisInventoryViewModel()
        {
            _services = new ERPServices();
            // CanView is the command's can-execute check, so users without the permission cannot
            // run the search through this command.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
        }
        public RelayCommand SearchCommand { get; }

        /// <summary>
        /// Shared current-user instance that CanView reads for the permission check.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<DailySalesReportModel> _itemsGridRows = new ObservableCollection<DailySalesReportModel>();
        public ObservableCollection<DailySalesReportModel> ItemsGridRows
        {
            get => _itemsGridRows;
            set
            {
                _itemsGridRows = value;
                OnPropertyChange();
            }
        }
        private ObservableCollection<KeyValuePair> _inventoryRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _inventorySelectedRow;
        private bool _isSearchEnabled =true;
        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get => _inventoryRows;
            set
            {
                _inventoryRows = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair InventorySelectedRow
        {
            get => _inventorySelectedRow;
            set
            {
                _inventorySelectedRow = value;
                OnPropertyChange();
            }
        }
        public bool IsSearchEnabled
        {
            get => _isSearchEnabled;
            set
            {
                _isSearchEnabled = value;
                OnPropertyChange();
            }
        }
        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.Inventory.IndexDetailsAsync();
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    // Only the Inventorys list from the response model is used here, to fill the
                    // picker.
                    InventoryRows.Replace(response.Model.Inventorys);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Inventory / NawaqisInventoryViewModel / LoadAsync ", null, ex);
            }
        }
        public async Task SearchAsync()
        {
            // Returns at once while an earlier search is still running.
            if (!IsSearchEnabled)
                return;
            // When nothing is selected, a message is shown and the method returns before the guard
            // is cleared, so searching stays enabled.
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            // Cleared from here on; each exit below (invalid response, success or exception) sets
            // it back to true.
            IsSearchEnabled = false;
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    // The selected entry's Key identifies the inventory to compare against the
                    // main one.
                    var response = await app.InventoryReport.GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(InventorySelectedRow.Key);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        IsSearchEnabled = true;
                        return;
                    }
                    ItemsGridRows.Replace(response.Model);
                    IsSearchEnabled = true;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Inventory / NawaqisInventoryViewModel / SearchAsync ", null, ex);
                IsSearchEnabled = true;
            }

        }
        private bool CanView() => _currentUser.HasPermission(EnumPermission.InvoiceReport);
    }
}
