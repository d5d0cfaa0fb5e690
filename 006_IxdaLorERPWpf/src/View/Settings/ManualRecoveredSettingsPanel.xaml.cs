/*
 * The panel binds a view model it creates itself. On every Loaded it starts LoadAsync and drops
 * the task, so the handler returns before loading ends.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.ManualRecovered;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    /// <summary>Settings tab: manual returns of sales and purchases (ManualRecovered view model).</summary>
    public partial class ManualRecoveredSettingsPanel : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public ManualRecoveredSettingsPanel()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}
