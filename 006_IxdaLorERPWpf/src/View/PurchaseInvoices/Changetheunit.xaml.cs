/*
 * Window whose code-behind only loads its XAML layout, with no view model or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for Changetheunit.xaml
    /// </summary>
    public partial class Changetheunit : Window
    {
        public Changetheunit()
        {
            InitializeComponent();
        }
    }
}
