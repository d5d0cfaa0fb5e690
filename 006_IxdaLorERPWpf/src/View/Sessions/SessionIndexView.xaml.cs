/*
 * Sessions list. It binds a new SessionIndexViewModel and, unlike the detail views, runs
 * SearchAsync rather than LoadAsync each time Loaded fires.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.View.Sessions;

/// <summary>
/// Interaction logic for SessionIndexView.xaml
/// </summary>
public partial class SessionIndexView : UserControl
{
    private readonly SessionIndexViewModel _viewModel;

    public SessionIndexView()
    {
        InitializeComponent();
        _viewModel = new SessionIndexViewModel();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.SearchAsync();
    }
}
