/*
 * Dialog for setting an import line's sale price, bound to the supplied FormImportViewModel. The
 * price box is focused and its text selected when the window loads. Either F5 or the button awaits
 * ChangeSalePrice and closes the window once NewSalePrice is at least 1.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Input;


namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangeSalePriceImportForm.xaml
    /// </summary>
    public partial class ChangeSalePriceImportForm : System.Windows.Window, ERP.Wpf.IxdaLorApp.IWindow
    {
        private FormImportViewModel FormImportViewModel;
        private readonly ERPServices _services;
        public ChangeSalePriceImportForm(FormImportViewModel formImportViewModel)
        {
            InitializeComponent();
            FormImportViewModel = formImportViewModel;
            _services = new ERPServices();
            DataContext = FormImportViewModel;
            Loaded += PriceInvoiceForm_Loaded;
        }

        private void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtPrice.Focus();
            TxtPrice.SelectAll();
        }
        /// <summary>
        /// Lists the price text box as the only control this window reports through IWindow.
        /// </summary>
        public System.Collections.Generic.List<object> GetControles()
        {
            return new System.Collections.Generic.List<object>
            {
                TxtPrice,
            };
        }
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            // For example, a NewSalePrice of 0.99 fails the check, so F5 leaves the price
            // unchanged and the form open. Other keys pass straight to the base handler.
            if (e.Key == Key.F5 && FormImportViewModel.NewSalePrice >= 1)
            {
                await FormImportViewModel.ChangeSalePrice();
                this.Close();
            }

            base.OnPreviewKeyDown(e);
        }

        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (FormImportViewModel.NewSalePrice >= 1)
            {
                await FormImportViewModel.ChangeSalePrice();
                this.Close();
            }
        }
    }
}
