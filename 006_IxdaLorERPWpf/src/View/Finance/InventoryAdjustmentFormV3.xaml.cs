/*
 * Adjustment form on FormViewModelV3, which gets an IMediator from the application's service
 * provider. After the view model raises CreateComplete, focus returns to the item entry box with
 * its text selected. Z opens the quantity dialog only when both selections are set. The barcode
 * and expiry date buttons act on the selected inventory row.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentFormV3.xaml
    /// </summary>
    public partial class InventoryAdjustmentFormV3 : UserControl, IWindow
    {
        private readonly FormViewModelV3 _viewModel;

        public InventoryAdjustmentFormV3()
        {
            InitializeComponent();
            // GetRequiredService throws if IMediator is not registered, so
            // ServiceProviderHelper.ServiceProvider must be built before this control is
            // constructed.
            var mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();

            _viewModel = new FormViewModelV3(this, mediator);
            this.DataContext = _viewModel;
            // The handler stays subscribed for as long as the view model holds it, which is the
            // lifetime of this control.
            _viewModel.CreateComplete += FoucsOnItemTxt;
            this.Loaded += (s, e) =>
            {
                _viewModel.LoadAsync();
            };
        }

        public List<object> GetControles()
        {
            return [];
        }

        private void FoucsOnItemTxt()
        {
            cmbText.Focus();
            // Selecting all of the text lets the next item typed replace the previous entry.
            cmbText.SelectAll();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The Z key checks the adjustment detail selection and InventoryDetailSelectedRow,
            // which the V3 dialog constructor reads.
            if (e.Key == Key.Z && _viewModel.InventoryAdjustmentDetailSelectedRow != null && _viewModel.InventoryDetailSelectedRow != null)
            {
                e.Handled = true;
                // The V3 dialog constructor reads InventoryDetailSelectedRow for its piece and box
                // quantities.
                QuantityAdjustmentForm quantityAdjustmentForm = new QuantityAdjustmentForm(_viewModel);
                quantityAdjustmentForm.ShowDialog();
            }

            base.OnPreviewKeyDown(e);
        }

        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.InventoryDetailSelectedRow == null)
                return;
            // Key path matches the V2 row shape: row, Item, Item, Key.
            var form = new View.Customer.BarcodeFormView(_viewModel.InventoryDetailSelectedRow.Item.Item.Key);
            form.ShowDialog();
        }

        private void Button_Click_EditExpiryDate(object sender, RoutedEventArgs e)
        {
            // The expiry dialog is modal and shares this view model. Without a selected row the
            // button does nothing.
            if (_viewModel.InventoryDetailSelectedRow != null)
            {
                var form = new View.Inventory.ChangeExpiryDateForm(_viewModel);
                form.ShowDialog();
            }
        }
    }
}
