// Stand-in for Microsoft.Reporting.NETCore (not the real report engine, which is not served here):
// LocalReport (with LocalReport.Shared.cs) renders the data sources and parameters it is handed as a
// plain PDF (title, parameters, one table per data source) through PlainPdfReport.
using System.Data;

namespace Microsoft.Reporting.NETCore;

public sealed partial class LocalReport
{
    public byte[] Render(string format)
    {
        if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException("This stand-in renders PDF only: " + format);
        return PlainPdfReport.Render(this);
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
