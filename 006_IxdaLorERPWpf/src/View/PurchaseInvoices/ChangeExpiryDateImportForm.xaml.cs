/*
 * Dialog for entering a new expiry date for an imported item, bound to the shared
 * FormImportViewModel. Pressing Enter and clicking the button do the same thing. If NewExpiryDate
 * is set, ChangeExpiryDate is awaited and the window then closes. If the date is still at its
 * default value, the window stays open and nothing is changed.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangeExpiryDateImportForm.xaml
    /// </summary>
    public partial class ChangeExpiryDateImportForm : Window, IWindow
    {
        private FormImportViewModel FormImportViewModel { get; set; }
        ERPServices _services;
        public ChangeExpiryDateImportForm(FormImportViewModel formImportViewModel)
        {
            InitializeComponent();
            FormImportViewModel = formImportViewModel;
            _services = new ERPServices();
            DataContext = FormImportViewModel;
            Loaded += PriceInvoiceForm_Loaded;
        }

        private void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public List<object?> GetControles()
        {
            return new List<object?> { };
        }
        /// <summary>
        /// Enter is not marked as handled, so the base handler and the focused control still
        /// receive it after the date is applied.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // A date left at its default value means nothing was chosen, so no change is made.
                if (FormImportViewModel.NewExpiryDate != default)
                {
                    await FormImportViewModel.ChangeExpiryDate();
                    this.Close();
                }
            }
            base.OnPreviewKeyDown(e);
        }

        

        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (FormImportViewModel.NewExpiryDate != default)
            {
                await FormImportViewModel.ChangeExpiryDate();
                this.Close();
            }
        }
    }
}
