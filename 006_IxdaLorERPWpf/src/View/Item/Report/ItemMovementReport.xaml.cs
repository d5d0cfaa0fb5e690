/*
 * Builds an item-movement printout. On the window's Loaded event, GetItemMovementIndexAsync copies
 * the view model's movement grid rows into a new DataTable. Once that task has completed,
 * LoadReport binds the table to the ReportViewer under the ItemMovementReport name. The search
 * date range is written only into the first row.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.ItemMovements;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    public partial class ItemMovementReport : MetroWindow
    {
        /// <summary>
        /// Source of both the movement grid rows and the search date range.
        /// </summary>
        private IndexViewModel _viewModel;
        private ERPServices _service;

        /// <summary>
        /// Guards LoadReport so the data source is added at most once, even if Loaded fires again.
        /// </summary>
        private bool _isReportViewerLoaded;
        private List<ReportDatasets.ItemMovementReport> _list = new();
        /// <summary>
        /// Replaced with a fresh table by GetItemMovementIndexAsync, which is why LoadReport is
        /// queued after it rather than run directly.
        /// </summary>
        private DataTable itemMovement = new DataTable();


        public ItemMovementReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new();
            // OnCompleted queues LoadReport after the builder's task; the builder completes
            // synchronously, so the table is already filled when LoadReport runs.
            Loaded += (s, e) => GetItemMovementIndexAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Columns are added in the order the indexer writes use: index 1 is Note, 5 and 6 are
        /// DateFrom and DateTo, and 8 is Value.
        /// </summary>
        private async Task GetItemMovementIndexAsync()
        {
            var report = new ReportDatasets.ItemMovementReport();

            itemMovement = new DataTable();

            itemMovement.Columns.Add("Quantity", type: Type.GetType("System.Decimal"));
            itemMovement.Columns.Add("Note", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("Date", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("MeasureUnitName", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("ItemName", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("DateFrom", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("DateTo", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("OperationNumber", type: Type.GetType("System.String"));
            itemMovement.Columns.Add("Value", type: Type.GetType("System.String"));


            var tableRow = itemMovement.NewRow();

            bool isFirst = true;

            // With four movement rows the table gets four rows. Only the first carries DateFrom
            // and DateTo; the others leave columns 5 and 6 as DBNull. An empty grid gives a table
            // with columns and no rows.
            foreach (var item in _viewModel.ItemMovementGridRows)
            {
                if (isFirst)
                {
                    tableRow = itemMovement.NewRow();

                    tableRow[0] = item.Quantity;
                    // On the first row the Note column takes StrItemMovementType.
                    tableRow[1] = item.StrItemMovementType;
                    tableRow[2] = item.Date.ToShortDateString();
                    tableRow[3] = item.MeasureUnitName;
                    tableRow[4] = item.ItemName;
                    tableRow[5] = _viewModel.SearchDateFrom.ToShortDateString();
                    tableRow[6] = _viewModel.SearchDateTo.ToShortDateString();
                    tableRow[7] = item.OperationNumber;
                    tableRow[8] = item.Value;
                    itemMovement.Rows.Add(tableRow);
                    isFirst = false;

                }
                else
                {
                    tableRow = itemMovement.NewRow();

                    tableRow[0] = item.Quantity;
                    // On every later row the Note column takes TargetAccountName instead of the
                    // movement type text.
                    tableRow[1] = item.TargetAccountName;
                    tableRow[2] = item.Date.ToShortDateString();
                    tableRow[3] = item.MeasureUnitName;
                    tableRow[4] = item.ItemName;
                    tableRow[7] = item.OperationNumber;
                    tableRow[8] = item.Value;
                    itemMovement.Rows.Add(tableRow);
                }


            }

            report.Tables.Add(itemMovement);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Same one-time binding as the other report windows. The ReportDataSource name has to
        /// match the dataset in the ItemMovementReport definition, and failures are logged under
        /// the ItemMovementReport label with the flag left false.
        /// </summary>
        private void LoadReport()
        {

            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("ItemMovementReport");
                    var dataSource = new ReportDataSource
                    {
                        Name = "ItemMovementReport",
                        Value = itemMovement
                    };

                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                };
            }
            catch (Exception ex)
            {
                _service.LogError("ItemMovementReport / LoadReport", null, ex);
            }

        }
    }
}
