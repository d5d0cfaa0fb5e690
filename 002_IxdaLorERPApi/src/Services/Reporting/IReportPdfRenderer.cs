/*
 * Declares a renderer that turns a named report, its data table and parameters into PDF bytes.
 */
using System.Data;
using Microsoft.Reporting.NETCore;

namespace IxdaLor.ERP.Api.Services.Reporting;

public interface IReportPdfRenderer
{
    byte[] RenderPdf(string reportName, DataTable table, params Microsoft.Reporting.NETCore.ReportParameter[] parameters);
}
