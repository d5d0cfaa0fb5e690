/*
 * Window that renders a manual recovered sale through a local RDLC report. Either constructor
 * flattens its view model's detail lines into one DataTable via BuildTable. The form constructor
 * reads the FormViewModel's own rows and current user; the index constructor reads the selected
 * list entry. The table is attached to the report viewer the first time the window's Loaded event
 * runs.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales;
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredSales.Report
{
    public partial class ManualRecoveredSaleReport : MetroWindow
    {
        /// <summary>
        /// Used both to locate the report file and as the data source name, so it must match the
        /// dataset name inside the report definition.
        /// </summary>
        private const string RdlcName = "RecoveredSaleReport";

        private readonly IxdaLorApp.ERPServices _service;
        /// <summary>
        /// Built once in the constructor; LoadReport only hands it to the viewer.
        /// </summary>
        private readonly DataTable _table;

        /// <summary>
        /// Guards against adding a second data source if Loaded fires again.
        /// </summary>
        private bool _isReportViewerLoaded;

        // Shared builder for both the form-VM and index-VM constructors.
        private static DataTable BuildTable(System.Collections.Generic.IReadOnlyList<(string ItemName, string MeasureUnitName, decimal Quantity, decimal Price, decimal TotalPrice)> rows,
                                           int number, decimal total, string date, string userName)
        {
            // One table row per detail line. Record-level values are written only into the first
            // row, so the report reads them from there.
            DataTable table = new();
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("MeasureUnitName", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("Number", typeof(int));
            table.Columns.Add("Total", typeof(decimal));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("SalesInvoiceNumber", typeof(int));
            table.Columns.Add("UserName", typeof(string));

            bool first = true;
            foreach (var r in rows)
            {
                var row = table.NewRow();
                row["ItemName"] = r.ItemName;
                row["MeasureUnitName"] = r.MeasureUnitName;
                row["Quantity"] = r.Quantity;
                row["Price"] = r.Price;
                row["TotalPrice"] = r.TotalPrice;

                // For example, with three detail lines, row 0 carries Number, Total, Date and
                // UserName, while rows 1 and 2 leave those columns as DBNull. With no lines the
                // table is empty and carries no record values at all.
                if (first)
                {
                    row["Number"] = number;
                    row["Total"] = total;
                    row["Date"] = date;
                    row["UserName"] = userName;
                    first = false;
                }

                table.Rows.Add(row);
            }
            return table;
        }

        public ManualRecoveredSaleReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _service = new();
            _table = BuildTable(viewModel.DetailRows.Select(d => (d.ItemName, d.MeasureUnitName, d.Quantity, d.Price, d.TotalPrice)).ToList(),
                                viewModel.Number, viewModel.Total,
                                viewModel.Date.ToShortDateString(),
                                viewModel._currentUser.Name);
            Loaded += (s, e) => LoadReport();
        }

        public ManualRecoveredSaleReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _service = new();
            // Reads the index view model's current selection, so the caller must ensure one
            // exists; the Print button checks this first.
            var sel = indexViewModel.SelectedManualRecoveredSale;
            _table = BuildTable(indexViewModel.DetailRows.Select(d => (d.Item, d.MeasureUnit, d.Quantity, d.Price, d.TotalPrice)).ToList(),
                                sel.Number, sel.Total, sel.Date, sel.UserName);
            Loaded += (s, e) => LoadReport();
        }

        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(RdlcName);
                    ReportDataSource reportDataSource = new()
                    {
                        Name = RdlcName,
                        Value = _table
                    };
                    ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the window remains open with whatever
                // the viewer shows.
                _service.LogError("ManualRecoveredSaleReport / LoadReport", null, ex);
            }
        }
    }
}
