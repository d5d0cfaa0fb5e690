/*
 * Marketers list. It binds a new IndexViewModel and starts LoadAsync on each Loaded, discarding
 * the task instead of waiting for it.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Marketers;

namespace IxdaLor.ERP.Wpf.View.Marketers;

/// <summary>
/// Interaction logic for MarketersIndex.xaml
/// </summary>
public partial class MarketersIndex : UserControl
{
    private readonly IndexViewModel _viewModel;

    public MarketersIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        Loaded += (s, e) => _ = _viewModel.LoadAsync();
    }
}
