/*
 * Lists inventory adjustments from its IndexViewModel, whose load starts on Loaded without being
 * awaited. The report button opens the adjustment report for the selected adjustment. With nothing
 * selected, it shows the SelectInventoryAdjustment message instead.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentIndex.xaml
    /// </summary>
    public partial class InventoryAdjustmentIndex : UserControl, IWindow
    {
        private IndexViewModel _viewModel;
        ERPServices _service;
        public InventoryAdjustmentIndex()
        {
            InitializeComponent();

            _viewModel = new IndexViewModel(this);
            this.DataContext = _viewModel;
            _service = new ERPServices();
            this.Loaded += (s, e) =>
            {
                _viewModel.LoadAsync();
            };
        }

        public List<object> GetControles()
        {
            return [];
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if(_viewModel.InventoryAdjustmentSelectedRow != null)
            {

                // Show is not modal, so the list stays usable and several reports can be open at
                // once.
                var form = new Item.Report.InventoryAdjustmentReport(_viewModel);
                form.Show();
            }
            else
                _service.DisplayMessage(Messages.SelectInventoryAdjustment);
        }
    }
}
