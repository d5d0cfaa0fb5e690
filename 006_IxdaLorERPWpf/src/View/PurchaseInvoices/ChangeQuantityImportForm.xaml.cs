/*
 * Dialog for editing an import line's quantity, bound to the FormImportViewModel it receives. On
 * load the quantity box is focused with its text selected. F5 or the button then awaits
 * ChangeQuantity and closes the window, provided NewQuantity is at least 1.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangeQuantityImportForm.xaml
    /// </summary>
    public partial class ChangeQuantityImportForm : System.Windows.Window, IxdaLor.ERP.Wpf.IxdaLorApp.IWindow
    {
        private readonly ERPServices _services;
        private FormImportViewModel FormImportViewModel;
        public ChangeQuantityImportForm(FormImportViewModel formImportViewModel)
        {
            InitializeComponent();
            FormImportViewModel = formImportViewModel;
            _services = new ERPServices();
            DataContext = FormImportViewModel;
            Loaded += QuantityInvoiceForm_Loaded;
        }

        private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
            TxtQuantity.SelectAll();
        }
        /// <summary>
        /// Returns the quantity text box as the only control exposed through IWindow.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>
            {
                TxtQuantity
            };
        }
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            // With NewQuantity 0, pressing F5 neither saves nor closes. The key, like every other
            // key, still reaches the base handler below.
            if (e.Key == Key.F5 && FormImportViewModel.NewQuantity >= 1)
            {
                await FormImportViewModel.ChangeQuantity();
                this.Close();
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Uses the same at-least-1 rule as F5, so the window stays open until a valid quantity is
        /// entered.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            if (FormImportViewModel.NewQuantity >= 1)
            {
                await FormImportViewModel.ChangeQuantity();
                this.Close();
            }
        }
    }
}
