/*
 * Window that shows the expiration alerts currently in the caller's grid as a local ReportViewer
 * report. On Loaded it converts IndexViewModel.ExpirationAlertGridRows into report rows, then
 * builds the report once from them. Any error while building the report is logged through
 * ERPServices and not shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory.ExpirationAlerts;
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    /// <summary>
    /// Interaction logic for ExpirationAlertReport.xaml
    /// </summary>
    public partial class ExpirationAlertReport : MetroWindow
    {
        /// <summary>
        /// Bound by reference as the report's data source, so it must be filled before LoadReport
        /// runs.
        /// </summary>
        List<InventoryDetailsOutputModel> _list = new List<InventoryDetailsOutputModel>();
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Guards LoadReport so that a second Loaded event does not add the data source a second
        /// time.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        ERPServices _service;
        public ExpirationAlertReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            Loaded += (s, e) => 
            {
                // LoadReport is attached as a continuation of the fetch, so it runs only after
                // _list has been filled.
                GetInventoryDetailAsync().GetAwaiter().OnCompleted(() => 
                {
                    LoadReport();
                });
            };
        }
        public async Task GetInventoryDetailAsync()
        {
            // Works synchronously on rows the index view model already holds; awaiting a completed
            // task only makes the method awaitable.
            _list.Replace(_indexViewModel.ExpirationAlertGridRows.ToReports());
            await Task.CompletedTask;
        }
        void LoadReport()
        {
            try
            {
                if (_isReportViewerLoaded == false)
                {
                    // The report name and the data source name below must match the report
                    // definition the helper resolves.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("ExpirationAlertReport");

                    ReportDataSource reportDataSource = new ReportDataSource()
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
                // Logged with no model; the flag is set only as the last step, so after any
                // exception it stays false.
                _service.LogError("ExpirationAlertReport / LoadReport", model: null, exception: ex);
            }
        }
    }
}
