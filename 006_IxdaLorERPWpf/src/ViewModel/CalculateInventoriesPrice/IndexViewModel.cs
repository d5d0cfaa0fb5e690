/*
 * Drives the screen that computes the current value of inventory and saves it as ending inventory.
 * CalculateCurrentInventoriesPrice asks the backend for per-item prices under the selected
 * calculation type, fills Items and sets the grand total. SaveEndingInventoryAsync sends those
 * same items and that total, then resets the screen. Both commands are enabled only for users with
 * the Add permission, while LoadAsync checks the View permission. Each save request is tagged with
 * an IdempotentId, which is replaced after every successful save.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.CalculateInventoriesPrice
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private CalculationType _selectedType = CalculationType.ByLastInventory;
        private ObservableCollection<InventoriesPriceModel> _items = new();
        private decimal _totalInventoriesPrice = 0.000m;
        /// <summary>
        /// Cleared while a save is in progress and restored in its finally block, including when
        /// the save stops early on an empty list.
        /// </summary>
        private bool _canExcute = true;
        public IndexViewModel()
        {
            _services = new ERPServices();

            CalculateCommand = new RelayCommand(CalculateCurrentInventoriesPrice, CanAdd);
            SaveCommand = new RelayCommand(SafeSaveAsync, CanAdd);
            // A fresh id for each screen instance, regenerated only after a successful save.
            IdempotentId = Guid.NewGuid();
        }

        public RelayCommand CalculateCommand { get; }
        public RelayCommand SaveCommand { get; }

        public Guid IdempotentId { get; private set; }


        public CalculationType SelectedType
        {
            get => _selectedType; set
            {
                _selectedType = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<InventoriesPriceModel> Items
        {
            get => _items; set
            {
                _items = value;
                OnPropertyChange();
            }
        }

        public decimal TotalInventoriesPrice
        {
            get => _totalInventoriesPrice; set
            {
                _totalInventoriesPrice = value;
                OnPropertyChange();
            }
        }

        public bool CanExcute
        {
            get => _canExcute; set
            {
                _canExcute = value;
                OnPropertyChange();
            }
        }
        public async Task LoadAsync()
        {
            // Only the permission is checked here, and no data loads until Calculate is run.
            if (!CanView())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            await Task.CompletedTask;
        }
        private async Task CalculateCurrentInventoriesPrice()
        {
            try
            {
                Response<IEnumerable<InventoriesPriceModel>> res;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    // The ERPApp is disposed right after the call, before the response is
                    // inspected.
                    res = await app.IncomeStatements.CalculateCurrentInventoriesPrice(SelectedType);
                }
                if (!res.IsValid)
                {
                    _services.DisplayMessage(res);
                    return;
                }
                // The grand total is piece value plus box value across all items, so two items
                // with 100/50 and 20/0 give 170.
                decimal totalQuantityPrice = res.Model.Sum(i => i.TotalPicesPrice);
                decimal totalBoxPrice = res.Model.Sum(i => i.TotalBoxPrice);

                Items = new ObservableCollection<InventoriesPriceModel>(res.Model);
                TotalInventoriesPrice = totalQuantityPrice + totalBoxPrice;

            }
            catch (Exception ex)
            {
                // Failures are logged with the selected type as context, and the screen keeps its
                // previous items.
                _services.LogError(nameof(CalculateInventoriesPrice)
                    + " / " + nameof(IndexViewModel) + " / " + nameof(CalculateCurrentInventoriesPrice) + " "
                    , SelectedType, ex);
            }
        }

        private async Task SafeSaveAsync()
        {
            // Captures the id at click time, so SaveEndingInventoryAsync can tell whether a save
            // has completed since then.
            Guid idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(SaveEndingInventoryAsync, idempotentId);
        }
        private async Task SaveEndingInventoryAsync(Guid idempotentId)
        {
            // A mismatch means a successful save has already issued a new id, so this stale
            // request is dropped.
            if (idempotentId != IdempotentId)
            {
                return;
            }
            try
            {
                CanExcute = false;
                // Saving requires a calculated list, and nothing is sent when the list is empty.
                if (Items.Count <= 0)
                {
                    _services.DisplayMessage(Messages.EmptyLastInventoryList);
                    return;
                }
                Response<bool> res;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    res = await app.IncomeStatements.SaveEndingInventoryAsync(Items, TotalInventoriesPrice, _currentUser.Id);
                }
                // The response message is shown whether the save succeeded or failed.
                _services.DisplayMessage(res);
                if (!res.IsValid)
                {
                    return;
                }

                // Clearing the items, zeroing the total and issuing a new id mean the same
                // calculation cannot be saved twice, so a new Calculate is needed first.
                Items.Clear();
                TotalInventoriesPrice = 0.000m;
                IdempotentId = Guid.NewGuid();

            }
            catch (Exception ex)
            {
                _services.LogError(nameof(CalculateInventoriesPrice)
                    + " / " + nameof(IndexViewModel) + " / " + nameof(SaveEndingInventoryAsync) + " "
                    , SelectedType, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        private bool CanView()
        {
            return _currentUser.HasPermission(Core.EnumPermission.CalculateCurrentInventoriesPrice_View);
        }
        private bool CanAdd()
        {
            return _currentUser.HasPermission(Core.EnumPermission.CalculateCurrentInventoriesPrice_Add);
        }
    }
}
