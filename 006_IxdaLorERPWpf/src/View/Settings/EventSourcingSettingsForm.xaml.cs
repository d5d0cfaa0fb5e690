/*
 * Event-sourcing settings panel that binds its own view model and starts LoadAsync on each Loaded
 * event, discarding the returned task.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.EventSourcing;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class EventSourcingSettingsForm : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public EventSourcingSettingsForm()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}
