/*
 * Window that renders an account statement with the local ReportViewer. Each constructor registers
 * a Loaded handler that first copies a view model's AccountDetailRows into the accountDetail
 * DataTable and then calls LoadReport, which binds that table to the report definition. It accepts
 * two view-model types, one from the account-detail screen and one from the
 * display-account-details screen, and both are copied into the same ten-column layout. The account
 * name and date range are written on the first row only, so the report has to take those header
 * values from that row.
 */
using System.Collections.Generic;
using System.Data;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using Microsoft.Reporting.WinForms;
using System;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.View.AccountDetail.Report
{
    public partial class AccountDetailReport : MetroWindow
    {
        List<ReportDatasets.AccountDetailReport> _list = new List<ReportDatasets.AccountDetailReport>();
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Set after the first successful binding, after which LoadReport does nothing.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        readonly ERPServices _service;

        /// <summary>
        /// Rebuilt by one of the GetGridList methods and handed to the viewer by LoadReport, so it
        /// must be filled before LoadReport runs.
        /// </summary>
        private DataTable accountDetail = new DataTable();

        /// <summary>
        /// Used from the account-detail screen. Only this constructor sets _indexViewModel, which
        /// GetGridListAsync reads.
        /// </summary>
        public AccountDetailReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();

            Loaded += (s, e) =>
            {
                // OnCompleted schedules LoadReport to run after the table-building task finishes,
                // so the viewer is bound to a filled table.
                GetGridListAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }


        /// <summary>
        /// On this path _indexViewModel stays null, and the table is built by GetGridListDataAsync
        /// from the passed view model instead.
        /// </summary>
        public AccountDetailReport(ViewModel.DisplayAccountDetails.IndexViewModel accountDetailsViewModel)
        {
            InitializeComponent();
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                GetGridListDataAsync(accountDetailsViewModel).GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }

        private async Task GetGridListDataAsync(ViewModel.DisplayAccountDetails.IndexViewModel accountDetailViewModel)
        {
            var data = new ReportDatasets.AccountDetailReport();
            accountDetail = new DataTable();
            // Rows are filled by position, so this column order must match the index assignments
            // below: 0 Debtor through 9 DateTo.
            accountDetail.Columns.Add("Debtor" , typeof(string));
            accountDetail.Columns.Add("Creditor" , typeof(string));
            accountDetail.Columns.Add("Date" , typeof(string));
            accountDetail.Columns.Add("Note" , typeof(string));
            // Balance is the only decimal column. Every other column, including the dates, holds
            // display text.
            accountDetail.Columns.Add("Balance" , typeof(decimal));
            accountDetail.Columns.Add("OperationType" , typeof(string));
            accountDetail.Columns.Add("OperationNumber" , typeof(string));
            accountDetail.Columns.Add("AccountName" , typeof(string));
            accountDetail.Columns.Add("DateFrom" , typeof(string));
            accountDetail.Columns.Add("DateTo" , typeof(string));


            DataRow row = accountDetail.NewRow();
            bool firstRow = true;
            foreach (var detail in accountDetailViewModel.AccountDetailRows)
            {
                // Only the first row receives columns 7–9 (account name, start date, end date),
                // and later rows leave them as DBNull. For example, three details give three rows
                // with AccountName set on the first only, while no details give an empty table
                // with no header values.
                if (firstRow)
                {
                    row = accountDetail.NewRow();

                    row[0] = detail.Debtor;
                    row[1] = detail.Creditor;
                    // ToShortDateString uses the current culture, so the date text depends on the
                    // machine's regional settings.
                    row[2] = detail.Date.ToShortDateString();
                    row[3] = detail.Note;
                    row[4] = detail.Balance;
                    row[5] = detail.StrOperationType;
                    row[6] = detail.OperationNumber;
                    row[7] = accountDetailViewModel.AccountName;
                    row[8] = accountDetailViewModel.StartDate.ToShortDateString();
                    row[9] = accountDetailViewModel.EndDate.ToShortDateString();
                    accountDetail.Rows.Add(row);
                    firstRow = false;
                }
                else
                {
                    row = accountDetail.NewRow();

                    row[0] = detail.Debtor;
                    row[1] = detail.Creditor;
                    row[2] = detail.Date.ToShortDateString();
                    row[3] = detail.Note;
                    row[4] = detail.Balance;
                    row[5] = detail.StrOperationType;
                    row[6] = detail.OperationNumber;
                    accountDetail.Rows.Add(row);
                }
            }

            data.Tables.Add(accountDetail);

            // Nothing is awaited, so the method finishes synchronously and returns an already
            // completed task.
            await Task.CompletedTask;
        }


        /// <summary>
        /// Same layout and first-row rule as GetGridListDataAsync, but it reads _indexViewModel, so
        /// it only works on an instance made by the first constructor.
        /// </summary>
        public async Task GetGridListAsync()
        {  
            var data = new ReportDatasets.AccountDetailReport();
            accountDetail = new DataTable();
            accountDetail.Columns.Add("Debtor" , typeof(string));
            accountDetail.Columns.Add("Creditor" , typeof(string));
            accountDetail.Columns.Add("Date" , typeof(string));
            accountDetail.Columns.Add("Note" , typeof(string));
            accountDetail.Columns.Add("Balance" , typeof(decimal));
            accountDetail.Columns.Add("OperationType" , typeof(string));
            accountDetail.Columns.Add("OperationNumber" , typeof(string));
            accountDetail.Columns.Add("AccountName" , typeof(string));
            accountDetail.Columns.Add("DateFrom" , typeof(string));
            accountDetail.Columns.Add("DateTo" , typeof(string));

            DataRow row = accountDetail.NewRow();
            bool firstRow = true;
            foreach (var detail in _indexViewModel.AccountDetailRows)
            {
                // The account name and dates go on the first row only, as in GetGridListDataAsync.
                if (firstRow)
                {
                    row = accountDetail.NewRow();

                    row[0] = detail.Debtor;
                    row[1] = detail.Creditor;
                    row[2] = detail.Date.ToShortDateString();
                    row[3] = detail.Note;
                    row[4] = detail.Balance;
                    row[5] = detail.StrOperationType;
                    row[6] = detail.OperationNumber;
                    row[7] = _indexViewModel.AccountName;
                    row[8] = _indexViewModel.StartDate.ToShortDateString();
                    row[9] = _indexViewModel.EndDate.ToShortDateString();
                    accountDetail.Rows.Add(row);
                    firstRow = false;
                }
                else
                {
                    row = accountDetail.NewRow();

                    row[0] = detail.Debtor;
                    row[1] = detail.Creditor;
                    row[2] = detail.Date.ToShortDateString();
                    row[3] = detail.Note;
                    row[4] = detail.Balance;
                    row[5] = detail.StrOperationType;
                    row[6] = detail.OperationNumber;
                    accountDetail.Rows.Add(row);
                }
            }

            data.Tables.Add(accountDetail);

            await Task.CompletedTask;
        }


        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // The .rdlc path is resolved by name through ReportsHelper.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("AccountDetailReport");
                    // The data source name must equal the dataset name declared inside the report
                    // definition, or the viewer cannot find its data.
                    var reportDataSource = new ReportDataSource()
                    {
                        Name = "AccountDetailReport",
                        Value = accountDetail
                    };

                    ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                    ReportViewer.RefreshReport();
                    // Set only after the binding succeeds, so a failed attempt is logged and
                    // leaves the flag false.
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged under this context string and not rethrown, so the window
                // stays open.
                _service.LogError("AccountDetailReport / LoadReport", null, e);
            }
        }
    }
}
