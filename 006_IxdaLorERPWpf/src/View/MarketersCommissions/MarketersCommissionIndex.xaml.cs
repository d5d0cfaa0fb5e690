/*
 * A view for marketers' commissions that binds its own IndexViewModel, from the
 * MarketersCommissions namespace, and starts loading it once loaded.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.MarketersCommissions;

namespace IxdaLor.ERP.Wpf.View.MarketersCommissions;

/// <summary>
/// Interaction logic for MarketersCommissionIndex.xaml
/// </summary>
public partial class MarketersCommissionIndex : UserControl
{
    private readonly IndexViewModel _viewModel;
    public MarketersCommissionIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        // The task is discarded, so load failures are not observed in this handler.
        Loaded += (s, e) => _ = _viewModel.LoadAsync();
    }
}
