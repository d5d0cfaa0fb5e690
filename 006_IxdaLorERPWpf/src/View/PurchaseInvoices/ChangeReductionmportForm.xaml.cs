/*
 * Dialog for changing an import line's reduction, with the given FormImportViewModel as
 * DataContext. The entry box, named TxtPrice, gets focus and full selection on load. F5 or the
 * button then awaits ChangeReduction and closes the window, but only when NewReduction is at least
 * 1.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Input;


namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ChangeReductionmportForm.xaml
    /// </summary>
    public partial class ChangeReductionmportForm : System.Windows.Window, ERP.Wpf.IxdaLorApp.IWindow
    {
        private FormImportViewModel FormImportViewModel;
        private readonly ERPServices _services;
        public ChangeReductionmportForm(FormImportViewModel formImportViewModel)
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
        public System.Collections.Generic.List<object> GetControles()
        {
            return new System.Collections.Generic.List<object>
            {
                TxtPrice,
            };
        }
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A reduction below 1, such as 0, makes F5 do nothing here and leaves the window open.
            // Every key then goes on to the base handler.
            if (e.Key == Key.F5 && FormImportViewModel.NewReduction >= 1)
            {
                await FormImportViewModel.ChangeReduction();
                this.Close();
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Applies the same check as F5, so the save and the close happen together or not at all.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (FormImportViewModel.NewReduction >= 1)
            {
                await FormImportViewModel.ChangeReduction();
                this.Close();
            }
        }
    }
}
