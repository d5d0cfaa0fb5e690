/*
 * Loads inventory adjustments, meaning item damage records filtered to the Adjustment state, into
 * a master grid collection, and loads the detail lines of whichever row is selected into a second
 * collection. Both loads open a service context through ERPServices.InitializeAsync, dispose it
 * after the request, show the response's messages when it is invalid, and log exceptions instead
 * of throwing them. LoadAsync must be called by the owner to fill the master grid, while setting
 * InventoryAdjustmentSelectedRow starts the detail load. Both collections are refilled in place
 * with Replace, so the same instances stay in use.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Extentions.ItemDamageDetails;
using IxdaLor.ERP.Wpf.Extentions.ItemDamages;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using TalroNex.MVVM.ViewModel;
using ItemDamageFilterModel = IxdaLor.ERP.Core.Models.ItemDamages.FilterModel;
using ItemDamageOutputModel = IxdaLor.ERP.Core.Models.ItemDamages.OutputModel;
using ItemDamageDetailOutputModel = IxdaLor.ERP.Core.Models.ItemDamageDetils.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Created once from the window and used by both loads to open service contexts, display
        /// messages and log errors.
        /// </summary>
        private ERPServices _services;

        private ItemDamageGridRow? _inventoryAdjustmentsSelectedRow;

        /// <summary>
        /// Taken from the shared WPF current user; CanView checks permissions against it.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<ItemDamageGridRow> _inventoryAdjustmentsGridRows = new ObservableCollection<ItemDamageGridRow>();

        private ObservableCollection<ItemDamageDetailGridRow> _inventoryAdjustmentsDetailGridRows = new ObservableCollection<ItemDamageDetailGridRow>();

        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
        }

        public ObservableCollection<ItemDamageGridRow> ItemDamageGridRows
        {
            get
            {
                return _inventoryAdjustmentsGridRows;
            }
            set
            {
                _inventoryAdjustmentsGridRows = value;
                OnPropertyChange(this, nameof(ItemDamageGridRows));
            }
        }

        /// <summary>
        /// Setting a non-null row starts its detail load, while setting null leaves the detail rows
        /// as they are.
        /// </summary>
        public ItemDamageGridRow? InventoryAdjustmentSelectedRow
        {
            get
            {
                return _inventoryAdjustmentsSelectedRow;
            }
            set
            {
                _inventoryAdjustmentsSelectedRow = value;
                OnPropertyChange(this, nameof(InventoryAdjustmentSelectedRow));
                if (InventoryAdjustmentSelectedRow is not null)
                {
                    // The task is started but not awaited, so the setter returns at once and the
                    // detail rows are replaced later when the response arrives; the method catches
                    // its own exceptions.
                    GetItemDamageDetailsById().GetAwaiter();
                }
            }
        }

        public ObservableCollection<ItemDamageDetailGridRow> ItemDamageDetailGridRows
        {
            get
            {
                return _inventoryAdjustmentsDetailGridRows;
            }
            set
            {
                _inventoryAdjustmentsDetailGridRows = value;
                OnPropertyChange(this, nameof(ItemDamageDetailGridRows));
            }
        }

        public async Task LoadAsync()
        {
            // Requesting only the Adjustment damage state keeps other item damage records out of
            // this grid.
            ItemDamageFilterModel model = new ItemDamageFilterModel 
            { 
                DamageState = DamageState.Adjustment
            };

            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    Response<ICollection<ItemDamageOutputModel>> response =
                        await app.InventoryAdjustment
                        .IndexAsync(model);

                    // An invalid response only shows its messages and leaves the existing rows
                    // unchanged.
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    ItemDamageGridRows.Replace(response.Model.ToGrid());
                }
            }
            catch (Exception ex)
            {
                // The error is logged rather than rethrown, so a failed load leaves the grid as it
                // was and the awaiting caller completes normally.
                _services.LogError("InventoryAdjustment / IndexViewModel / LoadAsync ", null, ex);
            }
           
        }

        private async Task GetItemDamageDetailsById()
        {
            if(InventoryAdjustmentSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectInventoryAdjustment);
            }

            try
            {
                // The selection is captured before any await; its Id is requested, and it is
                // compared with the current selection once the response returns.
                var selectedRow = InventoryAdjustmentSelectedRow;
                using (var app = await _services.InitializeAsync(false))
                {
                    Response<IEnumerable<ItemDamageDetailOutputModel>> response = 
                        await app.InventoryAdjustment
                        .GetInventoryAdjustmentDetailsById(selectedRow!.Id);

                    // A newer selection supersedes this response; its own load fills the grid.
                    if (selectedRow != InventoryAdjustmentSelectedRow)
                    {
                        return;
                    }

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    // Only the response for the still-current selection reaches this point, so the
                    // detail grid always matches the row being shown.
                    ItemDamageDetailGridRows.Replace(response.Model.ToOutputModel());
                }
            }
            catch (Exception ex)
            {
                // The current selection is passed to the log as context for the failure.
                _services.LogError("InventoryAdjustment / GetItemDamageDetailsById ", InventoryAdjustmentSelectedRow, ex);
            }
        }

        /// <summary>
        /// Returns true only when the current user holds the InventoryAdjustmentView permission.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.InventoryAdjustmentView);
        }
    }
}
