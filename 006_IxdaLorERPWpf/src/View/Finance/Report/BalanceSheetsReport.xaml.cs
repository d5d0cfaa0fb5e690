/*
 * Builds a side-by-side balance sheet table from a BalanceSheet view model and shows it in an RDLC
 * local report inside a Metro window. Assets fill columns 0 to 2 and liabilities fill columns 3 to
 * 5 of the same rows. Total assets, total liabilities and the date sit only on the first row.
 * Loaded runs GetAccountingReportAsync and then LoadReport as its continuation, and both use the
 * Accounting field, so the table is filled before the report binds it.
 */
using IxdaLor.ERP.Wpf.ReportDatasets;
using System.Data;
using Microsoft.Reporting.WinForms;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports.BalanceSheet;

namespace IxdaLor.ERP.Wpf.View.Finance.Report
{
    /// <summary>
    /// Interaction logic for BalanceSheetsReport.xaml
    /// </summary>
    public partial class BalanceSheetsReport : MetroWindow
    {
        public IndexViewModel _indexViewModel {  get; set; }
        private bool _isReportViewerLoaded;
        private readonly ERPServices _service;
        public BalanceSheetsReport(IndexViewModel viewModel)
        {
            InitializeComponent();
            _service = new ERPServices();
            _indexViewModel = viewModel;
            // LoadReport is queued as the continuation, so it sees the table only after it has
            // been rebuilt.
            Loaded += (s, e) => GetAccountingReportAsync().GetAwaiter().OnCompleted(() => LoadReport());
        }
        /// <summary>
        /// Written by GetAccountingReportAsync and read by LoadReport, which binds it as the
        /// report's data.
        /// </summary>
        DataTable Accounting = new DataTable();
        public async Task GetAccountingReportAsync()
        {
            var Items = new ReportDatasets.BalanceSheetsReport();
            //همچنین datatable قبل به آن اضافه می شود
            Accounting = new DataTable();

            //adding DataColumn
            Accounting.Columns.Add("AssetsName", Type.GetType("System.String"));
            // Every column is typed as string, including numbers, balances and totals, so each
            // value goes through ToString before it is stored.
            Accounting.Columns.Add("AssetsNumber", Type.GetType("System.String"));
            Accounting.Columns.Add("AssetsBalance", Type.GetType("System.String"));

            Accounting.Columns.Add("LiabilitiesName", Type.GetType("System.String"));
            Accounting.Columns.Add("LiabilitiesNumber", Type.GetType("System.String"));
            Accounting.Columns.Add("LiabilitiesBalance", Type.GetType("System.String"));

            Accounting.Columns.Add("TotalAssets", Type.GetType("System.String"));
            Accounting.Columns.Add("TotalLiabilities", Type.GetType("System.String"));
            Accounting.Columns.Add("Date", Type.GetType("System.String"));
            //adding Item to DataTable 
            DataRow dr = Accounting.NewRow();

            // The row count becomes the larger of assetCount and liabilityCount.
            int assetCount = _indexViewModel.Assets.Count;
            int liabilityCount = _indexViewModel.Liabilities.Count;
            bool first = true;
            // Only the first asset row carries the totals and the date in columns 6 to 8. Later
            // asset rows leave those columns empty.
            for (int i = 0; i < assetCount; i++)
            {
                if (first)
                {
                    dr[0] = _indexViewModel.Assets[i].Name;
                    dr[1] = _indexViewModel.Assets[i].Number;
                    dr[2] = _indexViewModel.Assets[i].Balance.ToString();
                    dr[6] = _indexViewModel.TotalAssets.ToString();
                    dr[7] = _indexViewModel.TotalLiabilities.ToString();
                    dr[8] = _indexViewModel.StrDate.ToString();
                    Accounting.Rows.Add(dr);
                    first = false;
                    continue;
                }
                else
                {
                    dr = Accounting.NewRow();
                    dr[0] = _indexViewModel.Assets[i].Name;
                    dr[1] = _indexViewModel.Assets[i].Number;
                    dr[2] = _indexViewModel.Assets[i].Balance.ToString();
                    Accounting.Rows.Add(dr);
                }

            }
            // Liabilities are written into the rows the asset loop created. Example: with 2 assets
            // and 4 liabilities, rows 0 and 1 come from the asset loop. Rows 2 and 3 are appended
            // empty here and receive only liability columns, so their asset columns stay DBNull.
            for (int i = 0; i < liabilityCount; i++)
            {
                // Rows.Add() with no values appends an empty row, so Rows[i] below exists once the
                // liabilities outnumber the assets.
                if (i >= assetCount)
                    Accounting.Rows.Add();
                // This is still true only when there were no assets. In that case the totals and
                // date go onto row 0, which this loop has just appended. With no assets and no
                // liabilities, the table has no rows and the totals are never written.
                if (first)
                {
                    Accounting.Rows[i][6] = _indexViewModel.TotalAssets.ToString();
                    Accounting.Rows[i][7] = _indexViewModel.TotalLiabilities.ToString();
                    Accounting.Rows[i][8] = _indexViewModel.StrDate.ToString();
                    first = false;
                }

                Accounting.Rows[i][3] = _indexViewModel.Liabilities[i].Name;
                Accounting.Rows[i][4] = _indexViewModel.Liabilities[i].Number;
                Accounting.Rows[i][5] = _indexViewModel.Liabilities[i].Balance.ToString();
            }
            Items.Tables.Add(Accounting);


            await Task.CompletedTask;
        }

        private void LoadReport()
        {
            try
            {
                // Keeps a later Loaded event from adding a second data source with the same name.
                if (!_isReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("BalanceSheetsReport");

                    // The name must match the dataset declared in the report definition.
                    ReportDataSource ds = new ReportDataSource()
                    {
                        Name = "BalanceSheetsReport",
                        Value = Accounting
                    };
                    ReportViewer.LocalReport.DataSources.Add(ds);

                    ReportViewer.RefreshReport();
                    _isReportViewerLoaded = true;
                }

            }
            catch (Exception ex)
            {
                // Failures are logged under this location text and swallowed.
                _service.LogError("BalanceSheetsReport / LoadReport", null, ex);
            }
        }
    }
}
