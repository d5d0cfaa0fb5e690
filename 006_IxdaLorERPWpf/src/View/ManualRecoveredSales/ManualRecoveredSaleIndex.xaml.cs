/*
 * Code-behind for the list of manual recovered sales. Its IndexViewModel loads on Loaded and
 * supplies the selected record to the Print and Edit buttons. Print loads that record's details
 * and opens a report window over the view model. Edit opens the record in a workspace tab, with
 * one tab per record id. Both buttons show the same selection message when nothing is selected.
 */
using MahApps.Metro.Controls.Dialogs;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredSales
{
    public partial class ManualRecoveredSaleIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;
        private readonly IxdaLorApp.ERPServices _service;

        public ManualRecoveredSaleIndex()
        {
            InitializeComponent();
            _viewModel = new();
            DataContext = _viewModel;
            _service = new();
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        private async void Button_Print_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedManualRecoveredSale != null)
            {
                // Details are loaded before the report is built, because the report constructor
                // reads DetailRows from this view model.
                await _viewModel.LoadSelectedDetailsAsync();
                new ManualRecoveredSaleReport(_viewModel).Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectRecoveredSales);
            }
        }

        private void Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedManualRecoveredSale == null)
            {
                _service.DisplayMessage(Messages.SelectRecoveredSales);
                return;
            }

            var selected = _viewModel.SelectedManualRecoveredSale;
            // The key embeds the record id, so editing the same sale twice reuses one tab.
            string key = $"ManualRecoveredSaleFormEdit:{selected.Id}";

            var tabPanel = TabPanelViewModel.Current;
            // When no tab panel is current, existing stays null and a new tab is opened.
            var existing = tabPanel?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            if (existing != null)
            {
                tabPanel.SelectedWorkspaceTab = existing;
                return;
            }

            // Passing this index view model lets the edit form refresh the list it came from.
            var form = new ManualRecoveredSaleForm(selected.Id, _viewModel);
            // The subscribe callback lets the tab host attach its handler to the form's
            // CloseRequested.
            TabHost.Open(key,
                form,
                string.Format(TranslationSource.Instance["EditManualRecoveredSaleTabTitleFormat"], selected.Number),
                h => form.CloseRequested += h,
                true);
        }
    }
}
