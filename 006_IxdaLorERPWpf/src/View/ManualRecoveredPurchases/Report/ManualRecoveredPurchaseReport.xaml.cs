/*
 * Window that renders a recovered-purchase invoice through the RDLC ReportViewer. Either
 * constructor first reshapes its view model's detail lines into the same tuple list. BuildTable
 * then flattens that list into a DataTable whose header values sit only on the first row. The
 * Loaded event triggers LoadReport, which sets the report path, adds the table as a data source
 * and refreshes the viewer once.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;
using System.Data;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases.Report;

public partial class ManualRecoveredPurchaseReport : MetroWindow
{
    /// Resolved through `ReportsHelper.GetReportPath`.
    private const string RdlcName = "RecoveredPurchaseReport";

    private readonly ERPServices _service;
    private readonly DataTable _table;
    /// <summary>
    /// Keeps a repeated Loaded event from adding a second data source.
    /// </summary>
    private bool _isReportViewerLoaded;

    public ManualRecoveredPurchaseReport(FormViewModel viewModel)
    {
        InitializeComponent();
        _service = new ERPServices();
        _table = BuildTable(
            viewModel.DetailRows.Select(d => (d.ItemName, d.MeasureUnitName, d.Quantity, d.Price, d.TotalPrice)).ToList(),
            viewModel.Number, viewModel.Total, viewModel.Date.ToShortDateString(), viewModel.SelectedTargetAccount?.Value);
        Loaded += (s, e) => LoadReport();
    }

    /// Constructor used from the index page's "Print" button.
    public ManualRecoveredPurchaseReport(IndexViewModel indexViewModel)
    {
        InitializeComponent();
        _service = new ERPServices();
        // The null-forgiving operator relies on the caller having checked for a selection before
        // constructing this window.
        Core.Models.ManualRecoveredPurchases.OutputModel selected = indexViewModel.SelectedManualRecoveredPurchase!;
        _table = BuildTable(
            indexViewModel.DetailRows.Select(d => (d.Item, d.MeasureUnit, d.Quantity, d.Price, d.TotalPrice)).ToList(),
            selected.Number, selected.Total, selected.Date, selected.TargetAccountName);
        Loaded += (s, e) => LoadReport();
    }

    private static DataTable BuildTable(
        IReadOnlyList<(string Item, string MeasureUnit, decimal Quantity, decimal Price, decimal TotalPrice)> rows,
        int number, decimal total, string date, string? supplierName)
    {
        // Rows are filled by column index, so the order of these Add calls fixes what each index
        // means.
        DataTable table = new DataTable();
        table.Columns.Add("ItemName", typeof(string));
        table.Columns.Add("Quantity", typeof(decimal));
        table.Columns.Add("MeasureUnitName", typeof(string));
        table.Columns.Add("Price", typeof(decimal));
        table.Columns.Add("TotelPriceLiby", typeof(decimal));
        table.Columns.Add("TotelPrice", typeof(decimal));
        table.Columns.Add("PurchaseNumber", typeof(int));
        table.Columns.Add("recoveredNumber", typeof(int));
        table.Columns.Add("Date", typeof(string));
        table.Columns.Add("TotalPrice", typeof(decimal));
        table.Columns.Add("SupplierName", typeof(string));

        bool first = true;
        foreach ((string Item, string MeasureUnit, decimal Quantity, decimal Price, decimal TotalPrice) in rows)
        {
            DataRow row = table.NewRow();
            row[0] = Item;
            row[1] = Quantity;
            row[2] = MeasureUnit;
            row[3] = Price;
            row[4] = TotalPrice;
            // The line total is written to both column 4 and column 5.
            row[5] = TotalPrice;
            // Number, date, total and supplier go only on the first row, and column 6 stays DBNull
            // on every row. With three lines, rows two and three hold DBNull in columns 7–10. With
            // no lines, the table is empty and the header values are lost.
            if (first) { row[7] = number; row[8] = date; row[9] = total; row[10] = supplierName ?? string.Empty; first = false; }
            table.Rows.Add(row);
        }
        return table;
    }

    private void LoadReport()
    {
        try
        {
            if (_isReportViewerLoaded != true)
            {
                ReportViewer.LocalReport.ReportPath = IxdaLor.ERP.Wpf.Helpers.Reports.ReportsHelper.GetReportPath(RdlcName);
                Microsoft.Reporting.WinForms.ReportDataSource reportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource()
                {
                    Name = RdlcName,
                    Value = _table
                };
                ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer.RefreshReport();
                // The flag is set only after a successful load, so after an exception a later
                // Loaded event tries again.
                _isReportViewerLoaded = true;
            }
        }
        catch (Exception ex)
        {
            // Failures are logged but not shown to the user, so the viewer stays blank.
            _service.LogError("ManualRecoveredPurchaseReport / LoadReport", null, ex);
        }
    }
}
