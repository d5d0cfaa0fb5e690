/*
 * Lets the user enter a replacement price through a ChangePriceViewModel and hands it to whichever
 * sales view model built the window. That view model is then told to apply the price through
 * OnNewPriceChange.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    public partial class TouchPriceView : Window
    {
        private readonly FormViewModel _touchSalesViewModel;
        private readonly SecondFormViewModel _touchSecondSalesViewModel;
        private readonly ChangePriceViewModel _priceViewModel;
        private readonly ERPServices _services;

        public TouchPriceView(FormViewModel touchSalesViewModel)
        {
            InitializeComponent();
            _services = new ERPServices();
            _touchSalesViewModel = touchSalesViewModel;
            _priceViewModel = new ChangePriceViewModel();
            DataContext = _priceViewModel;
        }

        public TouchPriceView(SecondFormViewModel touchSecondSalesViewModel)
        {
            InitializeComponent();
            _services = new ERPServices();
            _touchSecondSalesViewModel = touchSecondSalesViewModel;
            _priceViewModel = new ChangePriceViewModel();
            DataContext = _priceViewModel;
        }

        /// <summary>
        /// NewPrice is assigned before OnNewPriceChange is called, so the view model already holds
        /// the entered value when that call runs. The window closes only after both steps, and with
        /// neither view model set the click has no effect.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_touchSalesViewModel != null)
            {
                _touchSalesViewModel.NewPrice = _priceViewModel.DecimalNewPrice;
                _touchSalesViewModel.OnNewPriceChange();
                Close();
                return;
            }

            if (_touchSecondSalesViewModel != null)
            {
                _touchSecondSalesViewModel.NewPrice = _priceViewModel.DecimalNewPrice;
                _touchSecondSalesViewModel.OnNewPriceChange();
                Close();
            }
        }
    }
}
