/*
 * Builds a side-by-side income statement table from an IncomeStatement view model and shows it in
 * an RDLC local report inside a Metro window. Income accounts fill columns 0 to 2 and expense
 * accounts fill columns 3 to 5. Total income, total expense, profit and the date are stored once,
 * on row 0. Loaded starts GetAccountingReportAsync and attaches LoadReport as its continuation;
 * both go through the Accounting field, so the report binds the table the first method just built.
 */
using IxdaLor.ERP.Wpf.ReportDatasets;
using System.Data;
using Microsoft.Reporting.WinForms;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports.IncomeStatement;
using IxdaLor.ERP.Wpf.Helpers.Reports;

namespace IxdaLor.ERP.Wpf.View.Finance.Report
{
    /// <summary>
    /// Interaction logic for IncomeStatementReport.xaml
    /// </summary>
    public partial class IncomeStatementReport : MetroWindow
    {
        public IndexViewModel _indexViewModel { get; set; }
        private bool _isReportViewerLoaded;
        private readonly ERPServices _service;
        public IncomeStatementReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            _service = new ERPServices();
            _indexViewModel = viewModel;
            Loaded += (s, e) => GetAccountingReportAsync().GetAwaiter().OnCompleted(() => LoadReport());
        }
        /// <summary>
        /// Replaced by GetAccountingReportAsync on each call, then passed as the report data source
        /// by LoadReport.
        /// </summary>
        DataTable Accounting = new DataTable();
        public async Task GetAccountingReportAsync()
        {
            var Items = new ReportDatasets.IncomeStatementReport();
            //همچنین datatable قبل به آن اضافه می شود
            Accounting = new DataTable();

            //adding DataColumn
            Accounting.Columns.Add("IncomeName", Type.GetType("System.String"));
            // All ten columns are strings, so numbers, balances, totals and profit are each
            // converted with ToString before being stored.
            Accounting.Columns.Add("IncomeNumber", Type.GetType("System.String"));
            Accounting.Columns.Add("IncomeBalance", Type.GetType("System.String"));

            Accounting.Columns.Add("ExpenseName", Type.GetType("System.String"));
            Accounting.Columns.Add("ExpenseNumber", Type.GetType("System.String"));
            Accounting.Columns.Add("ExpenseBalance", Type.GetType("System.String"));

            Accounting.Columns.Add("TotalIncome", Type.GetType("System.String"));
            Accounting.Columns.Add("TotalExpens", Type.GetType("System.String"));
            Accounting.Columns.Add("Profit", Type.GetType("System.String"));
            Accounting.Columns.Add("Date", Type.GetType("System.String"));
            //adding Item to DataTable 
            DataRow dr = Accounting.NewRow();

            // The row count is the larger of incomeCount and expenseCount. With 3 incomes and 1 expense, rows 1 and 2
            // leave the expense columns empty.
            int incomeCount = _indexViewModel.IncomeAccounts.Count;
            int expenseCount = _indexViewModel.ExpenseAccount.Count;
            bool first = true;
            for (int i = 0; i < incomeCount; i++)
            {
                // The first income row also receives total income, total expense, profit and the
                // date in columns 6 to 9.
                if (first)
                {
                    dr[0] = _indexViewModel.IncomeAccounts[i].Name;
                    dr[1] = _indexViewModel.IncomeAccounts[i].Number;
                    dr[2] = _indexViewModel.IncomeAccounts[i].Balance.ToString();
                    dr[6] = _indexViewModel.TotalIncome.ToString();
                    dr[7] = _indexViewModel.TotalExpens.ToString();
                    dr[8] = _indexViewModel.Profit.ToString();
                    dr[9] = _indexViewModel.StrDate.ToString();
                    Accounting.Rows.Add(dr);
                    first = false;
                    continue;
                }
                else
                {
                    dr = Accounting.NewRow();
                    dr[0] = _indexViewModel.IncomeAccounts[i].Name;
                    dr[1] = _indexViewModel.IncomeAccounts[i].Number;
                    dr[2] = _indexViewModel.IncomeAccounts[i].Balance.ToString();
                    Accounting.Rows.Add(dr);
                }

            }
            // This is still true only when there were no income accounts. The summary then goes
            // into a row of its own, so the table always has at least one row holding totals,
            // profit and date, even when both lists are empty.
            if (first)
            {
                dr[6] = _indexViewModel.TotalIncome.ToString();
                dr[7] = _indexViewModel.TotalExpens.ToString();
                dr[8] = _indexViewModel.Profit.ToString();
                dr[9] = _indexViewModel.StrDate.ToString();
                Accounting.Rows.Add(dr);
            }
            for (int i = 0; i < expenseCount; i++)
            {
                // This compares against Rows.Count rather than incomeCount, because with no income
                // accounts the summary row already exists. Example: with 0 incomes and 2 expenses,
                // expense 0 lands on summary row 0. Then i = 1 equals Count 1, so an empty row is
                // appended for expense 1.
                if (i >= Accounting.Rows.Count)
                    Accounting.Rows.Add();

                Accounting.Rows[i][3] = _indexViewModel.ExpenseAccount[i].Name;
                Accounting.Rows[i][4] = _indexViewModel.ExpenseAccount[i].Number;
                Accounting.Rows[i][5] = _indexViewModel.ExpenseAccount[i].Balance.ToString();
            }
            Items.Tables.Add(Accounting);


            await Task.CompletedTask;
        }

        private void LoadReport()
        {
            try
            {
                // Prevents a repeated Loaded event from registering the same data source twice.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("IncomeStatementReport");

                    // The name must match the dataset in the report definition, or that dataset
                    // stays empty.
                    ReportDataSource ds = new ReportDataSource()
                    {
                        Name = "IncomeStatementReport",
                        Value = Accounting
                    };
                    ReportViewer.LocalReport.DataSources.Add(ds);

                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with this location text and not rethrown, so the window
                // stays open.
                _service.LogError("IncomeStatementReport / LoadReport", null, ex);
            }
        }
    }
}
