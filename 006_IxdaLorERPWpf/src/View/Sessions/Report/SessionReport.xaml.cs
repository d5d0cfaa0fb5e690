/*
 * Builds one table of rows from a SessionDetailReportModel's payment accounts and sends it to a
 * local report that is printed. If no model is given, the constructor shows a message and stops.
 * Otherwise it fills SessionReportDetail through GetpurchaseFirstProductoAsync and, once that task
 * completes, runs LoadReportXprenter, which loads the printer layout, binds the table, sets the
 * image parameter and prints. LoadReport loads a display layout and refreshes the viewer instead,
 * and both loaders share the _isReportViewerLoaded guard.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.View.Sessions.Report
{
    /// <summary>
    /// Interaction logic for SessionReport.xaml
    /// </summary>
    public partial class SessionReport : MetroWindow
    {
        private readonly SessionDetailReportModel _indexViewModel;

        /// <summary>
        /// Filled by GetpurchaseFirstProductoAsync and read by both loaders as the report data
        /// source, so it must be built before either loader runs.
        /// </summary>
        private DataTable SessionReportDetail = new DataTable();

        /// <summary>
        /// Set only after a loader finishes without throwing, so a failed attempt leaves it false.
        /// </summary>
        private bool _isReportViewerLoaded;

        private ERPServices _service;
        public SessionReport(SessionDetailReportModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;

            _service = new ERPServices();

            // With no model there is nothing to fill, so no report is set up for this window.
            if (_indexViewModel == null)
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
                return;
            }

            GetpurchaseFirstProductoAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        public async Task GetpurchaseFirstProductoAsync()
        {
            ReportDatasets.SessionReport DtSet = new ReportDatasets.SessionReport();

            SessionReportDetail = new DataTable();

            // Rows are filled by column index below, so this order is fixed: 0 account name, 1
            // value, 2 user, 3 start date, 4 end date, 5 company, 6 operation type.
            SessionReportDetail.Columns.Add("PaymentAccountName", Type.GetType("System.String"));
            SessionReportDetail.Columns.Add("Value", Type.GetType("System.Decimal"));
            SessionReportDetail.Columns.Add("UserName", Type.GetType("System.String"));
            SessionReportDetail.Columns.Add("StartDate", Type.GetType("System.String"));
            SessionReportDetail.Columns.Add("EndDate", Type.GetType("System.String"));
            SessionReportDetail.Columns.Add("CompanyName", Type.GetType("System.String"));
            SessionReportDetail.Columns.Add("OperationType", Type.GetType("System.String"));

            DataRow DrDetail = SessionReportDetail.NewRow();
            var llflag = true;

            foreach (var row in _indexViewModel.PaymentAccounts)
            {
                // Only the first account row carries the user, session dates and company name;
                // later rows leave columns 2 to 5 as DBNull. Three accounts give three rows, and
                // only the first has a UserName. An empty account list gives a table with columns
                // but no rows.
                if (llflag)
                {
                    DrDetail = SessionReportDetail.NewRow();
                    DrDetail[0] = row.PaymentAccountName;
                    DrDetail[1] = row.Value;
                    DrDetail[6] = row.OperationType.DisplayName();
                    DrDetail[2] = _indexViewModel.UserName;
                    DrDetail[3] = _indexViewModel.StartDate;
                    DrDetail[4] = _indexViewModel.EndDate;
                    DrDetail[5] = ERPSettingProperty.CompanyName;
                    SessionReportDetail.Rows.Add(DrDetail);
                    llflag = false;
                }
                else
                {
                    DrDetail = SessionReportDetail.NewRow();
                    DrDetail[0] = row.PaymentAccountName;
                    DrDetail[1] = row.Value;
                    DrDetail[6] = row.OperationType.DisplayName();
                    SessionReportDetail.Rows.Add(DrDetail);
                }

            }

            DtSet.Tables.Add(SessionReportDetail);

            // The method has no other await, so it runs to completion synchronously and returns an
            // already completed task.
            await Task.CompletedTask;
        }

        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // Load Report
                    ReportViewer.LocalReport.ReportPath =
                        ReportsHelper.GetReportPath("SessionReport");

                    //pass value to datatset

                    ReportDataSource rds = new ReportDataSource();

                    // The data source name must match the dataset name in the report definition,
                    // or the report cannot bind the table.
                    rds.Name = "SessionReport";
                    rds.Value = SessionReportDetail;

                    //pass ds to RDL
                    ReportViewer.LocalReport.DataSources.Add(rds);

                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the flag stays false.
                _service.LogError("SessionReport / LoadReport", null, ex);                
            }
        }

        private void LoadReportXprenter()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // Load Report
                    ReportViewer.LocalReport.ReportPath =
                        ReportsHelper.GetReportPath("SessionReportXPrinter");

                    //pass value to datatset

                    ReportDataSource rds = new ReportDataSource();

                    rds.Name = "SessionReport";
                    rds.Value = SessionReportDetail;

                    //pass ds to RDL
                    ReportViewer.LocalReport.DataSources.Add(rds);

                    //AutoPrint
                    ReportViewer.LocalReport.EnableExternalImages = true;

                    //لود الصورة من السيتنج
                    var imagePath = ERPSettingProperty.CompanyImage;

                    // ImagePath passes the company image location from settings; the report can
                    // load it only as an external image, which is why EnableExternalImages is set
                    // above.
                    ReportParameter parameter = new ReportParameter("ImagePath", imagePath);
                    this.ReportViewer.LocalReport.SetParameters(parameter);

                    // On this path the configured local report is handed to ReportsHelper.Print,
                    // and the viewer is not refreshed.
                    ReportsHelper.Print(ReportViewer.LocalReport);
                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                _service.LogError("SessionReport / LoadReport", null, ex);
            }
        }
    }
}
