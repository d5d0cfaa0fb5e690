/*
 * Shows the trial balance in a UserControl. On Loaded it disables itself, starts a dot animation,
 * waits for the view model to load the rows, and then enables itself again. The _isLoadComplete
 * flag, set once loading ends, is what stops the animation. The print button opens an
 * AccountingReport window with the same view model.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for TrialBalance.xaml
    /// </summary>
    public partial class TrialBalance : UserControl
    {
        private IndexViewModel _viewModel;
        private bool _isLoadComplete = false;
        ERPServices _service;
        public TrialBalance()
        {
            InitializeComponent();

            _viewModel = new IndexViewModel();
            this.DataContext = _viewModel;

            _service = new ERPServices();

            this.Loaded += TrialBalance_Loaded;
        }

        private async void TrialBalance_Loaded(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;

            // Loading is not awaited: it runs until its first delay and then keeps going alongside
            // the load.
            Loading();
            await _viewModel.LoadTrialBalanceAsync();
            _isLoadComplete = true;

            IsEnabled = true;
        }
        public async void Loading()
        {
            string index = "";
            // Cycles the label through empty, one, two and three dots every 250 ms, checking the
            // flag before each step. The 10000-step limit caps the animation at about 2500
            // seconds. After that the labels are hidden even if loading is still running.
            for (int i = 0; i < 10000; i++)
            {
                if (_isLoadComplete)
                    break;
                switch (index)
                {
                    case "":
                        index = ".";
                        break;
                    case ".":
                        index = "..";
                        break;
                    case "..":
                        index = "...";
                        break;
                    case "...":
                        index = "";
                        break;
                    default:
                        break;
                }
                LblDot.Content = index;
                await Task.Delay(250);
            }
            LblWait.Visibility = Visibility.Hidden;
            LblDot.Visibility = Visibility.Hidden;
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // When there are no rows, the NoDataForPrint message is shown instead of opening a
            // report.
            if (_viewModel.TrialBalanceRows.Count() > 0)
                new Report.AccountingReport(_viewModel).Show();
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }
    }
}
