/*
 * A tab page showing one kind of profit drill-down: it builds its own view model from the shared
 * report view model and the chosen kind, then fits the grid to that kind. Column headers and the
 * visibility of the quantity and operation columns are set in code from the view model's
 * properties, since they differ per kind. The group-name header is refreshed whenever the view
 * model reports a change to it, and data loads once the control has been loaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    public partial class ProfitDrillDownForm : UserControl, IWindow
    {
        private readonly ProfitDrillViewModel _viewModel;

        public string ScreenTitle => _viewModel.Title;

        public ProfitDrillDownForm(IndexViewModel parent, ProfitDrillKind kind)
        {
            InitializeComponent();
            _viewModel = new ProfitDrillViewModel(parent, kind);
            DataContext = _viewModel;
            ColCounterparty.Header = _viewModel.CounterpartyHeader;
            ColGroupName.Header = _viewModel.GroupNameHeader;
            // Both quantity columns share one visibility value, so they are always shown or hidden
            // together.
            var quantityVisibility = _viewModel.ShowQuantity ? Visibility.Visible : Visibility.Collapsed;
            ColQuantity.Visibility = quantityVisibility;
            ColGroupQuantity.Visibility = quantityVisibility;
            if (!_viewModel.ShowOperationColumns)
            {
                ColOperationType.Visibility = Visibility.Collapsed;
            }
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Loaded += ProfitDrillDownForm_Loaded;
        }

        private async void ProfitDrillDownForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProfitDrillViewModel.GroupNameHeader))
            {
                ColGroupName.Header = _viewModel.GroupNameHeader;
            }
        }

        public System.Collections.Generic.List<object> GetControles()
        {
            return new List<object>();
        }
    }
}
