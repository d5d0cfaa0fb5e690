/*
 * Hosts the inventory adjustment form on a FormViewModel that receives this control as its window.
 * The view model's asynchronous load starts on Loaded without being awaited. Pressing Z while an
 * adjustment detail row is selected opens the quantity dialog modally over the same view model.
 * The barcode button opens a barcode dialog for the selected inventory row's item key.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentForm.xaml
    /// </summary>
    public partial class InventoryAdjustmentForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        public InventoryAdjustmentForm()
        {
            InitializeComponent();
            
            _viewModel = new FormViewModel(this);
            this.DataContext = _viewModel;
            this.Loaded += (s, e) =>
            {
                // Not awaited, so the handler returns before the load finishes.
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
                // Preview events tunnel first, so marking Z handled here keeps it from reaching
                // the focused control. For example, a focused text box never receives the letter.
                e.Handled = true;
                QuantityAdjustmentForm quantityAdjustmentForm = new QuantityAdjustmentForm(_viewModel);
                quantityAdjustmentForm.ShowDialog();
            }

            // Runs for every key, including a Z that was already handled above.
            base.OnPreviewKeyDown(e);
        }

        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            // Reads InventoryDetailSelectedRow, which is a different selection from the one the Z
            // key checks, and may be null when no row is selected.
            if (_viewModel.InventoryDetailSelectedRow == null)
                return;
            var form = new View.Customer.BarcodeFormView(_viewModel.InventoryDetailSelectedRow.Item.Key);
            form.ShowDialog();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
