/*
 * Shows a supplier's transactions in a local report viewer window. The caller passes in the report
 * view model that holds the transactions. On Loaded, GetTransactionsAsync copies the view model's
 * transactions and date range into an all-string DataTable held in _transactions. LoadReport then
 * binds that table as the single data source of the report. The Loaded handler fixes this order,
 * because LoadReport reads _transactions. The _isReportViewerLoaded flag stops the viewer from
 * being bound more than once.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Supplier.Report
{
    public partial class SupplierReportReport : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Supplied by the caller; its Transactions, StartDate and EndDate are read only when the
        /// table is built.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Replaced on every GetTransactionsAsync call and later handed to the report data source,
        /// so it must be filled before LoadReport runs.
        /// </summary>
        private DataTable _transactions= new DataTable();
        private readonly Core.Models.Supplier.SupplierReport.OutputModel _transactionModel;
        /// <summary>
        /// Set only after a successful bind; once true, later LoadReport calls do nothing.
        /// </summary>
        private bool _isReportViewerLoaded =false;
        private ERPServices _service;
        private decimal _balance = 0;

        public SupplierReportReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            // Used in this window only to log errors from LoadReport.
            _service = new ERPServices();

            this.Loaded += (s, e) =>
            {
                // GetTransactionsAsync has no pending awaits, so its task is already complete
                // here, and the continuation binds the report right after the table is built.
                GetTransactionsAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }
        public async Task GetTransactionsAsync()
        {
            // The finished table is attached to this dataset at the end of the method.
            var ds = new ReportDatasets.SupplierReportReport();

            #region
            {
                // A fresh table on each call keeps the seven columns from being added twice when
                // the method runs again.
                _transactions = new DataTable();
                // Every column holds text, so dates go in through ToShortDateString (current
                // culture) and the balance through ToString before they reach the report.
                _transactions.Columns.Add("Debtor", Type.GetType("System.String"));
                _transactions.Columns.Add("Creditor", Type.GetType("System.String"));
                _transactions.Columns.Add("Date", Type.GetType("System.String"));
                _transactions.Columns.Add("Note", Type.GetType("System.String"));
                _transactions.Columns.Add("Balance", Type.GetType("System.String"));
                // The report's date range is copied onto every row next to the transaction fields.
                _transactions.Columns.Add("DateFrom", Type.GetType("System.String"));
                _transactions.Columns.Add("DateTo", Type.GetType("System.String"));

                // With a null or empty list the table keeps its columns but has no rows, and the
                // report is still bound to it.
                if (_indexViewModel.Transactions != null && _indexViewModel.Transactions.Count > 0)
                {
                    // Cleared after the first transaction; the two branches below fill each row
                    // with the same values.
                    bool firstRow = true;
                    foreach (var transaction in _indexViewModel.Transactions)
                    {
                        
                        if (firstRow)
                        {
                            var newRow = _transactions.NewRow();
                            newRow[0] = transaction.Debtor.ToString();
                            newRow[1] = transaction.Creditor.ToString();
                            newRow[2] = transaction.Date.ToShortDateString();
                            // A null note becomes an empty string, so the cell is never left as
                            // DBNull.
                            newRow[3] = transaction.Note ?? "";
                            newRow[4] = transaction.Balance.ToString();
                            newRow[5] = _indexViewModel.StartDate.ToShortDateString();
                            newRow[6] = _indexViewModel.EndDate.ToShortDateString();
                            _transactions.Rows.Add(newRow);
                            firstRow = false;
                        }
                        else
                        {
                            var newRow = _transactions.NewRow();
                            newRow[0] = transaction.Debtor.ToString();
                            newRow[1] = transaction.Creditor.ToString();
                            newRow[2] = transaction.Date.ToShortDateString();
                            newRow[3] = transaction.Note ?? "";
                            newRow[4] = transaction.Balance.ToString();
                            newRow[5] = _indexViewModel.StartDate.ToShortDateString();
                            newRow[6] = _indexViewModel.EndDate.ToShortDateString();
                            _transactions.Rows.Add(newRow);
                        }
                    }
                }

            }
            #endregion

            // A DataTable can belong to only one DataSet; the table was created fresh above, so
            // adding it here does not clash with an earlier owner.
            ds.Tables.Add(_transactions);
            await Task.CompletedTask;
        }
        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // ReportsHelper resolves the report definition file from the report name.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("SupplierReportReport");

                    // Create data source
                    var dataSource = new ReportDataSource
                    {
                        Name = "SupplierReportReport",
                        Value = _transactions
                    };

                    // Clearing first leaves exactly one source, named SupplierReportReport, with
                    // _transactions as its value.
                    ReportViewer.LocalReport.DataSources.Clear();
                    ReportViewer.LocalReport.DataSources.Add(dataSource);
                    ReportViewer.LocalReport.EnableExternalImages = true;
                    // Renders the report; only after this does the flag block a rebind.
                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown. The flag stays false and the viewer stays
                // empty.
                _service.LogError("SupplierReportReport / LoadReport", null, ex);
            }
        }
    }
}
