/*
 * Company profiles panel that binds a new view model and awaits its LoadAsync in an async Loaded
 * handler, so a load exception is rethrown on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.CompanyProfiles;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class CompanyProfilesPanel : UserControl
    {
        private readonly CompanyProfilesViewModel _viewModel;

        public CompanyProfilesPanel()
        {
            InitializeComponent();
            _viewModel = new CompanyProfilesViewModel();
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }
    }
}
