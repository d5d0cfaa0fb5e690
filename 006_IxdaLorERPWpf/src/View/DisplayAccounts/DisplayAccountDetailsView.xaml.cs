/*
 * Displays the detail rows for one account: the constructor builds the view model from the given
 * account and binds it, and the rows are fetched asynchronously once the window has loaded.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.AccountDetail.Report;
using IxdaLor.ERP.Wpf.ViewModel.DisplayAccountDetails;
using System.Linq;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.DisplayAccounts
{
    /// <summary>
    /// Interaction logic for DisplayAccountDetailsView.xaml
    /// </summary>
    public partial class DisplayAccountDetailsView : Window
    {
        private readonly ERPServices _services;
        private readonly IndexViewModel _viewModel;
        public DisplayAccountDetailsView(KeyValuePair account)
        {
            InitializeComponent();
            _services = new();
            _viewModel = new(account);
            this.DataContext = _viewModel;
            this.Loaded += async (s, e) =>
            {
                await _viewModel.SearchAccountDetailsAsync();
            };
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is offered only when there is at least one row. The report receives this
            // same view model, so it shows whatever the last search loaded.
            if (_viewModel.AccountDetailRows.Count() > 0)
            {
                var report = new AccountDetailReport(_viewModel);
                report.Show();
            }
            else
                _services.DisplayMessage(Messages.NoDataForPrint);
        }
    }
}
