/*
 * Shows a near-finish item report. On Loaded, the view model's ItemNearFinishGridRows are
 * converted with ToItemNearFinishReport and passed to _list.Replace. Once that has completed,
 * LoadReport binds _list to the ReportViewer under the ItemNearFinishReport dataset name.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    public partial class ItemNearFinishReport : MetroWindow
    {
        private readonly IndexViewModel _indexViewModel;
        private bool _isReportViewerLoaded;
        private ERPServices _service;

        /// <summary>
        /// The list instance bound as report data. It is filled through Replace rather than
        /// reassigned, so the bound object is the same one the builder fills.
        /// </summary>
        private List<ReportDatasets.ItemNearFinishReport> _list = new();

        public ItemNearFinishReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            Loaded += (s, e) => GetInventoryDetailAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Does all its work before awaiting an already completed task, so LoadReport sees the
        /// converted rows.
        /// </summary>
        public async Task GetInventoryDetailAsync()
        {
            _list.Replace(_indexViewModel.ItemNearFinishGridRows.ToItemNearFinishReport());
            await Task.CompletedTask;
        }

        private void LoadReport()
        {

            try
            {
                // Binds once per window; a later Loaded event finds the flag set and does nothing.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("ItemNearFinishReport");
                    var dataSource = new ReportDataSource
                    {
                        Name = "ItemNearFinishReport",
                        Value = _list
                    };

                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                };
            }
            catch (Exception ex)
            {
                // Failures in loading the definition or rendering are logged here, and the flag
                // stays false.
                _service.LogError("ItemNearFinishReport / LoadReport", null, ex);
            }
        }
    }
}
