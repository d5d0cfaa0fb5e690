/*
 * Measure unit list. The view passes itself, an IWindow whose GetControles returns the name box,
 * to its IndexViewModel. On Loaded, GetAwaiter only fetches an awaiter, so the load runs without
 * being waited for.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.MeasureUnit;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.MeasureUnit;

/// <summary>
/// Interaction logic for MeasureUnitIndex.xaml
/// </summary>
public partial class MeasureUnitIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;

    public MeasureUnitIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
    }

    public List<object> GetControles()
    {
        return new List<object> { TxtName };
    }
}
