/*
 * Shows the income statement and, once loaded, disables the control while the view model loads,
 * with a cycling dot animation on screen. Loading is started without being awaited, so it runs
 * alongside LoadAsync on the UI thread. It checks _isLoadComplete every 250 ms, and the loaded
 * handler sets that flag after the load returns.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports.IncomeStatement;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for IncomeStatment.xaml
    /// </summary>
    public partial class IncomeStatment : UserControl
    {
        private readonly IndexViewModel _viewModel;
        /// <summary>
        /// Shared between the loaded handler and Loading; once true, Loading stops at its next tick
        /// and hides both labels.
        /// </summary>
        private bool _isLoadComplete = false;
        ERPServices _service;
        public IncomeStatment()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            _service = new ERPServices();
            this.DataContext = _viewModel;
            this.Loaded += IncomeStatement_Loaded;
        }
        private async void IncomeStatement_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsEnabled = false;
            this.Loading();
            await _viewModel.LoadAsync();
            _isLoadComplete = true;
            this.IsEnabled = true;
        }
        public async void Loading()
        {
            string dots = "";
            // The cap of 10000 ticks at 250 ms is about 2500 seconds. After that the labels hide
            // even if loading is still running.
            for (int i = 0; i < 10000; i++)
            {
                if (_isLoadComplete) {
                    break;
                }
                // Cycles "", ".", "..", "..." and then back to "".
                switch (dots)
                {
                    case "": dots = "."; break;
                    case ".": dots = ".."; break;
                    case "..": dots = "..."; break;
                    case "...": dots = ""; break;
                }

                LblDot.Content = dots;
                await Task.Delay(250); // animation speed
            }
            LblWait.Visibility = System.Windows.Visibility.Hidden;
            LblDot.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {

        }
    }
}
