/*
 * Shows a recovered purchase in a local RDLC report viewer. Each of the three constructors takes a
 * different source of data: the edit form view model, the index view model with a selected row, or
 * an output model. Each constructor hooks Loaded to the matching builder, which fills the shared
 * recoveredPurchase table with one row per detail line. LoadReport then binds that table under the
 * name RecoveredPurchaseReport. Header values such as invoice number, date, total and supplier go
 * only on the first row.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System.Data;

namespace IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report
{
    /// <summary>
    /// Interaction logic for RecoveredPurchaseReport.xaml
    /// </summary>
    public partial class RecoveredPurchaseReport : MetroWindow
    {
        /// <summary>
        /// Only one of the three source fields is set, depending on the constructor used. The
        /// others stay null and are read only by their own builder.
        /// </summary>
        readonly FormViewModel _viewModel;
        readonly IndexViewModel _indexViewModel;

        /// <summary>
        /// Guards LoadReport so that the data source is added and the report rendered only once,
        /// even if Loaded fires again.
        /// </summary>
        bool _isReportViewerLoaded = false;
        Core.Models.RecoveredPurchases.ExtendOutputModel _extendOutputModel;
        IxdaLorApp.ERPServices _service;
        public RecoveredPurchaseReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new IxdaLorApp.ERPServices();
            Loaded += (s, e) =>
            {
                // LoadReport is registered as a continuation, so it runs only after the table has
                // been rebuilt.
                GetGridListAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }


        /// <summary>
        /// Reads the grid rows and the selected row of the index screen.
        /// RecoveredPurchaseSelectedRow must be set whenever the grid has rows.
        /// </summary>
        public RecoveredPurchaseReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new IxdaLorApp.ERPServices();
            Loaded += (s, e) =>
            {
                GetpurchaseInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }



        /// <summary>
        /// Uses an output model that already carries its detail lines and header values. Its prices
        /// are rounded to three decimals.
        /// </summary>
        public RecoveredPurchaseReport(Core.Models.RecoveredPurchases.ExtendOutputModel extendOutputModel)
        {
            InitializeComponent();
            _extendOutputModel = extendOutputModel;
            _service = new IxdaLorApp.ERPServices();
            Loaded += (s, e) =>
            {
                GetRecoveredPurchasesOutputModel().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }



        /// <summary>
        /// Holds the table that LoadReport binds. Each builder replaces it with a new table before
        /// adding rows.
        /// </summary>
        DataTable recoveredPurchase = new DataTable();
        /// <summary>
        /// Builds the rows from the edit form's RecoveredInvoicedetails. Items and measure units
        /// are read through their Value properties.
        /// </summary>
        public async Task GetGridListAsync()
        {
            ReportDatasets.RecoveredPurchaseReport dataSet = new ReportDatasets.RecoveredPurchaseReport();

            recoveredPurchase = new DataTable();
            // Column order matters, because rows are filled by index: 0 to 5 are per-line values
            // and 6 to 10 are header values. The names must match the fields of the
            // RecoveredPurchaseReport dataset in the report.
            recoveredPurchase.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPriceLiby", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("PurchaseNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("recoveredNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("Date", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("SupplierName", Type.GetType("System.String"));

            DataRow row = recoveredPurchase.NewRow();
            // True only for the first detail. After that row is written it becomes false, so every
            // later row leaves columns 6 to 10 as DBNull.
            bool isTrue = true;
            foreach (var detail in _viewModel.RecoveredInvoicedetails)
            {
                // The first row is the only one that carries the invoice number, recovered number,
                // date, total and supplier. For example, three detail lines give three rows, and
                // only row 0 has a supplier name. An empty detail list gives a table with columns
                // and no rows.
                if (isTrue)
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.Item.Value;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnit.MeasureUnit.Value;
                    row[3] = detail.Price;
                    row[4] = detail.TotelPriceLiby;
                    row[5] = detail.TotelPrice;
                    row[6] = _viewModel.PurchaseInvoiceNumber;
                    row[7] = _viewModel.Number;
                    // The date is stored as text through ToShortDateString, so its format follows
                    // the current culture.
                    row[8] = _viewModel.Date.ToShortDateString();
                    row[9] = _viewModel.TotelPrice;
                    row[10] = _viewModel.SupplierName;
                    recoveredPurchase.Rows.Add(row);
                    isTrue = false;
                }
                else
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.Item.Value;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnit.MeasureUnit.Value;
                    row[3] = detail.Price;
                    row[4] = detail.TotelPriceLiby;
                    row[5] = detail.TotelPrice;
                    recoveredPurchase.Rows.Add(row);
                }
            }
            // Adds the table to a local dataset object. The report itself is fed from the
            // recoveredPurchase field.
            dataSet.Tables.Add(recoveredPurchase);
            // Every step above runs synchronously, so the returned task is already complete.
            await Task.CompletedTask;
        }


        /// <summary>
        /// Same layout as GetGridListAsync. The data comes from the index view model's detail grid
        /// and its selected recovered purchase.
        /// </summary>
        public async Task GetpurchaseInvoiceByIdAsync()
        {
            ReportDatasets.RecoveredPurchaseReport dataSet = new ReportDatasets.RecoveredPurchaseReport();

            recoveredPurchase = new DataTable();
            recoveredPurchase.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPriceLiby", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("PurchaseNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("recoveredNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("Date", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("SupplierName", Type.GetType("System.String"));

            DataRow row = recoveredPurchase.NewRow();
            bool isTrue = true;
            foreach (var detail in _indexViewModel.RecoveredPurchaseDetailGridRows)
            {
                if (isTrue)
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.ItemName;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnitName;
                    row[3] = detail.Price;
                    // Columns 4 and 5 both receive the line's TotalPrice, because this row type is
                    // read through a single total.
                    row[4] = detail.TotalPrice;
                    row[5] = detail.TotalPrice;
                    // The header values come from RecoveredPurchaseSelectedRow, which is read only
                    // while the first row is built.
                    row[6] = _indexViewModel.RecoveredPurchaseSelectedRow.PurchaseInvoiceNumber;
                    row[7] = _indexViewModel.RecoveredPurchaseSelectedRow.Number;
                    row[8] = _indexViewModel.RecoveredPurchaseSelectedRow.Date.ToShortDateString();
                    row[9] = _indexViewModel.RecoveredPurchaseSelectedRow.TotelPrice;
                    row[10] = _indexViewModel.RecoveredPurchaseSelectedRow.SupplierName;
                    recoveredPurchase.Rows.Add(row);
                    isTrue = false;
                }
                else
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.ItemName;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnitName;
                    row[3] = detail.Price;
                    row[4] = detail.TotalPrice;
                    row[5] = detail.TotalPrice;
                    recoveredPurchase.Rows.Add(row);
                }
            }
            dataSet.Tables.Add(recoveredPurchase);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Same layout again, filled from the output model's RecoveredPurchaseDetails.
        /// </summary>
        public async Task GetRecoveredPurchasesOutputModel()
        {
            ReportDatasets.RecoveredPurchaseReport dataSet = new ReportDatasets.RecoveredPurchaseReport();

            recoveredPurchase = new DataTable();
            recoveredPurchase.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPriceLiby", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("PurchaseNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("recoveredNumber", Type.GetType("System.Int32"));
            recoveredPurchase.Columns.Add("Date", Type.GetType("System.String"));
            recoveredPurchase.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredPurchase.Columns.Add("SupplierName", Type.GetType("System.String"));

            DataRow row = recoveredPurchase.NewRow();
            bool isTrue = true;
            foreach (var detail in _extendOutputModel.RecoveredPurchaseDetails)
            {
                if (isTrue)
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.ItemName;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnitName;
                    // Math.Round to three places uses round-half-to-even. For example, 12.34567
                    // becomes 12.346 and 2.0005 becomes 2.000. Quantity is not rounded.
                    row[3] = Math.Round(detail.Price, 3);
                    row[4] = Math.Round(detail.TotalPrice, 3);
                    row[5] = Math.Round(detail.TotalPrice, 3);
                    row[6] = _extendOutputModel.PurchaseInvoiceNumber;
                    row[7] = _extendOutputModel.Number;
                    row[8] = _extendOutputModel.Date.ToShortDateString();
                    // The header total is rounded the same way as the line amounts.
                    row[9] = Math.Round(_extendOutputModel.TotelPrice, 3);
                    row[10] = _extendOutputModel.SupplierName;
                    recoveredPurchase.Rows.Add(row);
                    isTrue = false;
                }
                else
                {
                    row = recoveredPurchase.NewRow();
                    row[0] = detail.ItemName;
                    row[1] = detail.Quantity;
                    row[2] = detail.MeasureUnitName;
                    row[3] = Math.Round(detail.Price, 3);
                    row[4] = Math.Round(detail.TotalPrice, 3);
                    row[5] = Math.Round(detail.TotalPrice, 3);
                    recoveredPurchase.Rows.Add(row);
                }
            }
            dataSet.Tables.Add(recoveredPurchase);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Load the recovered purchase report and fill it
        /// </summary>
        void LoadReport()
        {

            try
            {
                // On the first run, this sets the report path from ReportsHelper, adds the table
                // as the data source named RecoveredPurchaseReport and renders the report. Later
                // calls do nothing, so no second data source with the same name is added.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("RecoveredPurchaseReport");
                    ReportDataSource records = new ReportDataSource()
                    {
                        Name = "RecoveredPurchaseReport",
                        Value = recoveredPurchase
                    };

                    ReportViewer.LocalReport.DataSources.Add(records);

                    ReportViewer.RefreshReport();

                    // The flag is set only after the report renders without an exception. After a
                    // failure, a later call tries the whole setup again.
                    _isReportViewerLoaded = true;
                }


            }
            catch (Exception ex)
            {
                // Any failure in setting the path, binding or rendering is logged through
                // ERPServices and not rethrown, so the window stays open with an empty viewer.
                _service.LogError("recoveredPurchase / LoadReport", null, ex);
            }
        }
    }
}
