/*
 * Builds a DataTable of recovered sale lines and shows it in a ReportViewer window. Each of the
 * three constructors takes a data source: a FormViewModel, an IndexViewModel or an
 * ExtendOutputModel. Each constructor is paired with a builder that fills the shared recoveredSale
 * field. On Loaded the builder runs and LoadReport is chained through the awaiter's OnCompleted.
 * All three builders make the same ten columns, and only the first row carries the header values
 * (number, total, date, sales invoice number, user name). LoadReport binds the table once and logs
 * any exception.
 */
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales.Report
{
    /// <summary>
    /// Interaction logic for RecoveredSaleReport.xaml
    /// </summary>
    public partial class RecoveredSaleReport : MetroWindow
    {
        /// <summary>
        /// Each constructor sets only one of _viewModel, _indexViewModel and _extendOutputModel;
        /// the other two stay null, so each builder may read only its own source.
        /// </summary>
        FormViewModel _viewModel;
        IndexViewModel _indexViewModel;
        /// <summary>
        /// Stops LoadReport from adding a second data source if it is called again.
        /// </summary>
        private bool _isReportViewerLoaded;
        /// <summary>
        /// The table passed to the viewer. Each builder replaces it, so LoadReport must run after
        /// the builder, which the OnCompleted chaining ensures.
        /// </summary>
        DataTable recoveredSale = new DataTable();

        private ExtendOutputModel _extendOutputModel;
        private ERPServices _service;

        public RecoveredSaleReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
           _service = new ERPServices();
            
            Loaded += (s, e) =>
            {
                // OnCompleted runs LoadReport whether the task succeeds or faults, and the
                // exception of a faulted task is not observed here.
                GetGridListAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });

            };
        }
        public RecoveredSaleReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                GetRecoveredSaleReportAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });

            };
        }


        public RecoveredSaleReport(ExtendOutputModel extendOutputModel)
        {
            InitializeComponent();
            _extendOutputModel = extendOutputModel;
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                GetExtendOutputRecoveredSaleReportAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });

            };
        }


        /// <summary>
        /// Fills the table from the open form: detail text comes from the Value of Item and
        /// MeasureUnit, and the user name comes from the view model's _currentUser, not from a
        /// stored sale field as in the other two builders.
        /// </summary>
        public async Task GetGridListAsync()
        {
            var dataSet = new ReportDatasets.RecoveredSaleReport();

            // A new table is made on each call, because adding a column name that already exists
            // to the same table throws.
            recoveredSale = new DataTable();

            // The index writes below depend on this order: 0 ItemName through 4 TotalPrice for
            // each line, and 5 Number through 9 UserName for the header.
            recoveredSale.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Number", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("Total", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Date", Type.GetType("System.String"));
            recoveredSale.Columns.Add("SalesInvoiceNumber", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("UserName", Type.GetType("System.String"));

            DataRow detailRow = recoveredSale.NewRow();
            // Header values are written only on the first row. With three details, rows 2 and 3
            // keep DBNull in columns 5 to 9.
            bool isFirist = true;

            // With no detail rows the table has columns but no rows, so the header values are not
            // written at all.
            foreach (var item in _viewModel.RecoveredDetailRows)
            {
                if (isFirist)
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item.Value;
                    detailRow[1] = item.MeasureUnit.Value;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    detailRow[5] = this._viewModel.Number;
                    detailRow[6] = this._viewModel.Total;
                    // The Date column is a string, so the date is stored in the current culture's
                    // short date format.
                    detailRow[7] = this._viewModel.Date.ToShortDateString();
                    detailRow[8] = this._viewModel.SalesInvoiceNumber;
                    detailRow[9] = _viewModel._currentUser.Name;
                    recoveredSale.Rows.Add(detailRow);
                    isFirist = false;
                }
                else
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item.Value;
                    detailRow[1] = item.MeasureUnit.Value;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    recoveredSale.Rows.Add(detailRow);

                }
            }

            dataSet.Tables.Add(recoveredSale);

            // Awaiting a completed task only makes the method async. All of the work above runs
            // synchronously on the calling thread.
            await Task.CompletedTask;
        }


        /// <summary>
        /// Same layout as GetGridListAsync, built from an ExtendOutputModel. Item, MeasureUnit and
        /// Date are taken as they are, without .Value or ToShortDateString, and UserName comes from
        /// the model.
        /// </summary>
        public async Task GetExtendOutputRecoveredSaleReportAsync()
        {
            var dataSet = new ReportDatasets.RecoveredSaleReport();

            recoveredSale = new DataTable();

            recoveredSale.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Number", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("Total", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Date", Type.GetType("System.String"));
            recoveredSale.Columns.Add("SalesInvoiceNumber", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("UserName", Type.GetType("System.String"));

            DataRow detailRow = recoveredSale.NewRow();
            bool isFirist = true;

            // An empty RecoveredSalesDetails gives a table with no rows.
            foreach (var item in _extendOutputModel.RecoveredSalesDetails)
            {
                if (isFirist)
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item;
                    detailRow[1] = item.MeasureUnit;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    detailRow[5] = this._extendOutputModel.Number;
                    detailRow[6] = this._extendOutputModel.Total;
                    detailRow[7] = this._extendOutputModel.Date;
                    detailRow[8] = this._extendOutputModel.SalesInvoiceNumber;
                    detailRow[9] = _extendOutputModel.UserName;
                    recoveredSale.Rows.Add(detailRow);
                    isFirist = false;
                }
                else
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item;
                    detailRow[1] = item.MeasureUnit;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    recoveredSale.Rows.Add(detailRow);

                }
            }

            dataSet.Tables.Add(recoveredSale);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Line values come from the index's RecoveredDetailRows and header values from
        /// SelectedRecoveredSale. That property is read only while handling the first row, so it
        /// must be set whenever there are detail rows.
        /// </summary>
        public async Task GetRecoveredSaleReportAsync()
        {
            var dataSet = new ReportDatasets.RecoveredSaleReport();

            recoveredSale = new DataTable();

            recoveredSale.Columns.Add("ItemName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            recoveredSale.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Price", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Number", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("Total", Type.GetType("System.Decimal"));
            recoveredSale.Columns.Add("Date", Type.GetType("System.String"));
            recoveredSale.Columns.Add("SalesInvoiceNumber", Type.GetType("System.Int32"));
            recoveredSale.Columns.Add("UserName", Type.GetType("System.String"));

            DataRow detailRow = recoveredSale.NewRow();
            bool isFirist = true;

            foreach (var item in _indexViewModel.RecoveredDetailRows)
            {
                if (isFirist)
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item;
                    detailRow[1] = item.MeasureUnit;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    detailRow[5] = this._indexViewModel.SelectedRecoveredSale.Number;
                    detailRow[6] = this._indexViewModel.SelectedRecoveredSale.Total;
                    detailRow[7] = this._indexViewModel.SelectedRecoveredSale.Date;
                    detailRow[8] = this._indexViewModel.SelectedRecoveredSale.SalesInvoiceNumber;
                    detailRow[9] = _indexViewModel.SelectedRecoveredSale.UserName;
                    recoveredSale.Rows.Add(detailRow);
                    isFirist = false;
                }
                else
                {
                    detailRow = recoveredSale.NewRow();
                    detailRow[0] = item.Item;
                    detailRow[1] = item.MeasureUnit;
                    detailRow[2] = item.Quantity;
                    detailRow[3] = item.Price;
                    detailRow[4] = item.TotalPrice;
                    recoveredSale.Rows.Add(detailRow);

                }
            }

            dataSet.Tables.Add(recoveredSale);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Points the viewer at the report file and binds recoveredSale as its data source. It runs
        /// at most once per window while _isReportViewerLoaded is true.
        /// </summary>
        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // The path is looked up by report key through ReportsHelper.
                    ReportViewer.LocalReport.ReportPath = Helpers.Reports.ReportsHelper.GetReportPath("RecoveredSaleReport");


                    // In a local report, the data source name has to match the dataset name used
                    // in the report definition, or the report has no data to render.
                    var reportDataSource = new ReportDataSource
                    {
                        Name = "RecoveredSaleReport",
                        Value = this.recoveredSale
                    };
                    this.ReportViewer.LocalReport.DataSources.Add(reportDataSource);

                    this.ReportViewer.RefreshReport();
                    // The flag is set only after RefreshReport returns, so an exception above
                    // leaves it false.
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the window stays open with whatever the
                // viewer shows.
                _service.LogError("recoveredSale / LoadReport", null, ex);
            }
        }


    }
}
