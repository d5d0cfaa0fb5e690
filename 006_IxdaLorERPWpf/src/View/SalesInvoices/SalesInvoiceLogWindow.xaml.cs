/*
 * Declares a partial WPF Window class whose constructor body is empty.
 */
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    public partial class SalesInvoiceLogWindow : Window
    {
        public SalesInvoiceLogWindow()
        {
        }
    }
}
