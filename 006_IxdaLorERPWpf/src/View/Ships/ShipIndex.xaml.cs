/*
 * Ships list. The view binds its own IndexViewModel and awaits LoadAsync every time Loaded fires.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Ships;

namespace IxdaLor.ERP.Wpf.View.Ships;

/// <summary>
/// Interaction logic for ShipIndex.xaml
/// </summary>
public partial class ShipIndex : UserControl
{
    private readonly IndexViewModel _viewModel;

    public ShipIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
