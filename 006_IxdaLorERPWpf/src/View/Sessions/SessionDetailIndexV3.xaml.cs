/*
 * Session details, third variant. The view binds its own SessionIndexViewModelV3 and awaits
 * LoadAsync on every Loaded, including when the control is shown again.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.View.Sessions;

/// <summary>
/// Interaction logic for SessionDetailIndexV3.xaml
/// </summary>
public partial class SessionDetailIndexV3 : UserControl
{
    private readonly SessionIndexViewModelV3 _viewModel;

    public SessionDetailIndexV3()
    {
        InitializeComponent();
        _viewModel = new SessionIndexViewModelV3();
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }
}
