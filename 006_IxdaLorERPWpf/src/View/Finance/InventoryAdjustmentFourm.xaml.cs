/*
 * A variant of the adjustment form on FormViewModel without a barcode button. Its load starts on
 * Loaded without being awaited. Z with an adjustment detail row selected opens the quantity dialog
 * modally.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentFourm.xaml
    /// </summary>
    public partial class InventoryAdjustmentFourm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        public InventoryAdjustmentFourm()
        {
            InitializeComponent();
            
            _viewModel = new FormViewModel(this);
            this.DataContext = _viewModel;
            this.Loaded += (s, e) =>
            {
                // The handler returns before the load completes.
                _viewModel.LoadAsync();
            };
        }

        public List<object> GetControles()
        {
            return [];
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Z && _viewModel.InventoryAdjustmentDetailSelectedRow != null)
            {
                // Marked handled so the Z does not reach the focused control.
                e.Handled = true;
                QuantityAdjustmentForm quantityAdjustmentForm = new QuantityAdjustmentForm(_viewModel);
                quantityAdjustmentForm.ShowDialog();
            }

            // Runs for every key, including a Z that was already handled.
            base.OnPreviewKeyDown(e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
