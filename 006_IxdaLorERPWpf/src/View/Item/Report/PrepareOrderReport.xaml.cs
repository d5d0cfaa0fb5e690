/*
 * Builds a prepare-order printout. On Loaded, GetItemMovementIndexAsync copies each prepare-order
 * grid row's item name and its sales, available and difference quantities into a new DataTable.
 * Once that has completed, LoadReport binds the table to the ReportViewer under the
 * PrepareOrderReport name. The search date range is written only on the first row.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.PrepareOrders;
using System;
using System.Data;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    public partial class PrepareOrderReport : MetroWindow
    {
        /// <summary>
        /// Supplies PrepareOrderGridRows and the search dates.
        /// </summary>
        private IndexViewModel _viewModel;
        private ERPServices _service;

        private bool _isReportViewerLoaded;
        /// <summary>
        /// Replaced by the builder, so LoadReport has to run after it to bind the filled table.
        /// </summary>
        private DataTable prepareOrder = new DataTable();

        public PrepareOrderReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new();
            // Loaded triggers the build. OnCompleted queues LoadReport for after the task and runs
            // it even if the builder threw, since GetResult is not called.
            Loaded += (s, e) => GetItemMovementIndexAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Finishes synchronously. Columns go in the order the indexer writes use: 0 is ItemName, 1
        /// to 6 are the piece and box quantities, and 7 and 8 are DateFrom and DateTo.
        /// </summary>
        private async Task GetItemMovementIndexAsync()
        {
            var report = new ReportDatasets.ItemMovementReport();
            prepareOrder = new DataTable();

            prepareOrder.Columns.Add("ItemName", type: Type.GetType("System.String"));
            prepareOrder.Columns.Add("SalesQuantityPiece", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("SalesSizingBox", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("AvailableSizingPiece", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("AvailableSizingBox", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("DifferenceSizingPiece", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("DifferenceSizingBox", type: Type.GetType("System.Int32"));
            prepareOrder.Columns.Add("DateFrom", type: Type.GetType("System.String"));
            prepareOrder.Columns.Add("DateTo", type: Type.GetType("System.String"));

            var tableRow = prepareOrder.NewRow();

            bool isFirst = true;

            // With two grid rows the table gets two rows, and the second leaves DateFrom and
            // DateTo as DBNull. No grid rows gives a table with columns and no rows.
            foreach (var item in _viewModel.PrepareOrderGridRows)
            {
                if (isFirst)
                {
                    tableRow = prepareOrder.NewRow();

                    tableRow[0] = item.ItemName;
                    tableRow[1] = item.SalesQuantityPiece;
                    tableRow[2] = item.SalesSizingBox;
                    tableRow[3] = item.AvailableSizingPiece;
                    tableRow[4] = item.AvailableSizingBox;
                    // Difference values are copied as the view model holds them; nothing is
                    // computed here.
                    tableRow[5] = item.DifferenceSizingPiece;
                    tableRow[6] = item.DifferenceSizingBox;
                    // Dates are stored as short date strings in the current culture.
                    tableRow[7] = _viewModel.SearchDateFrom.ToShortDateString();
                    tableRow[8] = _viewModel.SearchDateTo.ToShortDateString();
                    prepareOrder.Rows.Add(tableRow);
                    isFirst = false;

                }
                else
                {
                    tableRow = prepareOrder.NewRow();

                    tableRow[0] = item.ItemName;
                    tableRow[1] = item.SalesQuantityPiece;
                    tableRow[2] = item.SalesSizingBox;
                    tableRow[3] = item.AvailableSizingPiece;
                    tableRow[4] = item.AvailableSizingBox;
                    tableRow[5] = item.DifferenceSizingPiece;
                    tableRow[6] = item.DifferenceSizingBox;
                    prepareOrder.Rows.Add(tableRow);
                }


            }

            report.Tables.Add(prepareOrder);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Binds the table once; the ReportDataSource name has to match the dataset name in the
        /// PrepareOrderReport definition.
        /// </summary>
        private void LoadReport()
        {

            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("PrepareOrderReport");
                    var dataSource = new ReportDataSource
                    {
                        Name = "PrepareOrderReport",
                        Value = prepareOrder
                    };

                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                };
            }
            catch (Exception ex)
            {
                // Errors from loading the definition, binding or rendering are logged under this
                // label, and the flag stays false.
                _service.LogError("PrepareOrderReport / LoadReport", null, ex);
            }

        }
    }
}
