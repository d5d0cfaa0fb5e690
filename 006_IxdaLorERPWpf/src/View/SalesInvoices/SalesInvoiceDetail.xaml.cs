/*
 * Fills the invoice detail window's text fields once from an invoice grid row, during
 * construction. Nothing is bound, so later changes to the row do not show up here.
 */
namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    using System.Windows;
    using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

    /// <summary>
    /// Interaction logic for SalesInvoiceDetail.xaml
    /// </summary>
    public partial class SalesInvoiceDetail : Window
    {
        public SalesInvoiceDetail(InvoiceGridRow saleInvoice)
        {
            InitializeComponent();
            FillData(saleInvoice);
        }
        private void FillData(InvoiceGridRow saleInvoice)
        {
            // A null row throws at this first access.
            TxtNumber.Text = saleInvoice.Number.ToString();
            TxtDate.Text = saleInvoice.StrDate;
            TxtTargetAccountName.Text = saleInvoice.TargetAccountName;
            TxtType.Text = saleInvoice.StrType;

            // Amounts use their default ToString rather than the fixed N3 format of the multi
            // payment window.
            TxtTotalValue.Text = saleInvoice.TotalValue.ToString();
            TxtTotalReduction.Text = saleInvoice.TotalReduction.ToString();
            TxtNetValue.Text = saleInvoice.NetValue.ToString();
            TxtPaidValue.Text = saleInvoice.PaidValue.ToString();

            TxtPaymentAccountName.Text = saleInvoice.PaymentAccountName;
            TxtUserName.Text = saleInvoice.UserName;
            TxtNote.Text = saleInvoice.Note;
        }
    }
}
