/*
 * Session details, fourth variant. The view creates SessionIndexViewModelV4 as DataContext and
 * awaits its LoadAsync whenever the control is loaded.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.View.Sessions;

/// <summary>
/// Interaction logic for SessionDetailIndexV4.xaml
/// </summary>
public partial class SessionDetailIndexV4 : UserControl
{
    private readonly SessionIndexViewModelV4 _viewModel;

    public SessionDetailIndexV4()
    {
        InitializeComponent();
        _viewModel = new SessionIndexViewModelV4();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
