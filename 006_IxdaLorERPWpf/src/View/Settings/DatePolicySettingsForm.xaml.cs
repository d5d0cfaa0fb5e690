/*
 * Date policy settings panel: creates its view model, sets it as DataContext, and starts LoadAsync
 * on every Loaded without waiting for it to finish.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel.Settings.DatePolicy;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class DatePolicySettingsForm : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public DatePolicySettingsForm()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}
