/*
 * The legacy-mode counterpart of the purchase-invoice profit window: it shares the report screen's
 * IndexViewModel, turns on legacy mode with item grouping, and loads per-invoice profit on Loaded
 * and on refresh. Unlike the other window it has two grouping buttons, each setting the view
 * model's GroupingMode before opening ProfitGroupingReport on the same instance.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    /// <summary>
    /// Interaction logic for ProfitReportPurchaseInvoiceV2.xaml
    /// </summary>
    public partial class ProfitReportPurchaseInvoiceV2 : Window,IWindow
    {
        private readonly IndexViewModel _viewModel;
        private ERPServices _services;
        public ProfitReportPurchaseInvoiceV2(IndexViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            // Set before binding and before Loaded fires, so the first fetch already runs with
            // legacy mode on.
            _viewModel.UseLegacyMode = true;
            _viewModel.GroupingMode = ProfitGroupingMode.ByItem;
            _services = new ERPServices();
            this.DataContext = _viewModel;
            this.Loaded += PriceInvoiceForm_Loaded;
        }
        private async void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetProfitOfEverySalesInvoicesAsync();
        }

        public List<object> GetControles()
        {
            return new List<object>()
            {
               
            };
        }

        private async void btnInsertw_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetProfitOfEverySalesInvoicesAsync();
        }

        private async void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.SearchInGridAsync();
        }

        private void btnGroupingItems_Click(object sender, RoutedEventArgs e)
        {
            // Resetting to ByItem is needed because the payment button may have left the shared
            // mode at ByPaymentAndCustomer.
            _viewModel.GroupingMode = ProfitGroupingMode.ByItem;
            ProfitGroupingReport profitGrouping = new ProfitGroupingReport(_viewModel);
            profitGrouping.ShowDialog();
        }

        private void btnGroupingPayment_Click(object sender, RoutedEventArgs e)
        {
            // The mode stays ByPaymentAndCustomer after the dialog closes until another button or
            // window resets it.
            _viewModel.GroupingMode = ProfitGroupingMode.ByPaymentAndCustomer;
            ProfitGroupingReport profitGrouping = new ProfitGroupingReport(_viewModel);
            profitGrouping.ShowDialog();
        }
    }
}
