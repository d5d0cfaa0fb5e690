/*
 * Lists inventory movements through an index view model that loads when the control is loaded, and
 * opens a report for the selected movement. When no row is selected, the button shows the
 * select-movement message instead of building the report.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;
namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for InventoryMovmentIndex.xaml
    /// </summary>
    public partial class InventoryMovmentIndex : UserControl, IWindow
    {
        readonly IndexViewModel _viewModel;
        readonly ERPServices _service;

        public InventoryMovmentIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            _service = new ERPServices();
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.InventoryMovementSelectedRow != null)
            {
                // The report is handed the whole view model, not just the selected row. Show opens
                // it without blocking this view.
                InventoryMovementReport dd = new InventoryMovementReport(_viewModel);
                dd.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectInventoryMovement);
            }
        }
    }
}
