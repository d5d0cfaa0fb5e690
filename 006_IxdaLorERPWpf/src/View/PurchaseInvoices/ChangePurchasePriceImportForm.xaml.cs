/*
 * Dialog that changes an import line's purchase price through the FormImportViewModel passed in,
 * which is also the binding DataContext. The price box is focused on load. Both F5 and the button
 * save through ChangePurchasePrice and then close the window, but only when NewPurchasePrice is at
 * least 1.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangePurchasePriceImportForm.xaml
    /// </summary>
    public partial class ChangePurchasePriceImportForm : System.Windows.Window, ERP.Wpf.IxdaLorApp.IWindow
    {
        private FormImportViewModel FormImportViewModel;
        private readonly ERPServices _services;
        public ChangePurchasePriceImportForm(FormImportViewModel formImportViewModel)
        {
            InitializeComponent();
            FormImportViewModel = formImportViewModel;
            _services = new ERPServices();
            DataContext = FormImportViewModel;
            Loaded += PriceInvoiceForm_Loaded;
        }

        /// <summary>
        /// Selecting all the text lets the user overwrite the current price directly.
        /// </summary>
        private void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtPrice.Focus();
            TxtPrice.SelectAll();
        }
        public System.Collections.Generic.List<object> GetControles()
        {
            return new System.Collections.Generic.List<object>
            {
                TxtPrice,
            };
        }
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A price of 0.5 fails this check, so F5 saves nothing. Any other key, or an F5 that
            // fails the check, falls through to the base handler.
            if (e.Key == Key.F5 && FormImportViewModel.NewPurchasePrice >= 1)
            {
                await FormImportViewModel.ChangePurchasePrice();
                this.Close();
            }

            base.OnPreviewKeyDown(e);
        }

        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (FormImportViewModel.NewPurchasePrice >= 1)
            {
                await FormImportViewModel.ChangePurchasePrice();
                this.Close();
            }
        }
    }
}
