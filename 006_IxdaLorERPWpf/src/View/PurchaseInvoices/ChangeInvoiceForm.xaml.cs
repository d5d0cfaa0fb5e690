/*
 * Edit dialog for a purchase line, whose TxtQuantity box gets focus and selected text on load. One
 * constructor exists per view model type, and each one stores only its own field and makes it the
 * DataContext. The save button runs the five change steps of the PurchaseInvoices view model in a
 * fixed order. It then closes the window only if the resulting price and quantity are acceptable.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangeInvoiceForm.xaml
    /// </summary>
    public partial class ChangeInvoiceForm : Window, IWindow
    {
        private ViewModel.PurchaseInvoices.FormViewModel _viewModel;
        private ViewModel.PurchaseFirstProductos.FormViewModel _viewModelFirstProductos;
        private ViewModel.PurchaseFirstProductos.FirstFormViewModel _viewModelProductFirstProductos;
        public ChangeInvoiceForm(ViewModel.PurchaseInvoices.FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            Loaded += QuantityInvoiceForm_Loaded;
        }
        public ChangeInvoiceForm(ViewModel.PurchaseFirstProductos.FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModelFirstProductos = viewModel;
            DataContext = _viewModelFirstProductos;
            Loaded += QuantityInvoiceForm_Loaded;
        }

        public ChangeInvoiceForm(ViewModel.PurchaseFirstProductos.FirstFormViewModel viewModel)
        {
            InitializeComponent();
            _viewModelProductFirstProductos = viewModel;
            DataContext = _viewModelProductFirstProductos;
            Loaded += QuantityInvoiceForm_Loaded;
        }

        /// <summary>
        /// Focusing and selecting all the text lets the user type over the current quantity at
        /// once.
        /// </summary>
        private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
            TxtQuantity.SelectAll();

        }

        public List<object?> GetControles()
        {
            return new List<object?> { TxtQuantity };
        }

        /// <summary>
        /// The steps are awaited one after another, so each starts after the previous one ends. The
        /// window stays open when EditQuantity is 0 or less or EditPrice is negative. For example,
        /// quantity 0 with price 5 keeps the dialog open.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.ChangeItemQuantity();
            await _viewModel.ChangeMeasureUnitEdit();
            await _viewModel.ChangeExpiryDateAsync();
            await _viewModel.ChangeItemPrice();
            await _viewModel.ChangePiceEditAsync();
            if (_viewModel.EditPrice >= 0 && _viewModel.EditQuantity > 0)
            {
                this.Close();
            }
        }
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on a closed combo box moves focus to the next control. With the drop-down
            // open, Enter is left to the combo box to commit the highlighted choice.
            if (e.Key == Key.Enter && sender is ComboBox combo && !combo.IsDropDownOpen)
            {
                e.Handled = true;

                var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
                // With Wrapped set, Enter on the last control sends focus back to the first one.
                traversalRequest.Wrapped = true;
                combo.MoveFocus(traversalRequest);
            }
        }
    }
}
