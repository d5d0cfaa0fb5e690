/*
 * Modal quantity editor for the selected item-damage detail row, working on the caller's
 * FormViewModel. Sizing fields are seeded from the row, and Enter or the button calls
 * ChangeItemQuantity. The window closes with DialogResult true only when that call succeeds and
 * either the piece or box sizing is at least 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for QuantityItemDamageForm.xaml
    /// </summary>
    public partial class QuantityItemDamageForm : Window, IWindow
    {
        private FormViewModel _viewModel;
        ERPServices _services;
        public QuantityItemDamageForm(FormViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            _services = new ERPServices();

            DataContext = _viewModel;
            _viewModel.EditSizingPiece = _viewModel.ItemDamageDetailSelectedRow.SizingPiece;
            _viewModel.EditSizingBox = _viewModel.ItemDamageDetailSelectedRow.SizingBox;
            // Needs ItemDamageDetailSelectedRow to be set; two sizes apply only when some measure
            // unit has a quantity above 1, and a null list gives false.
            _viewModel.HasTwoSizes = _viewModel.ItemDamageDetailSelectedRow.MeasureUnits != null
                && _viewModel.ItemDamageDetailSelectedRow.MeasureUnits.Any(mu => mu.Quantity > 1);

            Loaded += (s, e) =>
            {
                TxtQuantity.Focus();
            };
        }


        public List<object> GetControles()
        {
            return new List<object>() { TxtQuantity };
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Handled stops the focused control from also acting on Enter.
                e.Handled = true;
                Button_Click(null, null);
            }
            base.OnPreviewKeyDown(e);
        }
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var res = await _viewModel.ChangeItemQuantity();
            // Zero in both sizing fields keeps the window open even after a successful change.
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
