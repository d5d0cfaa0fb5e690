// Shared by the stand-ins for Microsoft.Reporting.NETCore and Microsoft.Reporting.WinForms (linked into
// both, each in its own namespace; not the real report engine): what a LocalReport keeps (the
// definition's path, the data sources and the parameters it is handed) and its layout by
// PlainReportLayout. It does not read the report definition: ReportPath only has to name an existing
// file, whose name is the title.
#if WINFORMS
namespace Microsoft.Reporting.WinForms;
#else
namespace Microsoft.Reporting.NETCore;
#endif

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

public sealed partial class LocalReport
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

    /// <summary>The report's pages on a page of the given size in points.</summary>
    internal List<List<ReportBox>> Layout(double width, double height, Func<string, double, bool, double> measure)
    {
        if (!File.Exists(ReportPath))
            throw new FileNotFoundException("Report definition not found.", ReportPath);
        return PlainReportLayout.Pages(Path.GetFileNameWithoutExtension(ReportPath),
            _parameters.Select(p => (p.Name, p.Value)),
            DataSources.Select(d => (d.Name, (object)d.Value)),
            width, height, measure);
    }
}
