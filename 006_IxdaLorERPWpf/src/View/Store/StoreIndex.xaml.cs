using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Store;

/// <summary>
/// Interaction logic for StoreIndex.xaml: the list of warehouses over the warehouse view model.
/// </summary>
public partial class StoreIndex : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;

    public StoreIndex()
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this);
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }

    public List<object> GetControles()
    {
        return new List<object> { SearchName };
    }
}
