/*
 * User control that creates its own DailySalesReportViewModel, binds it as the DataContext, and
 * asks it to load the daily sales report whenever the control's Loaded event fires.
 */
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesReports;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.SalesReports
{
    /// <summary>
    /// Interaction logic for DailySalesReport.xaml
    /// </summary>
    public partial class DailySalesReport : UserControl
    {
        private readonly DailySalesReportViewModel _viewModel;
        public DailySalesReport()
        {
            InitializeComponent();
            _viewModel = new();
            DataContext = _viewModel;

            Loaded += (s, e) => 
            {
                // GetAwaiter only obtains the awaiter, so the handler does not wait for the load
                // to finish.
                _viewModel.GetDailySalesReportAsync().GetAwaiter();
            };
        }
    }
}
