/*
 * Binds the inventory-detail accounting history screen to a view model and starts its load on
 * Loaded, discarding the task.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.InventoryDetailAccountingHistories;

namespace IxdaLor.ERP.Wpf.View.InventoryDetailAccountingHistories
{
    /// <summary>
    /// Interaction logic for InventoryDetailAccountingHistoriesIndex.xaml
    /// </summary>
    public partial class InventoryDetailAccountingHistoriesIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;
        public InventoryDetailAccountingHistoriesIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            this.DataContext = _viewModel;
            // Because the task is discarded, the handler returns immediately while the load
            // continues in the background.
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }
    }
}
