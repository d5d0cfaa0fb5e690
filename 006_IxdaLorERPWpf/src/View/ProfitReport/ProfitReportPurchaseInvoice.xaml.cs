/*
 * A modal window listing profit per sales invoice in non-legacy mode, driven by the IndexViewModel
 * it receives from the report screen. The constructor sets that view model to non-legacy mode with
 * item grouping before binding, then per-invoice profit loads on Loaded and again on the refresh
 * button. A search button runs the view model's in-grid search, and a grouping button opens
 * ProfitGroupingReport over the same view model.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    /// <summary>
    /// Interaction logic for ProfitReportPurchaseInvoice.xaml
    /// </summary>
    public partial class ProfitReportPurchaseInvoice : Window,IWindow
    {
        private readonly IndexViewModel _viewModel;
        private ERPServices _services;
        public ProfitReportPurchaseInvoice(IndexViewModel viewModel)
        {
            InitializeComponent();

            this._viewModel = viewModel;

            // These settings remain on the shared view model after this window closes, because it
            // is the report screen's own instance.
            _viewModel.UseLegacyMode = false;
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

        private void btnGruping_Click(object sender, RoutedEventArgs e)
        {
            ProfitGroupingReport profitGrouping = new ProfitGroupingReport(_viewModel);
            profitGrouping.ShowDialog();
        }
    }
}
