/*
 * The main profit report screen, which owns the IndexViewModel shared by every profit dialog and
 * drill-down tab opened from it. Searching disables the whole control and runs an animated
 * please-wait label alongside the view model's search, with a flag telling the animation loop when
 * to stop. Clicking the cards opens either a purchase-invoice profit dialog, whose variant depends
 * on a setting, or a drill-down tab for one expense or discount kind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    public partial class ProfitReportIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;
        /// <summary>
        /// Set by Button_Click when the search finishes; Loading checks it on every tick and clears
        /// it on exit.
        /// </summary>
        private bool _isLoadComplete = false;
        private static string message => TranslationSource.Instance["PleaseWaitLabel"];

        public ProfitReportIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Cycles the label through four stages ("", ".", "..", "...") every 250 ms until the flag
        /// is set or 10,000 ticks pass, roughly 2,500 seconds or about 41 minutes, then hides the
        /// label.
        /// </summary>
        public async void Loading()
        {
            string n = "";
            for (int i = 0; i < 10000; i++)
            {
                if (_isLoadComplete == true)
                    break;
                switch (n)
                {
                    case "":
                        n = ".";
                        break;
                    case ".":
                        n = "..";
                        break;
       case "..":
                        n = "...";
                        break;
                    case "...":
                        n = "";
                        break;
                }
                LblWait.Content = n + message;
                await Task.Delay(250);
            }
            // Clearing the flag lets a later search run its animation; left true, the next Loading
            // call would exit on its first tick.
            _isLoadComplete = false;
            LblWait.Visibility = Visibility.Hidden;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            LblWait.Visibility = Visibility.Visible;
            // Not awaited: the animation and the search both run on the UI thread, taking turns at
            // each await.
            Loading();
            await _viewModel.SearchAsync();
            // Loading notices this at its next tick, up to 250 ms later, and only then hides the
            // label.
            _isLoadComplete = true;
            IsEnabled = true;

        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var useLegacy = ERPSettingProperty.UseLegacyProfitReportPurchaseInvoice;
            var helper = Properties.Settings.Default.UseLegacyProfitReportPurchaseInvoice;
            var treasury= ERPSettingProperty.TreasuryId;
            // The legacy setting selects the V2 window, which switches the shared view model into
            // legacy mode; the other window switches it out.
            if (useLegacy)
            {
                ProfitReportPurchaseInvoiceV2 formV2 = new ProfitReportPurchaseInvoiceV2(_viewModel);
                formV2.ShowDialog();
            }
            else
            {
                ProfitReportPurchaseInvoice form = new ProfitReportPurchaseInvoice(_viewModel);
                form.ShowDialog();

            }

        }

        private void StackPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // The general expenses card opens a drill-down tab, not the GeneralExpensesForm
            // window.
            OpenDrillDown(ProfitDrillKind.GeneralExpenses);
        }

        private void OpenDrillDown(ProfitDrillKind kind)
        {
            var view = new ProfitDrillDownForm(_viewModel, kind);
            TabHost.Open("ProfitDrillDown", view, view.ScreenTitle, replace: true);
        }

        private void EarnedDiscountCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrillDown(ProfitDrillKind.EarnedDiscount);
        }

        private void AllowedDiscountCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrillDown(ProfitDrillKind.AllowedDiscount);
        }

        private void WagesAndSalariesCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrillDown(ProfitDrillKind.WagesAndSalaries);
        }

        private void DamagesCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrillDown(ProfitDrillKind.Damages);
        }

        private void AdjustmentsCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrillDown(ProfitDrillKind.Adjustments);
        }
    }
}
