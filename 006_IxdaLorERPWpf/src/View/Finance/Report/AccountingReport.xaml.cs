/*
 * Turns the trial balance rows held by an AccountingReports view model into a DataTable and shows
 * it in an RDLC local report inside a Metro window. The constructor hooks Loaded so that
 * GetAccountingReportAsync builds the table first, and LoadReport then binds that same table to
 * the ReportViewer. Both methods go through the Accounting field, so the table has to be built
 * before LoadReport reads it.
 */
using Microsoft.Reporting.WinForms;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports;
using System.Data;

namespace IxdaLor.ERP.Wpf.View.Finance.Report
{
    /// <summary>
    /// Interaction logic for AccountingReport.xaml
    /// </summary>
    public partial class AccountingReport : MetroWindow
    {
        /// <summary>
        /// Source of the trial balance rows and of the sum and date values. It is only read here.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;
        private bool _isReportViewerLoaded;
        ERPServices _service;
        public AccountingReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();

            // LoadReport is attached as the continuation of the table-building task, so it runs
            // only after the Accounting field holds the filled table.
            Loaded += (s, e) => GetAccountingReportAsync().GetAwaiter().OnCompleted(() => LoadReport());
        }
        /// <summary>
        /// Shared by both methods: GetAccountingReportAsync assigns a new table here, and
        /// LoadReport hands whichever table is current to the report viewer.
        /// </summary>
        DataTable Accounting = new DataTable();
        public async Task GetAccountingReportAsync()
        {
            var Items = new PurchasInvoiceReport();
            //همچنین datatable قبل به آن اضافه می شود
            Accounting = new DataTable();

            //adding DataColumn
            Accounting.Columns.Add("Name", Type.GetType("System.String"));
            Accounting.Columns.Add("Number", Type.GetType("System.Int32"));
            Accounting.Columns.Add("Debtor", Type.GetType("System.Decimal"));
            Accounting.Columns.Add("Creditor", Type.GetType("System.Decimal"));
            //Min
            Accounting.Columns.Add("SumCreditor", Type.GetType("System.Decimal"));
            Accounting.Columns.Add("SumDebtor", Type.GetType("System.Decimal"));
            Accounting.Columns.Add("StrDate", Type.GetType("System.String"));

            //adding Item to DataTable 
            DataRow dr = Accounting.NewRow();
            var first = true;
            // Only the first row gets the summary columns. With three trial balance rows, row 0
            // holds SumCreditor, SumDebtor and StrDate, while rows 1 and 2 carry only Name,
            // Number, Debtor and Creditor and leave the rest as DBNull. With no rows, the table
            // keeps its columns and stays empty.
            foreach (AccountingReportGrid item in _indexViewModel.TrialBalanceRows)
            {
                if (first)
                {
                    dr = Accounting.NewRow();
                    dr[0] = item.Name;
                    dr[1] = item.Number;
                    dr[2] = item.Debtor;
                    dr[3] = item.Creditor;
                    //Min
                    dr[4] = _indexViewModel.SumCreditor;
                    dr[5] = _indexViewModel.SumDebtor;
                    dr[6] = _indexViewModel.StrDate;
                    Accounting.Rows.Add(dr);
                    first = false;
                    continue;
                }
                else
                {
                    dr = Accounting.NewRow();
                    dr[0] = item.Name;
                    dr[1] = item.Number;
                    dr[2] = item.Debtor;
                    dr[3] = item.Creditor;
                    Accounting.Rows.Add(dr);
                }

            }

            Items.Tables.Add(Accounting);


            // No real asynchronous work happens here. The await only gives the method its Task
            // signature, so the task completes as soon as the table is filled.
            await Task.CompletedTask;
        }

        private void LoadReport()
        {
            try
            {
                // The flag stops a later Loaded event from adding a second data source under the
                // same name.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("AccountingReport");

                    // Name has to match the dataset name in the report definition, or the report
                    // gets no data for that dataset.
                    ReportDataSource ds = new ReportDataSource()
                    {
                        Name = "AccountingReport",
                        Value = Accounting
                    };
                    ReportViewer.LocalReport.DataSources.Add(ds);

                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged under this location text and not rethrown, so the window stays
                // open.
                _service.LogError("AccountingReport / LoadReport", null, ex);
            }
        }


    }
}
