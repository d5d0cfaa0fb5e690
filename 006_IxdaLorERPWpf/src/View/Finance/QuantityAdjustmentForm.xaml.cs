/*
 * Dialog that edits one adjustment line's piece and box quantities through one of three view model
 * versions. Each constructor stores and binds only its own view model and seeds EditSizingPiece
 * and EditSizingBox from the selected row. Enter or the button confirms. With FormViewModel,
 * ChangeItemQuantity runs first and the dialog closes only if it returns true and both quantities
 * are at least zero. With V2 or V3, the dialog only closes when both quantities are at least zero.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for QuantityAdjustmentForm.xaml
    /// </summary>
    public partial class QuantityAdjustmentForm : Window, IWindow
    {
        /// <summary>
        /// Only the field set by the chosen constructor is non-null. The confirm paths test
        /// _viewModel first, then EditQuantitiesNotNegative tests _viewModelV2 and otherwise uses
        /// V3.
        /// </summary>
        private readonly FormViewModelV3 _viewModelV3;
        private readonly FormViewModelV2 _viewModelV2;
        private readonly FormViewModel _viewModel;
        ERPServices _services;
        public QuantityAdjustmentForm(FormViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            _services = new ERPServices();
            this.DataContext = _viewModel;
            // Requires a selected adjustment detail row, otherwise this throws. The form's Z
            // handler checks that selection before opening the dialog.
            _viewModel.EditSizingPiece = _viewModel.InventoryAdjustmentDetailSelectedRow.SizingPiece;
            _viewModel.EditSizingBox = _viewModel.InventoryAdjustmentDetailSelectedRow.SizingBox;
        }
        public QuantityAdjustmentForm(FormViewModelV2 viewModel)
        {
            InitializeComponent();

            _viewModelV2 = viewModel;
            _services = new ERPServices();
            this.DataContext = _viewModelV2;
            _viewModelV2.EditSizingPiece = _viewModelV2.InventoryAdjustmentDetailSelectedRow.SizingPiece;
            _viewModelV2.EditSizingBox = _viewModelV2.InventoryAdjustmentDetailSelectedRow.SizingBox;
        }

        public QuantityAdjustmentForm(FormViewModelV3 viewModel)
        {
            InitializeComponent();

            _viewModelV3 = viewModel;
            _services = new ERPServices();
            this.DataContext = _viewModelV3;
            // V3 seeds from InventoryDetailSelectedRow, not the adjustment detail row.
            _viewModelV3.EditSizingPiece = _viewModelV3.InventoryDetailSelectedRow.SizingPiece;
            _viewModelV3.EditSizingBox = _viewModelV3.InventoryDetailSelectedRow.SizingBox;
        }

        /// <summary>
        /// The V2 and V3 view models have no change step: the dialog's fields are bound straight
        /// to their edit quantities, so the dialog only closes, under the same non-negative rule.
        /// </summary>
        private bool EditQuantitiesNotNegative() => _viewModelV2 != null
            ? _viewModelV2.EditSizingPiece >= 0 && _viewModelV2.EditSizingBox >= 0
            : _viewModelV3.EditSizingPiece >= 0 && _viewModelV3.EditSizingBox >= 0;

        public List<object> GetControles()
        {
            // Exposes the quantity box as the dialog's only control to its caller.
            return [TxtQuantity];
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel == null)
            {
                if (EditQuantitiesNotNegative())
                    this.Close();
            }
            else if (e.Key == Key.Enter)
            {
                // Blocks on ChangeItemQuantity, so the key handler does not return until the
                // change finishes.
                var result = _viewModel.ChangeItemQuantity().GetAwaiter().GetResult();
                // The check comes after the change call, so the change is always attempted. For
                // example, with EditSizingPiece at -1 and a true result, the dialog stays open.
                if (_viewModel.EditSizingPiece >= 0 && _viewModel.EditSizingBox >= 0)
                    if (result)
                        this.Close();
            }
            // Enter is not marked handled, so it still reaches the base handler and the focused
            // control.
            base.OnPreviewKeyDown(e);
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null)
            {
                if (EditQuantitiesNotNegative())
                    this.Close();
                return;
            }
            // Same rule as Enter, but awaited. A false result keeps the dialog open even when both
            // quantities are zero or more.
            var result = await _viewModel.ChangeItemQuantity();
            if (_viewModel.EditSizingPiece >= 0 && _viewModel.EditSizingBox >= 0)
                if (result)
                    this.Close();
        }
    }
}
