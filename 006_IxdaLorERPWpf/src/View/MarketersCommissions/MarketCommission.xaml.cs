/*
 * A view for market commissions that creates its own IndexViewModel, binds it as DataContext and
 * starts its load when shown.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.MarketsCommissions;

namespace IxdaLor.ERP.Wpf.View.MarketersCommissions;

/// <summary>
/// Interaction logic for MarketCommission.xaml
/// </summary>
public partial class MarketCommission : UserControl
{
    private readonly IndexViewModel _viewModel;
    public MarketCommission()
    {
        InitializeComponent();

        _viewModel = new IndexViewModel();
        DataContext = _viewModel;

        // The load is started without awaiting it, so Loaded returns immediately.
        Loaded += (s, e) => _ = _viewModel.LoadAsync();
    }
}
