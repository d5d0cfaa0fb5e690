/*
 * Ship chandling catalog. A new CatalogViewModel is the DataContext, and its LoadAsync is awaited
 * in the Loaded handler, so the catalog reloads whenever the control is loaded.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

namespace IxdaLor.ERP.Wpf.View.ShipChandling;

/// <summary>
/// Interaction logic for ShipChandlingCatalog.xaml
/// </summary>
public partial class ShipChandlingCatalog : UserControl
{
    private readonly CatalogViewModel _viewModel;

    public ShipChandlingCatalog()
    {
        InitializeComponent();
        _viewModel = new CatalogViewModel();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
