/*
 * Renders an RDLC template from the Reports folder beside the application to PDF bytes. It binds
 * one DataTable under the report's own name, plus any parameters given.
 */
using System.Data;
using Microsoft.Reporting.NETCore;

namespace IxdaLor.ERP.Api.Services.Reporting;

public sealed class ReportPdfRenderer : IReportPdfRenderer
{
    public byte[] RenderPdf(string reportName, DataTable table, params ReportParameter[] parameters)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Reports", reportName + ".rdlc");
        // A missing template fails before LocalReport is created, naming the file.
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("قالب التقرير غير موجود: " + reportName + ".rdlc", path);
        }

        var report = new LocalReport
        {
            ReportPath = path,
            EnableExternalImages = true
        };

        // مصدر البيانات يُربط باسم التقرير نفسه.
        report.DataSources.Add(new ReportDataSource(reportName, table));

        // Parameters are set only when at least one is passed.
        if (parameters.Length > 0)
        {
            report.SetParameters(parameters);
        }

        return report.Render("PDF");
    }
}
