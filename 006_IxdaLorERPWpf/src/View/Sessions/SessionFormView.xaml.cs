using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.View.Sessions;

/// <summary>
/// Interaction logic for SessionFormView.xaml: opens and closes the cashier session.
/// </summary>
public partial class SessionFormView : UserControl
{
    private readonly SesionFormViewModel _viewModel;

    public SessionFormView()
    {
        InitializeComponent();
        _viewModel = new SesionFormViewModel();
        DataContext = _viewModel;
    }
}
