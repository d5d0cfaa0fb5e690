/*
 * Shows an item report from one of two sources chosen by the constructor's reportType. A value of
 * 0 uses the rows currently in the item grid; any other value first asks the view model to load
 * all items. Either way the rows end up in _list through Replace. After the loading task has
 * completed, LoadReport binds _list once under the ItemReport dataset name.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    public partial class ItemReport : MetroWindow
    {
        private readonly IndexViewModel _viewModel;
        private bool _isReportViewerLoaded;
        private ERPServices _service;

        private List<ReportDatasets.ItemReport> _list = new();

        /// <summary>
        /// reportType defaults to 0, so callers that pass nothing get the grid-based report.
        /// </summary>
        public ItemReport(IndexViewModel viewModel, int reportType = 0)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();

            if (reportType == 0)
            {
                Loaded += (s, e) => GetGridListAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            }
            else
            {
                // OnCompleted also fires when GetAllItemsAsync throws, and GetResult is never
                // called, so LoadReport then binds whatever _list holds.
                Loaded += (s, e) => GetAllItemsAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            }
        }


        public async Task GetGridListAsync()
        {
            // Converts the grid rows with ToReport before putting them into the list.
            _list.Replace(_viewModel.ItemGridRow.ToReport());
            await Task.CompletedTask;
        }

        /// <summary>
        /// The only builder here that awaits real work: AllItemRows is read only after
        /// GetAllItemAsync has finished.
        /// </summary>
        public async Task GetAllItemsAsync()
        {
            await _viewModel.GetAllItemAsync();
            _list.Replace(_viewModel.AllItemRows);
        }

        private void LoadReport()
        {

            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("ItemReport");
                    var dataSource = new ReportDataSource
                    {
                        Name = "ItemReport",
                        Value = _list
                    };

                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                };
            }
            catch (Exception ex)
            {
                _service.LogError("ItemReport / LoadReport", null, ex);
            }
        }
    }
}
