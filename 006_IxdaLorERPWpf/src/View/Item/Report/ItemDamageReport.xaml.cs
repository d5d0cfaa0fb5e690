/*
 * Builds an item-damage printout in a WPF report window. One of three constructors picks the data
 * source: a damage entry form, the selected row of the damage list, or an already loaded output
 * model. On the window's Loaded event the matching builder copies that source's detail lines into
 * a fresh DataTable. Once the builder's task has completed, LoadReport points the ReportViewer at
 * the ItemDamageReport definition and binds the table under the ItemDamageReport dataset name.
 * Total price, note, date, user and number go only into the first table row; later rows carry just
 * the per-item columns.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Item.Report
{
    public partial class ItemDamageReport : MetroWindow
    {
        /// <summary>
        /// Form-side source; set only by the FormViewModel constructor and read only by
        /// GetGridListAsync.
        /// </summary>
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// List-side source; set only by the IndexViewModel constructor and read by
        /// GetItemDamageDetailAsync, which takes header values from its ItemDamageSelectedRow.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Set after the first successful bind, so a repeated Loaded event does not add a second
        /// data source to the viewer.
        /// </summary>
        private bool _isReportViewerLoaded;
        /// <summary>
        /// Set only by the ExtendOutputModel constructor; each constructor wires only the builder
        /// that reads its own source field, so the other two sources stay null without being read.
        /// </summary>
        private ExtendOutputModel _extendOutputModel;

        private ERPServices _service;

        /// <summary>
        /// Table handed to the viewer. Each builder replaces it with a new instance, so LoadReport
        /// has to run after the builder to bind the filled table rather than this empty one.
        /// </summary>
        private DataTable itemDamageDetal = new DataTable();

        /// <summary>
        /// Used from the entry form: reads the grid rows and header fields of the FormViewModel.
        /// </summary>
        public ItemDamageReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            // The build starts when the window's Loaded event fires. OnCompleted queues LoadReport
            // to run after the task finishes, and because GetResult is never called, it runs
            // whether the builder succeeded or threw.
            Loaded += (s, e) => GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Used from the damage list: detail rows come from the index grid, header values from the
        /// currently selected damage row.
        /// </summary>
        public ItemDamageReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new();
            Loaded += (s, e) => GetItemDamageDetailAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Used with a ready output model whose ItemDamageDetils collection supplies the detail
        /// lines.
        /// </summary>
        public ItemDamageReport(ExtendOutputModel extendOutputModel)
        {
            InitializeComponent();
            _extendOutputModel = extendOutputModel;
            _service = new();
            Loaded += (s, e) => GetExtendOutputModelItemDamageAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport();
            });
        }

        /// <summary>
        /// Does all its work before awaiting an already completed task, so it finishes
        /// synchronously. Columns are added in the order the indexer writes below use, so index 0
        /// is ItemName and index 8 is Number.
        /// </summary>
        public async Task GetGridListAsync()
        {
            var report = new ReportDatasets.ItemDamageReport();
            itemDamageDetal = new DataTable();

            itemDamageDetal.Columns.Add("ItemName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("SizingPiece", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("SizingBox", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("InventoryName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("TotalPrice", type: Type.GetType("System.Decimal"));
            itemDamageDetal.Columns.Add("Note", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Date", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("UserName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Number", type: Type.GetType("System.Int32"));

            var tableRow = itemDamageDetal.NewRow();

            bool isFirst = true;

            // With three grid rows the table gets three rows; only the first holds the header
            // columns, and the other two leave columns 4 to 8 as DBNull. With no grid rows the
            // table has its columns but no rows.
            foreach (var inventoryDetailRows in _viewModel.ItemDamageDetailGridRows)
            {
                if (isFirst)
                {
                    tableRow = itemDamageDetal.NewRow();

                    tableRow[0] = inventoryDetailRows.Item.Value;
                    tableRow[1] = inventoryDetailRows.SizingPiece;
                    tableRow[2] = inventoryDetailRows.SizingBox;
                    tableRow[3] = inventoryDetailRows.Inventory.Value;
                    // TotalPrice is stored in a Decimal column in this builder.
                    tableRow[4] = _viewModel.TotalPrice;
                    tableRow[5] = _viewModel.Note;
                    // The date is stored as a short date string formatted with the current
                    // culture, not as a DateTime.
                    tableRow[6] = _viewModel.Date.ToShortDateString();
                    tableRow[7] = _viewModel._currentUser.Name;
                    tableRow[8] = _viewModel.Number;
                    itemDamageDetal.Rows.Add(tableRow);
                    isFirst = false;

                }
                else
                {
                    tableRow = itemDamageDetal.NewRow();

                    tableRow[0] = inventoryDetailRows.Item.Value;
                    tableRow[1] = inventoryDetailRows.SizingPiece;
                    tableRow[2] = inventoryDetailRows.SizingBox;
                    tableRow[3] = inventoryDetailRows.Inventory.Value;
                    itemDamageDetal.Rows.Add(tableRow);
                }


            }

            report.Tables.Add(itemDamageDetal);
            await Task.CompletedTask;
        }


        /// <summary>
        /// Same column order as GetGridListAsync, but fed from the output model's ItemDamageDetils,
        /// whose items expose ItemName, piece and box quantities and InventoryName directly.
        /// </summary>
        public async Task GetExtendOutputModelItemDamageAsync()
        {
            var report = new ReportDatasets.ItemMovementReport();

            itemDamageDetal = new DataTable();

            itemDamageDetal.Columns.Add("ItemName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("SizingPiece", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("SizingBox", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("InventoryName", type: Type.GetType("System.String"));
            // TotalPrice is a String column in this builder and in GetItemDamageDetailAsync,
            // unlike the Decimal column in GetGridListAsync.
            itemDamageDetal.Columns.Add("TotalPrice", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Note", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Date", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("UserName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Number", type: Type.GetType("System.Int32"));

            var tableRow = itemDamageDetal.NewRow();

            bool isFirst = true;

            foreach (Core.Models.ItemDamageDetils.OutputModel inventoryDetailRows in _extendOutputModel.ItemDamageDetils)
            {
                if (isFirst)
                {
                    tableRow = itemDamageDetal.NewRow();

                    tableRow[0] = inventoryDetailRows.ItemName;
                    tableRow[1] = inventoryDetailRows.SizingPieceQuantity;
                    tableRow[2] = inventoryDetailRows.SizingBoxQuantity;
                    tableRow[3] = inventoryDetailRows.InventoryName;
                    // Header columns come from the output model itself and are written once, on
                    // the first detail line.
                    tableRow[4] = _extendOutputModel.TotalPrice;
                    tableRow[5] = _extendOutputModel.Note;
                    tableRow[6] = _extendOutputModel.Date.ToShortDateString();
                    tableRow[7] = _extendOutputModel.UserName;
                    tableRow[8] = _extendOutputModel.Number;
                    itemDamageDetal.Rows.Add(tableRow);
                    isFirst = false;

                }
                else
                {
                    tableRow = itemDamageDetal.NewRow();
                    tableRow[0] = inventoryDetailRows.ItemName;
                    tableRow[1] = inventoryDetailRows.SizingPieceQuantity;
                    tableRow[2] = inventoryDetailRows.SizingBoxQuantity;
                    tableRow[3] = inventoryDetailRows.InventoryName;
                    itemDamageDetal.Rows.Add(tableRow);
                }


            }
            report.Tables.Add(itemDamageDetal);
            await Task.CompletedTask;
        }



        /// <summary>
        /// List-side builder: per-item columns come from the index grid rows, header columns from
        /// ItemDamageSelectedRow, which is read only while filling the first row.
        /// </summary>
        public async Task GetItemDamageDetailAsync()
        {
            var report = new ReportDatasets.ItemMovementReport();

            itemDamageDetal = new DataTable();

            itemDamageDetal.Columns.Add("ItemName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("SizingPiece", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("SizingBox", type: Type.GetType("System.Int32"));
            itemDamageDetal.Columns.Add("InventoryName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("TotalPrice", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Note", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Date", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("UserName", type: Type.GetType("System.String"));
            itemDamageDetal.Columns.Add("Number", type: Type.GetType("System.Int32"));

            var tableRow = itemDamageDetal.NewRow();

            bool isFirst = true;

            // Rows are copied in grid order; an empty grid leaves the table with columns only, and
            // ItemDamageSelectedRow is then never read.
            foreach (var inventoryDetailRows in _indexViewModel.ItemDamageDetailGridRows)
            {
                if (isFirst)
                {
                    tableRow = itemDamageDetal.NewRow();

                    tableRow[0] = inventoryDetailRows.Item.Value;
                    tableRow[1] = inventoryDetailRows.SizingPiece;
                    tableRow[2] = inventoryDetailRows.SizingBox;
                    tableRow[3] = inventoryDetailRows.Inventory.Value;
                    tableRow[4] = _indexViewModel.ItemDamageSelectedRow.TotalPrice;
                    tableRow[5] = _indexViewModel.ItemDamageSelectedRow.Note;
                    tableRow[6] = _indexViewModel.ItemDamageSelectedRow.Date.ToShortDateString();
                    tableRow[7] = _indexViewModel.ItemDamageSelectedRow.UserName;
                    tableRow[8] = _indexViewModel.ItemDamageSelectedRow.Number;
                    itemDamageDetal.Rows.Add(tableRow);
                    isFirst = false;

                }
                else
                {
                    tableRow = itemDamageDetal.NewRow();

                    tableRow[0] = inventoryDetailRows.Item.Value;
                    tableRow[1] = inventoryDetailRows.SizingPiece;
                    tableRow[2] = inventoryDetailRows.SizingBox;
                    tableRow[3] = inventoryDetailRows.Inventory.Value;
                    itemDamageDetal.Rows.Add(tableRow);
                }


            }
            report.Tables.Add(itemDamageDetal);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Binds the table to the viewer once. The ReportDataSource Name has to match the dataset
        /// name inside the report definition for the report to find its data.
        /// </summary>
        private void LoadReport()
        {

            try
            {
                if (!_isReportViewerLoaded)
                {
                    // ReportsHelper resolves the file path of the named report definition.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("ItemDamageReport");
                    var dataSource = new ReportDataSource
                    {
                        Name = "ItemDamageReport",
                        Value = itemDamageDetal
                    };

                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    // RefreshReport renders the report with the data source just added.
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                };
            }
            catch (Exception ex)
            {
                // Any failure in path lookup, binding or rendering is logged with this location
                // label, and _isReportViewerLoaded stays false.
                _service.LogError("itemDamageReport / LoadReport", null, ex);
            }

        }
    }
}
