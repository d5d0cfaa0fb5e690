/*
 * Help video settings list that binds its view model, wires the screen combo box's text filter to
 * that view model, and starts loading on each Loaded event.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.HelpVideo;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class HelpVideoIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public HelpVideoIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;

            // Each piece of text typed into the combo box is passed to FilterScreens, which
            // supplies the matching entries.
            ScreenCombo.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.FilterScreens(s));

            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}
