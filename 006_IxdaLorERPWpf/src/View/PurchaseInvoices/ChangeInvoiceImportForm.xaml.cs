/*
 * Dialog that edits an import line's quantity, sale price and expiry date through the shared
 * FormImportViewModel, which is also its DataContext. The quantity box takes focus on load, and
 * the button runs all three view-model updates before it decides whether to close.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    public partial class ChangeInvoiceImportForm : System.Windows.Window, ERP.Wpf.IxdaLorApp.IWindow
    {
        private FormImportViewModel _viewModel;
        public ChangeInvoiceImportForm(ERP.Wpf.ViewModel.PurchaseInvoices.FormImportViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = _viewModel;

            Loaded += QuantityInvoiceForm_Loaded;
        }

        /// <summary>
        /// Focuses the quantity box and selects its text, so typing replaces the value shown.
        /// </summary>
        private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
            TxtQuantity.SelectAll();
        }

        public System.Collections.Generic.List<object> GetControles()
        {
            return new System.Collections.Generic.List<object>
            {
                TxtQuantity
            };
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.ChangeQuantity();
            await _viewModel.ChangeSalePrice();
            await _viewModel.ChangeExpiryDate();
           
                // Closes only when the sale price and quantity are both at least 1 and the expiry
                // date is not the default DateTime. For example, a quantity of 0 keeps the window
                // open, even though all three updates have already run.
                if (_viewModel.NewSalePrice >= 1 && _viewModel.NewQuantity >= 1)
            {
                if(_viewModel.NewExpiryDate != new DateTime())
                {
                    this.Close();
                }
            }
               
           

            }
    }
}
