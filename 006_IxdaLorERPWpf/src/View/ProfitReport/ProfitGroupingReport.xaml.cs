/*
 * A modal window showing the profit grouping computed by the shared IndexViewModel; the
 * purchase-invoice screens set that view model's GroupingMode just before opening it. The grouping
 * loads once on Loaded and again whenever the refresh button is clicked, both through the same
 * view model call.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    /// <summary>
    /// Interaction logic for ProfitGroupingReport.xaml
    /// </summary>
    public partial class ProfitGroupingReport : Window,IWindow
    {
        private readonly IndexViewModel _viewModel;
        private ERPServices _services;
        public ProfitGroupingReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            _services = new ERPServices();
            this.DataContext = _viewModel;
            this.Loaded += PriceInvoiceForm_Loaded;
        }
        private async void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetProfitGroupingAsync();
        }

        public List<object> GetControles()
        {
            return new List<object>()
            {
               
            };
        }

        /// <summary>
        /// Reruns the same query as the Loaded handler, so the grid can be refreshed without
        /// reopening the window.
        /// </summary>
        private async void btnInsertw_Click(object sender, RoutedEventArgs e)
        {
           await _viewModel.GetProfitGroupingAsync();
        }
    }
}
