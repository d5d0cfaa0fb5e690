/*
 * Same layout as the first adjustment form, but bound to FormViewModelV2. Its load starts on
 * Loaded without being awaited. Z with an adjustment detail row selected opens the quantity dialog
 * modally through its V2 constructor. The barcode button reads a row whose item is nested one
 * level deeper.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentFormV2.xaml
    /// </summary>
    public partial class InventoryAdjustmentFormV2 : UserControl, IWindow
    {
        private readonly FormViewModelV2 _viewModel;

        public InventoryAdjustmentFormV2()
        {
            InitializeComponent();
            
            _viewModel = new FormViewModelV2(this);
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
                e.Handled = true;
                // The V2 dialog constructor copies the selected adjustment detail's piece and box
                // quantities into the view model's edit fields.
                QuantityAdjustmentForm quantityAdjustmentForm = new QuantityAdjustmentForm(_viewModel);
                quantityAdjustmentForm.ShowDialog();
            }

            base.OnPreviewKeyDown(e);
        }

        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected inventory row the button does nothing.
            if (_viewModel.InventoryDetailSelectedRow == null)
                return;
            var form = new View.Customer.BarcodeFormView(_viewModel.InventoryDetailSelectedRow.Item.Item.Key);
            form.ShowDialog();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
