/*
 * Runs the balance sheet screen. The constructor makes a view model the data context and hooks
 * Loaded. On load the control disables itself and starts the animated waiting dots, which run
 * alongside the view model's load. When the load finishes it sets the shared flag that stops the
 * animation, then re-enables the control. The print button opens the report window only when both
 * assets and liabilities have rows.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Finance.Report;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports.BalanceSheet;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for BalanceSheet.xaml
    /// </summary>
    public partial class BalanceSheet : UserControl
    {
        private readonly ERPServices _service;
        private readonly IndexViewModel _viewModel;
        /// <summary>
        /// Set by the Loaded handler and read by Loading on each 250 ms tick, which makes the
        /// animation loop exit.
        /// </summary>
        private bool _isLoadComplete;
        public BalanceSheet()
        {
            InitializeComponent();
            _service = new ERPServices();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += BalanceSheet_Loaded;
        }

        private async void BalanceSheet_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            // Loading is not awaited. It runs until its first Task.Delay and then returns, so
            // LoadAsync starts while the dots keep animating.
            Loading();
            await _viewModel.LoadAsync();
            _isLoadComplete = true;
            this.IsEnabled = true;
        }
        public async void Loading()
        {
            string dot = "";
            // This caps the animation at 10000 ticks of 250 ms, about 41.7 minutes. After that the
            // labels are hidden even if loading has not finished.
            for (int i = 0; i < 10000; i++)
            {
                if (_isLoadComplete)
                {
                    break;
                }
                // Cycles "" to "." to ".." to "..." and back to "", so the dots complete one cycle
                // per second.
                switch (dot)
                {
                    case "":
                        dot = ".";
                        break;
                    case ".":
                        dot = "..";
                        break;
                    case "..":
                        dot = "...";
                        break;
                    case "...":
                        dot = "";
                        break;
                }
                LblDot.Content = dot;
                await Task.Delay(250);
            }
            LblWait.Visibility = Visibility.Hidden;
            LblDot.Visibility = Visibility.Hidden;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Both collections must be non-empty. If either has no rows, a no-data message is
            // shown instead of the report.
            if (_viewModel.Assets.Count > 0 && _viewModel.Liabilities.Count > 0)
            {
                new BalanceSheetsReport(_viewModel).Show();
            }
            else 
            { 
                _service.DisplayMessage(Messages.NoDataForPrint); 
            }
        }
    }
}
