// Stand-in for Microsoft.Reporting.NETCore's PDF rendering (not the real report engine): paints a
// LocalReport's pages, laid out on A4, into a PDF with PdfSharpCore.
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Microsoft.Reporting.NETCore;

internal static class PlainPdfReport
{
    private static readonly string FontFamily = OperatingSystem.IsWindows() ? "Arial" : "DejaVu Sans";

    public static byte[] Render(LocalReport report)
    {
        var fonts = new Dictionary<(double, bool), XFont>();
        XFont Font(double size, bool bold)
        {
            if (!fonts.TryGetValue((size, bold), out var font))
                fonts[(size, bold)] = font = new XFont(FontFamily, size, bold ? XFontStyle.Bold : XFontStyle.Regular);
            return font;
        }

        // Always A4 in this stub, whatever the report defines; the real engine takes the page size
        // from the report definition.
        var size = PageSizeConverter.ToSize(PageSize.A4);
        List<List<ReportBox>> pages;
        using (var measuring = XGraphics.CreateMeasureContext(size, XGraphicsUnit.Point, XPageDirection.Downwards))
            pages = report.Layout(size.Width, size.Height,
                (text, fontSize, bold) => measuring.MeasureString(text, Font(fontSize, bold)).Width);

        using var document = new PdfDocument();
        document.Info.Title = Path.GetFileNameWithoutExtension(report.ReportPath);
        foreach (var boxes in pages)
        {
            var page = document.AddPage();
            page.Width = size.Width;
            page.Height = size.Height;
            using var gfx = XGraphics.FromPdfPage(page);
            foreach (var box in boxes)
            {
                var rect = new XRect(box.X, box.Y, box.Width, box.Height);
                if (box.Shaded)
                    gfx.DrawRectangle(XBrushes.LightGray, rect);
                if (box.Framed)
                    gfx.DrawRectangle(XPens.Gray, rect);
                gfx.DrawString(box.Text, Font(box.FontSize, box.Bold), XBrushes.Black,
                    new XRect(box.X + ReportBox.Padding, box.Y, box.Width - 2 * ReportBox.Padding, box.Height), XStringFormats.CenterLeft);
            }
        }

        using var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }
}
