/*
 * Code-behind for a user control that adds no logic beyond loading its XAML-defined layout in the
 * constructor.
 */
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for PurchaseInvoicesForm2.xaml
    /// </summary>
    public partial class PurchaseInvoicesForm2 : UserControl
    {
        public PurchaseInvoicesForm2()
        {
            InitializeComponent();
        }
    }
}
