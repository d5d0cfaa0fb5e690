/*
 * Collects a new paid amount through a ChangePaidValueViewModel bound as the data context. On the
 * button click it copies the decimal value into PaidValue of the sales view model passed to the
 * constructor, then closes the window.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    public partial class TouchPaidValueView : Window
    {
        private readonly FormViewModel _touchSalesViewModel;
        private readonly SecondFormViewModel _touchSecondSalesViewModel;
        private readonly ChangePaidValueViewModel _viewModel;

        public TouchPaidValueView(FormViewModel touchSalesViewModel)
        {
            InitializeComponent();
            _touchSalesViewModel = touchSalesViewModel;
            _viewModel = new ChangePaidValueViewModel();
            DataContext = _viewModel;
        }

        public TouchPaidValueView(SecondFormViewModel touchSecondSalesViewModel)
        {
            InitializeComponent();
            _touchSecondSalesViewModel = touchSecondSalesViewModel;
            _viewModel = new ChangePaidValueViewModel();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Whichever constructor ran leaves the other sales view model null, so only one branch
        /// applies; with neither set, nothing is written and the window stays open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_touchSalesViewModel != null)
            {
                _touchSalesViewModel.PaidValue = _viewModel.DecimalNewPaidValue;
                Close();
                return;
            }

            if (_touchSecondSalesViewModel != null)
            {
                _touchSecondSalesViewModel.PaidValue = _viewModel.DecimalNewPaidValue;
                Close();
            }
        }
    }
}
