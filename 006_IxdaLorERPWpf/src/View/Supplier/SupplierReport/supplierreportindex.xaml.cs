/*
 * Supplier report screen. It binds an IndexViewModel, optionally seeded with an account, searches
 * on load, and opens the printable report window from the current results.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.View.Supplier.Report;
using IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Supplier.SupplierReport
{
    public partial class SupplierReportIndex : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public SupplierReportIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.SearchAsync();
        }
        /// <summary>
        /// The view model starts with the given account before the first search runs.
        /// </summary>
        public SupplierReportIndex(KeyValuePair keyValuePair)
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(keyValuePair);
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.SearchAsync();
        }

        /// <summary>
        /// Hands over the live view model, not a copy, so the report window reads the transactions
        /// and date range it holds at the moment the window loads.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var report = new SupplierReportReport(_viewModel);
            // Show is non-modal, so several report windows can be open at once.
            report.Show();
        }
    }
}
