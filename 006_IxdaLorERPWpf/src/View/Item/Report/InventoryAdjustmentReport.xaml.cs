/*
 * Shows an inventory adjustment in a report viewer window, built from whichever of four view
 * models the caller passes in. Each constructor stores its model and hooks the window's Loaded
 * event. That handler runs the matching builder, which rebuilds the shared
 * InventoryAdjustmentDetal table with one row per detail grid row. LoadReport then binds that
 * table to the local report once per window. The header values (total price, note, date, user
 * name, number) are written on the first row only, and later rows leave those cells DBNull.
 * Exceptions in LoadReport are passed to ERPServices.LogError.
 */
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using MahApps.Metro.Controls;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    /// <summary>
    /// Interaction logic for InventoryAdjustmentReport.xaml
    /// </summary>
    public partial class InventoryAdjustmentReport : MetroWindow
    {
        /// <summary>
        /// Only one of these four models is set, by whichever constructor runs, and the others stay
        /// null. Each builder reads only its own model, so it must only run from the constructor
        /// that stored that model.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly FormViewModelV2 _viewModelV2;
        private readonly FormViewModelV3 _viewModelV3;
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Set only after the data source is added and the report refreshed, so LoadReport binds at
        /// most once per window even if Loaded fires again. A later rebuild would replace the
        /// field's table, but the viewer keeps the instance it bound first.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        /// <summary>
        /// Used here only to log exceptions caught in LoadReport.
        /// </summary>
        private ERPServices _service;

        /// <summary>
        /// Opens the report from a FormViewModel. The Loaded handler starts GetGridListAsync and
        /// registers LoadReport as the continuation of its task. An exception thrown by the builder
        /// is not observed by that continuation, so LoadReport still runs on whatever table the
        /// field holds at that moment.
        /// </summary>
        public InventoryAdjustmentReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += (s, e) => GetGridListAsync().GetAwaiter().OnCompleted(() => LoadReport()); // Load the report after grid data is ready
        }
        /// <summary>
        /// Same flow as the FormViewModel constructor, but the table is filled from FormViewModelV2
        /// by GetGridListV2Async.
        /// </summary>
        public InventoryAdjustmentReport(FormViewModelV2 viewModel)
        {
            InitializeComponent();
            _viewModelV2 = viewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += (s, e) => GetGridListV2Async().GetAwaiter().OnCompleted(() => LoadReport()); // Load the report after grid data is ready
        }
        /// <summary>
        /// Same flow again, with the table filled from FormViewModelV3 by GetGridListV3Async.
        /// </summary>
        public InventoryAdjustmentReport(FormViewModelV3 viewModel)
        {
            InitializeComponent();
            _viewModelV3 = viewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += (s, e) => GetGridListV3Async().GetAwaiter().OnCompleted(() => LoadReport()); // Load the report after grid data is ready
        }
        /// <summary>
        /// Opens the report for a saved adjustment chosen in the index view. The header cells come
        /// from InventoryAdjustmentSelectedRow and the lines from ItemDamageDetailGridRows, both
        /// built by GetInventoryAdjustmentDetailAsync.
        /// </summary>
        public InventoryAdjustmentReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            // Wait until the Window is fully loaded
            this.Loaded += (s, e) => GetInventoryAdjustmentDetailAsync().GetAwaiter().OnCompleted(() => LoadReport()); // Load the report after grid data is ready
        }
        /// <summary>
        /// Shared between the builders and LoadReport. Each builder assigns a fresh instance, and
        /// LoadReport binds whichever instance is current when it runs. Until a builder runs it is
        /// an empty table with no columns.
        /// </summary>
        private DataTable InventoryAdjustmentDetal = new DataTable();

        /// <summary>
        /// Builds the report table from the FormViewModel grid. Columns are added in a fixed order
        /// and cells are then filled by index 0–8, so the two orders must stay in step. Example:
        /// three grid rows give three table rows, and only the first carries TotalPrice 0, Note,
        /// Date, UserName and Number. An empty grid yields a table with columns but no rows.
        /// </summary>
        public async Task GetGridListAsync()
        {
            ReportDatasets.ItemDamageReport reportSource = new ReportDatasets.ItemDamageReport();
            InventoryAdjustmentDetal = new DataTable();

            InventoryAdjustmentDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("InventoryName", Type.GetType("System.String"));
            // Declared Decimal here, while the index-view builder declares the same column as
            // String.
            InventoryAdjustmentDetal.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            InventoryAdjustmentDetal.Columns.Add("Note", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Date", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("UserName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
            bool IsFirstRow = true;

            // Each detail is read through Item.Value and Inventory.Value, so a detail with a null
            // Item or Inventory stops the build with an exception.
            foreach (var detail in _viewModel.InventoryAdjustmentDetailGridRows)
            {
                // The flag splits the loop so the header cells are filled on the first added row
                // only.
                if (IsFirstRow)
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    // Form-based reports always print a total of 0; the int literal is converted
                    // to the column's Decimal type.
                    InventoryAdjustmentDetailDataRows[4] = 0;
                    InventoryAdjustmentDetailDataRows[5] = _viewModel.Note;
                    // ToShortDateString formats with the current culture, so the Date column holds
                    // text whose layout follows the machine's regional settings.
                    InventoryAdjustmentDetailDataRows[6] = _viewModel.Date.ToShortDateString();
                    // Reads the model's _currentUser, which must be non-null whenever the grid has
                    // at least one row.
                    InventoryAdjustmentDetailDataRows[7] = _viewModel._currentUser.Name;
                    InventoryAdjustmentDetailDataRows[8] = _viewModel.Number;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                    // Cleared after the first row so every later detail takes the else branch.
                    IsFirstRow = false;
                }
                else
                {
                    // Later rows set only the four line cells, leaving TotalPrice, Note, Date,
                    // UserName and Number as DBNull.
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                }

            }
            reportSource.Tables.Add(InventoryAdjustmentDetal);
            // Nothing is actually awaited, so the method runs to the end synchronously and returns
            // a task that is already complete.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Same column layout and first-row rule as GetGridListAsync, reading from FormViewModelV2.
        /// </summary>
        public async Task GetGridListV2Async()
        {
            ReportDatasets.ItemDamageReport reportSource = new ReportDatasets.ItemDamageReport();
            InventoryAdjustmentDetal = new DataTable();

            InventoryAdjustmentDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("InventoryName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            InventoryAdjustmentDetal.Columns.Add("Note", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Date", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("UserName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
            bool IsFirstRow = true;

            foreach (var detail in _viewModelV2.InventoryAdjustmentDetailGridRows)
            {
                if (IsFirstRow)
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetailDataRows[4] = 0;
                    InventoryAdjustmentDetailDataRows[5] = _viewModelV2.Note;
                    InventoryAdjustmentDetailDataRows[6] = _viewModelV2.Date.ToShortDateString();
                    InventoryAdjustmentDetailDataRows[7] = _viewModelV2._currentUser.Name;
                    InventoryAdjustmentDetailDataRows[8] = _viewModelV2.Number;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                    IsFirstRow = false;
                }
                else
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                }

            }
            reportSource.Tables.Add(InventoryAdjustmentDetal);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Same column layout and first-row rule as GetGridListAsync, reading from FormViewModelV3.
        /// </summary>
        public async Task GetGridListV3Async()
        {
            ReportDatasets.ItemDamageReport reportSource = new ReportDatasets.ItemDamageReport();
            InventoryAdjustmentDetal = new DataTable();

            InventoryAdjustmentDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("InventoryName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            InventoryAdjustmentDetal.Columns.Add("Note", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Date", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("UserName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
            bool IsFirstRow = true;

            foreach (var detail in _viewModelV3.InventoryAdjustmentDetailGridRows)
            {
                if (IsFirstRow)
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetailDataRows[4] = 0;
                    InventoryAdjustmentDetailDataRows[5] = _viewModelV3.Note;
                    // FormViewModelV3 exposes its date as DateTime rather than Date; it is
                    // formatted the same way.
                    InventoryAdjustmentDetailDataRows[6] = _viewModelV3.DateTime.ToShortDateString();
                    InventoryAdjustmentDetailDataRows[7] = _viewModelV3._currentUser.Name;
                    InventoryAdjustmentDetailDataRows[8] = _viewModelV3.Number;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                    IsFirstRow = false;
                }
                else
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                }

            }
            reportSource.Tables.Add(InventoryAdjustmentDetal);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the table for a saved adjustment. InventoryAdjustmentSelectedRow must be non-null
        /// whenever ItemDamageDetailGridRows has rows, because the first row reads five of its
        /// values.
        /// </summary>
        public async Task GetInventoryAdjustmentDetailAsync()
        {
            ReportDatasets.ItemMovementReport reportSource = new ReportDatasets.ItemMovementReport();

            InventoryAdjustmentDetal = new DataTable();

            InventoryAdjustmentDetal.Columns.Add("ItemName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("SizingPiece", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("SizingBox", Type.GetType("System.Int32"));
            InventoryAdjustmentDetal.Columns.Add("InventoryName", Type.GetType("System.String"));
            // TotalPrice is declared String here, unlike the Decimal column in the form builders,
            // so the selected row's price is stored as text.
            InventoryAdjustmentDetal.Columns.Add("TotalPrice", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Note", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Date", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("UserName", Type.GetType("System.String"));
            InventoryAdjustmentDetal.Columns.Add("Number", Type.GetType("System.Int32"));

            var InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
            bool IsFirstRow = true;

            foreach (var detail in _indexViewModel.ItemDamageDetailGridRows)
            {
                if (IsFirstRow)
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    // Unlike the form builders, the real total price of the selected adjustment is
                    // used, and the note, date, user name and number come from the saved row.
                    InventoryAdjustmentDetailDataRows[4] = _indexViewModel.InventoryAdjustmentSelectedRow.TotalPrice;
                    InventoryAdjustmentDetailDataRows[5] = _indexViewModel.InventoryAdjustmentSelectedRow.Note;
                    InventoryAdjustmentDetailDataRows[6] = _indexViewModel.InventoryAdjustmentSelectedRow.Date.ToShortDateString();
                    InventoryAdjustmentDetailDataRows[7] = _indexViewModel.InventoryAdjustmentSelectedRow.UserName;
                    InventoryAdjustmentDetailDataRows[8] = _indexViewModel.InventoryAdjustmentSelectedRow.Number;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                    IsFirstRow = false;
                }
                else
                {
                    InventoryAdjustmentDetailDataRows = InventoryAdjustmentDetal.NewRow();
                    InventoryAdjustmentDetailDataRows[0] = detail.Item.Value;
                    InventoryAdjustmentDetailDataRows[1] = detail.SizingPiece;
                    InventoryAdjustmentDetailDataRows[2] = detail.SizingBox;
                    InventoryAdjustmentDetailDataRows[3] = detail.Inventory.Value;
                    InventoryAdjustmentDetal.Rows.Add(InventoryAdjustmentDetailDataRows);
                }
            }
            reportSource.Tables.Add(InventoryAdjustmentDetal);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Points the viewer at the InventoryAdjustmentReport definition, registers the current
        /// table under the data source name ItemDamageReport, and refreshes. The name must match a
        /// dataset declared in that report definition for the data to bind, and all four builders
        /// feed the same name.
        /// </summary>
        private void LoadReport()
        {
            try
            {
                // Skips the binding if it already happened, so repeated Loaded events do not add a
                // second data source.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("InventoryAdjustmentReport");

                    ReportDataSource rds = new ReportDataSource
                    {
                        Name = "ItemDamageReport",
                        Value = InventoryAdjustmentDetal
                    };
                    ReportViewer.LocalReport.DataSources.Add(rds);
                    ReportViewer.RefreshReport();

                    // Reached only when every step above succeeded, so a failed attempt leaves the
                    // flag false.
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception exp)
            {
                // Any exception from the path lookup, the binding or the refresh is logged and not
                // rethrown, so the window stays open with whatever the viewer shows.
                _service.LogError("InventoryAdjustmentReport / LoadReport", null, exp);
            }
        }
    }
}
