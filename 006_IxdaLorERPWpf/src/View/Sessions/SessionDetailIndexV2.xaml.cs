/*
 * Session details, second variant. A new SessionIndexViewModelV2 is the DataContext, and its
 * LoadAsync is awaited each time the control raises Loaded.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.View.Sessions;

/// <summary>
/// Interaction logic for SessionDetailIndexV2.xaml
/// </summary>
public partial class SessionDetailIndexV2 : UserControl
{
    private readonly SessionIndexViewModelV2 _viewModel;

    public SessionDetailIndexV2()
    {
        InitializeComponent();
        _viewModel = new SessionIndexViewModelV2();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
