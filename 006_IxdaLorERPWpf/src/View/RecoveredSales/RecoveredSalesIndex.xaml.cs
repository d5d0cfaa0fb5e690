/*
 * List view of recovered sales, backed by an IndexViewModel that is loaded when the control
 * appears. The report button opens a non-modal report window for the selected sale. The edit
 * button opens a RecoveredSalesEditForm in a workspace tab, reusing that sale's tab if one is
 * already open.
 */
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for RecoveredSalesIndex.xaml
/// </summary>
public partial class RecoveredSalesIndex : UserControl
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;

    public RecoveredSalesIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        _service = new ERPServices();
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedRecoveredSale != null)
        {
            Report.RecoveredSaleReport report = new(_viewModel);
            report.Show();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectRecoveredSales);
        }
    }

    private void Button_Edit_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedRecoveredSale == null)
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectRecoveredSales);
            return;
        }

        // The key ties a tab to one sale's Id, so a second click for the same sale finds the tab
        // below instead of opening another.
        var key = $"RecoveredSaleEdit:{_viewModel.SelectedRecoveredSale.Id}";

        // reuse existing tab if still open
        var vm = TabPanelViewModel.Current;
        // When TabPanelViewModel.Current is null, existing is null as well, and a new tab is
        // opened.
        var existing = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
        if (existing is not null)
        {
            vm!.SelectedWorkspaceTab = existing;
            return;
        }

        TabHost.Open(key, new RecoveredSalesEditForm(_viewModel.SelectedRecoveredSale.Id), TranslationSource.Instance["EditRecoveredSaleTitle"], true);
    }
}
