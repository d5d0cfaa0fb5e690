/*
 * Auto-reorder settings panel that makes its view model the DataContext and starts LoadAsync each
 * time Loaded fires, discarding the task instead of awaiting it.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Settings.AutoReorder;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class AutoReorderSettingsForm : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public AutoReorderSettingsForm()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}
