/*
 * Shows an account summation report in a ReportViewer window. When the window loads, the rows of
 * the given IndexViewModel's OtherCreditorRows are copied into a string-only DataTable. Once that
 * is done, LoadReport binds the table to the local report definition and renders it. The
 * accountDetail field links the two steps, so GetGridListDataAsync has to finish before LoadReport
 * reads it. Errors while loading the report are logged through ERPServices rather than shown.
 */
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport;
using IxdaLor.ERP.Wpf.View.AccountDetail.Report;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Account.Report
{
    /// <summary>
    /// Interaction logic for AccountSummationReport.xaml
    /// </summary>
    public partial class AccountSummationReport : MetroWindow
    {
        /// <summary>
        /// Set after the first successful load so the data source is added to the viewer only once;
        /// a later Loaded event rebuilds accountDetail, but the viewer keeps the table it was first
        /// given.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        private readonly ERPServices _service;
        private readonly List<ReportDatasets.AccountSummationReport> _list = [];
        private IndexViewModel _viewModel;
        /// <summary>
        /// Holds the report rows and is replaced with a new table on every call to
        /// GetGridListDataAsync.
        /// </summary>
        private System.Data.DataTable accountDetail = new System.Data.DataTable();
        public AccountSummationReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            this.Loaded += (s, e) =>
            {
                // The data step returns a task that is already complete, so LoadReport runs as its
                // continuation once the table is filled.
                GetGridListDataAsync(viewModel).GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }

        /// <summary>
        /// Builds a table of eight string columns with one row per entry in OtherCreditorRows; the
        /// dates and the account-group label come from the window's view model and are the same on
        /// every row. With no entries the table has its columns but no rows.
        /// </summary>
        private async Task GetGridListDataAsync(IndexViewModel accountDetailViewModel)
        {
            var ds = new ReportDatasets.AccountSummationReport();
            accountDetail = new System.Data.DataTable();
            accountDetail.Columns.Add("Debtor", Type.GetType("System.String"));
            accountDetail.Columns.Add("Creditor", Type.GetType("System.String"));
            accountDetail.Columns.Add("Balance", Type.GetType("System.String"));
            accountDetail.Columns.Add("Percentage", Type.GetType("System.String"));
            accountDetail.Columns.Add("DateFrom", Type.GetType("System.String"));
            accountDetail.Columns.Add("DateTo", Type.GetType("System.String"));
            accountDetail.Columns.Add("AccountTreeName", Type.GetType("System.String"));
            accountDetail.Columns.Add("Name", Type.GetType("System.String"));

            var row = accountDetail.NewRow();
            var isFirst = true;
            foreach (var _ in accountDetailViewModel.OtherCreditorRows)
                if (isFirst)
                {
                    row = accountDetail.NewRow();
                    row[0] = _.Debtor;
                    row[1] = _.Creditor;
                    row[2] = _.Balance;
                    row[3] = _.Percentage;
                    row[4] = _viewModel.StartDate.ToShortDateString();
                    row[5] = _viewModel.EndDate.ToShortDateString();
                    // Picks the group label from the _otherCreditors code: "201" gives other
                    // creditors, "10301" customers and "103" other debtors, while any other value,
                    // for example "20101", falls through to the suppliers label.
                    row[6] = _viewModel._otherCreditors == "201" ? TranslationSource.Instance["OtherCreditorsReportLabel"] : _viewModel._otherCreditors == "10301" ? TranslationSource.Instance["CustomersReportLabel"] : _viewModel._otherCreditors == "103" ? TranslationSource.Instance["OtherDebtorsReportLabel"] : TranslationSource.Instance["SuppliersReportLabel"];
                    row[7] = _.Name;
                    accountDetail.Rows.Add(row);
                    isFirst = false;
                }
                else
                {
                    row = accountDetail.NewRow();
                    row[0] = _.Debtor;
                    row[1] = _.Creditor;
                    row[2] = _.Balance;
                    row[3] = _.Percentage;
                    row[4] = _viewModel.StartDate.ToShortDateString();
                    row[5] = _viewModel.EndDate.ToShortDateString();
                    row[6] = _viewModel._otherCreditors == "201" ? TranslationSource.Instance["OtherCreditorsReportLabel"] : _viewModel._otherCreditors == "10301" ? TranslationSource.Instance["CustomersReportLabel"] : _viewModel._otherCreditors == "103" ? TranslationSource.Instance["OtherDebtorsReportLabel"] : TranslationSource.Instance["SuppliersReportLabel"];
                    row[7] = _.Name;
                    accountDetail.Rows.Add(row);
                }

            ds.Tables.Add(accountDetail);
            await Task.CompletedTask;
        }
        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // The report file and the data source share the name AccountSummationReport;
                    // the data source name must match the dataset name inside the report
                    // definition, or the viewer cannot bind it.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath($"{nameof(AccountSummationReport)}");
                    var reportDataSources = new ReportDataSource()
                    {
                        Name = $"{nameof(AccountSummationReport)}",
                        Value = accountDetail
                    };
                    ReportViewer.LocalReport.DataSources.Add(reportDataSources);
                    ReportViewer.RefreshReport();
                    // Set only after RefreshReport returns, so an exception leaves the flag false
                    // and the error is logged instead of propagating.
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                _service.LogError($"{nameof(AccountDetailReport)} / {nameof(LoadReport)}", null, ex);
            }
        }
    }
}
