// Stand-in for Microsoft.Reporting.NETCore (not the real report engine, which is not served here):
// LocalReport keeps the data sources and parameters it is handed and renders them as a plain PDF
// (title, parameters, one table per data source), laid out by PlainReportLayout and painted by
// PlainPdfReport. It does not read the report definition: ReportPath only has to name an existing
// file, whose name is the title.
using System.Data;

namespace Microsoft.Reporting.NETCore;

public sealed class LocalReport
{
    private readonly List<ReportParameter> _parameters = new();

    public string ReportPath { get; set; }

    public bool EnableExternalImages { get; set; }

    public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

    public void SetParameters(IEnumerable<ReportParameter> parameters)
    {
        foreach (var parameter in parameters)
        {
            _parameters.RemoveAll(p => p.Name == parameter.Name);
            _parameters.Add(parameter);
        }
    }

    public byte[] Render(string format)
    {
        if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException("This stand-in renders PDF only: " + format);
        if (!File.Exists(ReportPath))
            throw new FileNotFoundException("Report definition not found.", ReportPath);

        return PlainPdfReport.Render(
            Path.GetFileNameWithoutExtension(ReportPath),
            _parameters.Select(p => (p.Name, p.Value)),
            DataSources.Select(d => (d.Name, (object)d.Value)));
    }
}

public sealed class ReportDataSource
{
    public ReportDataSource(string name, DataTable dataSourceValue)
    {
        Name = name;
        Value = dataSourceValue;
    }

    public string Name { get; }

    public DataTable Value { get; }
}

public sealed class ReportParameter
{
    public ReportParameter(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; }

    public string Value { get; }
}
