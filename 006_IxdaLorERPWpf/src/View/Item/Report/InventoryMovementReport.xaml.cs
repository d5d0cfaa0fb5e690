/*
 * Shows an inventory movement in a report viewer window, built either from a FormViewModel being
 * edited or from the row selected in an IndexViewModel. On Loaded, the matching builder rebuilds
 * the shared inventoryMovementDetal table with one row per detail row. LoadReport then binds that
 * table to the local report once per window. Only the first row carries the from and to inventory
 * names, note, date, user name and number; later rows hold just the item and sizing values.
 */
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;
using MahApps.Metro.Controls;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    /// <summary>
    /// Interaction logic for InventoryMovementReport.xaml
    /// </summary>
    public partial class InventoryMovementReport : MetroWindow
    {
        /// <summary>
        /// Only one of these is set, by whichever constructor runs, and the other stays null.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Set only after a successful bind and refresh, so LoadReport binds at most once per
        /// window.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        private ERPServices _service;

        /// <summary>
        /// This handler awaits the builder inside a try/catch. A build exception is therefore
        /// logged and LoadReport is skipped for that load.
        /// </summary>
        public InventoryMovementReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += async (s, e) =>
            {
                try
                {
                    await GetGridListAsync();
                    LoadReport(); // Load the report after grid data is ready
                }
                catch (Exception exp)
                {
                    _service.LogError("InventoryMovementReport / GetGridListAsync", null, exp);
                }
            };
        }
        /// <summary>
        /// Registers LoadReport as the continuation of the builder's task without observing an
        /// exception from it, so LoadReport still runs on the field's current table.
        /// </summary>
        public InventoryMovementReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += (s, e) => GetInventoryMovementDetailAsync().GetAwaiter().OnCompleted(() => LoadReport()); // Load the report after grid data is ready
        }
        /// <summary>
        /// Shared between the builders and LoadReport. Each builder assigns a fresh instance before
        /// filling it.
        /// </summary>
        private DataTable inventoryMovementDetal = new DataTable();

        /// <summary>
        /// Builds from the form: details come from ToInventoryMovementDetailRows, and the from and
        /// to names come from FromInventorySelectRow and ToInventorySelectRow. Those two must be
        /// non-null when there is at least one detail. Example: two details give two rows, and the
        /// second has only ItemName, SizingPiece and SizingBox set.
        /// </summary>
        public async Task GetGridListAsync()
        {
            ReportDatasets.ItemMovementReport reportSource = new ReportDatasets.ItemMovementReport();
            inventoryMovementDetal = new DataTable();

            inventoryMovementDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            inventoryMovementDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            inventoryMovementDetal.Columns.Add("FromInventoryName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("ToInventoryName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Note", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Date", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("UserName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
            bool IsFirstRow = true;

            // A detail with a null Item stops the build with an exception, because Item.Value is
            // read for every row.
            foreach (var detail in _viewModel.ToInventoryMovementDetailRows)
            {
                if (IsFirstRow)
                {
                    inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
                    inventoryMovementDetailDataRows[0] = detail.Item.Value;
                    inventoryMovementDetailDataRows[1] = detail.SizingPiece;
                    inventoryMovementDetailDataRows[2] = detail.SizingBox;
                    inventoryMovementDetailDataRows[3] = _viewModel.FromInventorySelectRow.Value;
                    inventoryMovementDetailDataRows[4] = _viewModel.ToInventorySelectRow.Value;
                    inventoryMovementDetailDataRows[5] = _viewModel.Note;
                    // Formatted with the current culture, so the stored date text follows the
                    // machine's regional settings.
                    inventoryMovementDetailDataRows[6] = _viewModel.Date.ToShortDateString();
                    inventoryMovementDetailDataRows[7] = _viewModel._currentUser.Name;
                    inventoryMovementDetailDataRows[8] = _viewModel.Number;
                    inventoryMovementDetal.Rows.Add(inventoryMovementDetailDataRows);
                    IsFirstRow = false;
                }
                else
                {
                    inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
                    inventoryMovementDetailDataRows[0] = detail.Item.Value;
                    inventoryMovementDetailDataRows[1] = detail.SizingPiece;
                    inventoryMovementDetailDataRows[2] = detail.SizingBox;
                    inventoryMovementDetal.Rows.Add(inventoryMovementDetailDataRows);
                }

            }
            reportSource.Tables.Add(inventoryMovementDetal);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Same column layout and first-row rule as GetGridListAsync. Header values come from
        /// InventoryMovementSelectedRow, which must be non-null when
        /// InventoryMovementDetailGridRows has rows.
        /// </summary>
        public async Task GetInventoryMovementDetailAsync()
        {
            ReportDatasets.ItemMovementReport reportSource = new ReportDatasets.ItemMovementReport();

            inventoryMovementDetal = new DataTable();

            inventoryMovementDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            inventoryMovementDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            inventoryMovementDetal.Columns.Add("FromInventoryName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("ToInventoryName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Note", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Date", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("UserName", Type.GetType("System.String"));
            inventoryMovementDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
            bool IsFirstRow = true;

            foreach (var detail in _indexViewModel.InventoryMovementDetailGridRows)
            {
                if (IsFirstRow)
                {
                    inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
                    inventoryMovementDetailDataRows[0] = detail.Item.Value;
                    inventoryMovementDetailDataRows[1] = detail.SizingPiece;
                    inventoryMovementDetailDataRows[2] = detail.SizingBox;
                    inventoryMovementDetailDataRows[3] = _indexViewModel.InventoryMovementSelectedRow.FromInventoryName;
                    inventoryMovementDetailDataRows[4] = _indexViewModel.InventoryMovementSelectedRow.ToInventoryName;
                    inventoryMovementDetailDataRows[5] = _indexViewModel.InventoryMovementSelectedRow.Note;
                    inventoryMovementDetailDataRows[6] = _indexViewModel.InventoryMovementSelectedRow.Date.ToShortDateString();
                    inventoryMovementDetailDataRows[7] = _indexViewModel.InventoryMovementSelectedRow.UserName;
                    inventoryMovementDetailDataRows[8] = _indexViewModel.InventoryMovementSelectedRow.Number;
                    inventoryMovementDetal.Rows.Add(inventoryMovementDetailDataRows);
                    IsFirstRow = false;
                }
                else
                {
                    inventoryMovementDetailDataRows = inventoryMovementDetal.NewRow();
                    inventoryMovementDetailDataRows[0] = detail.Item.Value;
                    inventoryMovementDetailDataRows[1] = detail.SizingPiece;
                    inventoryMovementDetailDataRows[2] = detail.SizingBox;
                    inventoryMovementDetal.Rows.Add(inventoryMovementDetailDataRows);
                }
            }
            reportSource.Tables.Add(inventoryMovementDetal);
            // Nothing is actually awaited, so the returned task is already complete.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Binds the current table under the data source name InventoryMovementReport, which must
        /// match the dataset name in that report definition. The flag limits this to once per
        /// window.
        /// </summary>
        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("InventoryMovementReport");

                    ReportDataSource rds = new ReportDataSource
                    {
                        Name = "InventoryMovementReport",
                        Value = inventoryMovementDetal
                    };
                    ReportViewer.LocalReport.DataSources.Add(rds);
                    ReportViewer.RefreshReport();

                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception exp)
            {
                // Exceptions from the path lookup, binding or refresh are logged and not rethrown,
                // and the flag stays false.
                _service.LogError("InventoryMovementReport / LoadReport", null, exp);
            }
        }
    }
}
