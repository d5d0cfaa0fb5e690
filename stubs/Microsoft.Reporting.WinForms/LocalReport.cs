// Stand-in for Microsoft.Reporting.WinForms' LocalReport (not the real report engine, which is not
// served here): with LocalReport.Shared.cs (shared with the Api's stand-in) it lays the data sources
// and parameters it is handed out as a title, the parameters and one table per data source;
// Render("Image") writes each page as an EMF into the stream the caller's callback gives, painted by
// GdiReportPainter. The default page settings are A4 portrait.
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms;

public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

public sealed class Warning
{
}

public sealed class ReportDataSource
{
    public string Name { get; set; }

    public object Value { get; set; }
}

public sealed class ReportPageSettings
{
    internal ReportPageSettings(PaperSize paperSize, Margins margins, bool isLandscape)
    {
        PaperSize = paperSize;
        Margins = margins;
        IsLandscape = isLandscape;
    }

    public PaperSize PaperSize { get; }

    public Margins Margins { get; }

    public bool IsLandscape { get; }
}

public sealed partial class LocalReport
{
    public void SetParameters(ReportParameter parameter) => SetParameters(new[] { parameter });

    /// <summary>A4 portrait with half-inch margins (hundredths of an inch).</summary>
    public ReportPageSettings GetDefaultPageSettings()
        => new(new PaperSize("A4", 827, 1169), new Margins(50, 50, 50, 50), false);

    /// <summary>Writes one EMF per page; the page size comes from the device info's PageWidth and
    /// PageHeight (inches), else from the default page settings.</summary>
    public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
    {
        if (format != "Image")
            throw new NotSupportedException("This stand-in renders EMF images only: " + format);

        var info = XDocument.Parse(deviceInfo).Root;
        var paper = GetDefaultPageSettings().PaperSize;
        float width = (Inches(info?.Element("PageWidth")?.Value) ?? paper.Width / 100f) * 72;
        float height = (Inches(info?.Element("PageHeight")?.Value) ?? paper.Height / 100f) * 72;

        var pages = Layout(width, height, GdiReportPainter.Measure);
        for (int i = 0; i < pages.Count; i++)
        {
            var stream = createStream($"{Path.GetFileNameWithoutExtension(ReportPath)}_{i + 1}", "EMF", null, "image/emf", true);
            GdiReportPainter.WriteEmf(stream, pages[i], width, height);
        }
        warnings = Array.Empty<Warning>();
    }

    private static float? Inches(string value)
        => value != null && value.EndsWith("in")
            ? float.Parse(value[..^2].Replace(',', '.'), CultureInfo.InvariantCulture)
            : null;
}
