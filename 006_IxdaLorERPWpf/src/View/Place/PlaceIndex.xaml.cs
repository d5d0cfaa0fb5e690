/*
 * Place screen. A FormViewModel built over this IWindow is the DataContext, and LoadAsync is
 * awaited on every Loaded. GetControles returns the four name boxes in order, country first and
 * street last.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Place;

namespace IxdaLor.ERP.Wpf.View.Place;

/// <summary>
/// Interaction logic for PlaceIndex.xaml: countries, cities, areas (locations) and streets.
/// </summary>
public partial class PlaceIndex : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;

    public PlaceIndex()
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this);
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }

    public List<object> GetControles() => [TxtCountryName, TxtCityName, TxtLocationName, TxtStreetName];
}
