/*
 * Collects a new invoice discount through its own ChangeDiscountViewModel. On the button click it
 * writes the decimal result to whichever of the two sales view models the window was constructed
 * with, then closes.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    public partial class TouchDiscountView : Window
    {
        private readonly FormViewModel _touchSalesViewModel;
        private readonly SecondFormViewModel _touchSecondSalesViewModel;
        private readonly ChangeDiscountViewModel _discountViewModel;

        public TouchDiscountView(FormViewModel touchSalesViewModel)
        {
            InitializeComponent();
            _touchSalesViewModel = touchSalesViewModel;
            _discountViewModel = new ChangeDiscountViewModel();
            DataContext = _discountViewModel;
        }

        public TouchDiscountView(SecondFormViewModel touchSecondSalesViewModel)
        {
            InitializeComponent();
            _touchSecondSalesViewModel = touchSecondSalesViewModel;
            _discountViewModel = new ChangeDiscountViewModel();
            DataContext = _discountViewModel;
        }

        /// <summary>
        /// Only the view model passed to the constructor is non-null, and the early return keeps
        /// the first branch from falling through; if neither is set, the click does nothing and the
        /// window stays open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_touchSalesViewModel != null)
            {
                _touchSalesViewModel.InvoiceReduction = _discountViewModel.DecimalNewDiscount;
                Close();
                return;
            }

            if (_touchSecondSalesViewModel != null)
            {
                _touchSecondSalesViewModel.InvoiceReduction = _discountViewModel.DecimalNewDiscount;
                Close();
            }
        }
    }
}
