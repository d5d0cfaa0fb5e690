/*
 * An index of manufacturing processes whose data loads, without being awaited, when the control
 * appears. The edit button opens a form tab for the selected process. The tab key includes the
 * process id, so a process that is already open gets focus instead of a second tab. The tab's
 * callback re-runs the index search. With nothing selected, it shows a message through ERPServices
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.Tabs;


namespace IxdaLor.ERP.Wpf.View.ManufacturingProcesses;

/// <summary>
/// Interaction logic for ManufacturingIndex.xaml
/// </summary>
public partial class ManufacturingIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;
    public ManufacturingIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        _service= new ERPServices();
        DataContext = _viewModel;

        // The load task is discarded, so Loaded does not wait for it, and exceptions from it are
        // not seen here.
        Loaded += (s, e) => _ = _viewModel.LoadAsync();
    }

    public List<object> GetControles()
    {
        return new List<object>();
    }

    private void EditManufacturingProcess_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.ManufacturingSelectedRow != null)
        {
            // A key such as "ManufacturingForm:" plus the process id ties one tab to one process.
            // Editing a different process gives a different key.
            var key = $"ManufacturingForm:{_viewModel.ManufacturingSelectedRow.Id}";
            var vm = TabPanelViewModel.Current;
            var existing = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            // If a tab with this key is already open, it is selected and the method returns before
            // a new form is built.
            if (existing != null) { vm!.SelectedWorkspaceTab = existing; return; }
            // The callback passed to OpenThen runs SearchAsync again without awaiting it, so the
            // index can refresh its rows.
            TabHost.OpenThen(key, new ManufacturingForm(_viewModel.ManufacturingSelectedRow.Id), TranslationSource.Instance["EditManufacturingProcessTabTitle"], () => _ = _viewModel.SearchAsync());

        }
        else
        {
            _service.DisplayMessage(TranslationSource.Instance["SelectManufacturingProcess"]);
        }
    }
}
