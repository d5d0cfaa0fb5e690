/*
 * Modal window for changing the quantity of the selected inventory-movement detail row, bound
 * directly to the caller's FormViewModel. The constructor seeds the piece and box sizing fields
 * from that row and decides whether two sizes apply. Enter anywhere, or the button, runs
 * ChangeItemQuantity. The window closes with DialogResult true only when that call succeeds and at
 * least one sizing value is 1 or more.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;
namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for QuantityInventoryMovementForm.xaml
    /// </summary>
    public partial class QuantityInventoryMovementForm : Window, IWindow
    {
        private FormViewModel _viewModel;
        ERPServices _services;
        public QuantityInventoryMovementForm(FormViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            _services = new ERPServices();

            DataContext = _viewModel;
            // Reads ToInventoryMovementDetailSelected directly, so the caller must have a row
            // selected before opening this window.
            _viewModel.EditSizingPiece = _viewModel.ToInventoryMovementDetailSelected.SizingPiece;
            _viewModel.EditSizingBox = _viewModel.ToInventoryMovementDetailSelected.SizingBox;

            // True only when the row has measure units and one of them holds more than one piece.
            // For example, units of 1 and 12 give true, and a null list gives false.
            _viewModel.HasTwoSizes = _viewModel.ToInventoryMovementDetailSelected.MeasureUnits != null
                && _viewModel.ToInventoryMovementDetailSelected.MeasureUnits.Any(mu => mu.Quantity > 1);

            Loaded += QuantityInventoryMovementForm_Loaded;
        }

        private void QuantityInventoryMovementForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
        }

        public List<object> GetControles()
        {
            return new List<object>() { TxtQuantity };
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Enter is caught at window level before the focused control sees it and runs the same
            // save as the button. Nulls are passed because Button_Click never reads its arguments.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                Button_Click(null, null);
            }
            base.OnPreviewKeyDown(e);
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var res = await _viewModel.ChangeItemQuantity();
            // ChangeItemQuantity runs first in every case; with piece 0 and box 0, the window
            // stays open even if that call returned true.
            if (_viewModel.EditSizingPiece >= 1 || _viewModel.EditSizingBox >= 1)
            {
            if (res)
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
}
