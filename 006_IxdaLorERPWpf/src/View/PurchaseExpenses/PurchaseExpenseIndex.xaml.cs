/*
 * A modal window listing purchase expenses from the purchase-invoice FormViewModel it is given;
 * the expenses load when the window loads, and both of its buttons simply close it.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseExpenses
{
    public partial class PurchaseExpenseIndex : Window, IWindow
    {
        private FormViewModel _viewModel;
        public PurchaseExpenseIndex(FormViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            this.DataContext = this._viewModel;
            // Fetching on Loaded rather than in the constructor lets the window appear first,
            // since the async lambda returns at its first await.
            this.Loaded += async (s, e) =>
            {
                await this._viewModel.GetExpensesAsync();
            };

        }
        public System.Collections.Generic.List<object> GetControles()
        {
            // TxtName is the one control this window exposes through IWindow.
            return new List<object> { TxtName };
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
