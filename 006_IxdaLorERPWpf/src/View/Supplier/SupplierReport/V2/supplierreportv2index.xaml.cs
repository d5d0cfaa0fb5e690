/*
 * Entry view for the second supplier report. It creates IndexViewModelV2, with or without a
 * preselected account, binds it, and runs a search as soon as the control loads.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport.V2;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Supplier.SupplierReport.V2
{
    public partial class SupplierReportV2Index : UserControl
    {
        private readonly IndexViewModelV2 _viewModel;

        public SupplierReportV2Index()
        {
            InitializeComponent();
            _viewModel = new IndexViewModelV2();
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.SearchAsync();
        }
        /// <summary>
        /// Same as the parameterless constructor except that the view model starts with the given
        /// account.
        /// </summary>
        public SupplierReportV2Index(KeyValuePair preselectedAccount)
        {
            InitializeComponent();
            _viewModel = new IndexViewModelV2(preselectedAccount);
            DataContext = _viewModel;
            // The search runs on every Loaded event, so it runs again each time the control is
            // reattached to the visual tree.
            Loaded += async (s, e) => await _viewModel.SearchAsync();
        }
    }
}
