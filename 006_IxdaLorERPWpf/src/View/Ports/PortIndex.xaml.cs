/*
 * Ports list. It binds a new IndexViewModel and awaits LoadAsync inside an async Loaded handler,
 * so the load repeats whenever the control is loaded again.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Ports;

namespace IxdaLor.ERP.Wpf.View.Ports;

/// <summary>
/// Interaction logic for PortIndex.xaml
/// </summary>
public partial class PortIndex : UserControl
{
    private readonly IndexViewModel _viewModel;

    public PortIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
