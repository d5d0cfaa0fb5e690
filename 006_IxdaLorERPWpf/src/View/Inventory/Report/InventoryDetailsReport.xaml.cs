/*
 * Shows inventory details as a local report. On Loaded, the view model's grid rows are converted
 * into report rows and stored in _list. The report is then loaded through a continuation on the
 * awaiter. LoadReport sets the report path, attaches _list as a named data source and refreshes
 * the viewer once. Errors are logged.
 */
using Microsoft.Reporting.WinForms;
using MahApps.Metro.Controls;
using System.Windows;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;

namespace IxdaLor.ERP.Wpf.View.Inventory.Report
{
    /// <summary>
    /// Interaction logic for InventoryDetailsReport.xaml
    /// </summary>
    public partial class InventoryDetailsReport : MetroWindow
    {
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Guards LoadReport so the data source is added and the report refreshed only once.
        /// </summary>
        private bool _isReportViewerLoaded;
        private List<InventoryDetailsOutputModel> _list = new();
        private ERPServices _service;

        public InventoryDetailsReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            // GetInventoryDetailAsync fills _list, and LoadReport runs as the continuation once
            // the returned task completes.
            Loaded += (s, e) => GetInventoryDetailAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }
        public async Task GetInventoryDetailAsync()
        {
            // Refills _list from the view model's InventoryDetailsGridRows, converted by
            // ToReports.
            _list.Replace(_indexViewModel.InventoryDetailsGridRows.ToReports());
            await Task.CompletedTask;
        }

        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("InventoryDetailsReport");
                    // The data source name must match the dataset name in the report definition,
                    // or the report cannot bind its rows.
                    var reportDataSource = new ReportDataSource
                    {
                        Name = "InventoryDetailsReport",
                        Value = _list
                    };

                    ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                    ReportViewer.RefreshReport();

                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // On any exception the error is logged, and _isReportViewerLoaded stays false.
                _service.LogError($"InventoryDetail / LoadReport", null, ex);
            }

        }
    }
}
