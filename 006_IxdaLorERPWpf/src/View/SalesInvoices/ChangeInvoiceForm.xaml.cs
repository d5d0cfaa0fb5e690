/*
 * Window that applies both a quantity and a price through a SecondFormViewModel when its button is
 * clicked, and exposes its quantity box through IWindow.GetControles. On load the quantity box is
 * focused with its text selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for ChangeInvoiceForm.xaml
    /// </summary>
    public partial class ChangeInvoiceForm : Window, IWindow
    {
        private SecondFormViewModel _viewModel;

        public ChangeInvoiceForm(SecondFormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            Loaded += QuantityInvoiceForm_Loaded;
        }

        private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
            TxtQuantity.SelectAll();
        }

        public List<object> GetControles()
        {
            return new List<object> { TxtQuantity };
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The price is applied only after the quantity step has finished.
            await _viewModel.OnNewQuantityChange();
            _viewModel.OnNewPriceChange();
            // The window closes only when both NewPrice and NewQuantity are at least 1, so a price
            // of 0.5 or a quantity of 0 keeps it open.
            if (_viewModel.NewPrice >= 1 && _viewModel.NewQuantity >= 1)
            {
                Close();
            }
        }
    }
}
