/*
 * List page for manual recovered purchases, with IndexViewModel as its DataContext, loaded each
 * time the control raises Loaded. Print needs a selected row: it first loads that row's detail
 * lines into the view model and then opens the report window from the same view model. Edit opens
 * the selected purchase's form in a workspace tab, or switches to the tab that is already open for
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases;

public partial class ManualRecoveredPurchaseIndex : UserControl
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;

    public ManualRecoveredPurchaseIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        _service = new ERPServices();
        // GetAwaiter does not wait, so loading starts and the handler returns immediately.
        Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
    }

    private async void Button_Print_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedManualRecoveredPurchase != null)
        {
            // This must finish before the report is built, because the report constructor copies
            // DetailRows into its table at that point.
            await _viewModel.LoadSelectedDetailsAsync();
            Report.ManualRecoveredPurchaseReport report = new Report.ManualRecoveredPurchaseReport(_viewModel);
            report.Show();

        }
        else
        {
            // Message display
            _service.DisplayMessage(ERP.Core.Resources.Messages.SelectRecovryPurchaseInvoic);
        }
    }

    private void Button_Edit_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedManualRecoveredPurchase == null)
        {
            _service.DisplayMessage(ERP.Core.Resources.Messages.SelectRecovryPurchaseInvoic);
            return;
        }

        Core.Models.ManualRecoveredPurchases.OutputModel selected = _viewModel.SelectedManualRecoveredPurchase;
        // The key depends only on the purchase id, for example
        // "ManualRecoveredPurchaseFormEdit:42", so repeated Edit clicks reuse the same tab.
        string tabKey = $"ManualRecoveredPurchaseFormEdit:{selected.Id}";
        ViewModel.TabPanelViewModel? host = ViewModel.TabPanelViewModel.Current;
        // When there is no current tab host, existing is null and a new tab is opened through
        // TabHost.
        ViewModel.Workspace.WorkspaceTab? existing = host?.WorkspaceTabs.FirstOrDefault(t => t.Key == tabKey);
        if (existing != null)
        {
            host!.SelectedWorkspaceTab = existing;
            return;
        }

        ManualRecoveredPurchaseForm form = new ManualRecoveredPurchaseForm(selected.Id, _viewModel);
        // The tab title uses the purchase number. The lambda lets TabHost subscribe its own
        // handler to the form's CloseRequested event.
        Helpers.Tabs.TabHost.Open(tabKey, form,
            string.Format(TranslationSource.Instance["EditManualRecoveredPurchaseTabTitleFormat"], selected.Number),
            h => form.CloseRequested += h, true);
    }
}
