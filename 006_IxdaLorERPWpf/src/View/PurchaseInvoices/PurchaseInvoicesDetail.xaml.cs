/*
 * Opens a window that shows one purchase invoice grid row. The constructor builds the XAML-defined
 * controls and then copies each of the row's values into its text box once, so later changes to
 * the row do not appear in the window.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for PurchaseInvoicesDetail.xaml
    /// </summary>
    public partial class PurchaseInvoicesDetail : Window
    {
        public PurchaseInvoicesDetail(PurchaseInvoiceGridRow purchaseInvoice)
        {
            InitializeComponent();
            // FillData has to run after InitializeComponent, because the named text boxes are not
            // assigned until the XAML has loaded.
            FillData(purchaseInvoice);
        }

        private void FillData(PurchaseInvoiceGridRow purchaseInvoice)
        {
            TxtNumber.Text = purchaseInvoice.Number.ToString();
            // The date and payment type come from the row's ready-made string properties, so their
            // formatting is set by the row rather than here.
            TxtDate.Text = purchaseInvoice.StrDate;
            TxtAccountName.Text = purchaseInvoice.AccountName;
            TxtType.Text = purchaseInvoice.StrPaymentType;
            TxtCurrencyName.Text = purchaseInvoice.CurrencyName;
            TxtTotel.Text = purchaseInvoice.Totel.ToString();
            TxtPaymentMethod.Text = purchaseInvoice.PaymentMethod;
            TxtTotelReduction.Text = purchaseInvoice.TotelReduction.ToString();
            TxtTotelExpenses.Text = purchaseInvoice.TotelExpenses.ToString();
            TxtTotelLiby.Text = purchaseInvoice.TotelLiby.ToString();
            TxtSupplierInvoiceNumber.Text = purchaseInvoice.SupplierInvoiceNumber;
            TxtPaidValue.Text = purchaseInvoice.PaidValue.ToString();
        }
    }
}
