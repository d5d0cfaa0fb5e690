// Stand-in for Microsoft.Reporting.WinForms' drawing (not the real report engine): paints the boxes
// PlainReportLayout lays out (text, and the images of byte[] cells) with GDI+, in points, on the viewer
// or into an EMF page for printing.
using System.Drawing;
using System.Drawing.Imaging;

namespace Microsoft.Reporting.WinForms;

internal static class GdiReportPainter
{
    private const string FontFamily = "Arial";
    private static readonly Graphics Measuring = CreateMeasuring();

    private static Graphics CreateMeasuring()
    {
        var graphics = Graphics.FromImage(new Bitmap(1, 1));
        graphics.PageUnit = GraphicsUnit.Point;
        return graphics;
    }

    private static Font Font(double size, bool bold)
        => new(FontFamily, (float)size, bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point);

    public static double Measure(string text, double size, bool bold)
    {
        using var font = Font(size, bold);
        lock (Measuring)
            return Measuring.MeasureString(text, font).Width;
    }

    /// <summary>Paints a page; the graphics' unit must be points.</summary>
    public static void Paint(Graphics graphics, IEnumerable<ReportBox> boxes)
    {
        using var pen = new Pen(Color.Gray, 0.5f);
        using var format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center };
        foreach (var box in boxes)
        {
            var rect = new RectangleF((float)box.X, (float)box.Y, (float)box.Width, (float)box.Height);
            if (box.Shaded)
                graphics.FillRectangle(Brushes.LightGray, rect);
            if (box.Framed)
                graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            if (box.Image != null)
            {
                DrawImage(graphics, box.Image, RectangleF.Inflate(rect, -(float)ReportBox.Padding, -(float)ReportBox.Padding));
                continue;
            }
            using var font = Font(box.FontSize, box.Bold);
            graphics.DrawString(box.Text, font, Brushes.Black,
                RectangleF.Inflate(rect, -(float)ReportBox.Padding, 0), format);
        }
    }

    /// <summary>Draws an image's bytes fitted into the box, keeping its proportions; bytes that are
    /// no image are left out.</summary>
    private static void DrawImage(Graphics graphics, byte[] bytes, RectangleF box)
    {
        try
        {
            using var stream = new MemoryStream(bytes);
            using var image = Image.FromStream(stream);
            float scale = Math.Min(box.Width / image.Width, box.Height / image.Height);
            graphics.DrawImage(image, box.X, box.Y, image.Width * scale, image.Height * scale);
        }
        catch (ArgumentException)
        {
        }
    }

    /// <summary>Writes a page of the given size in points into the stream as an EMF.</summary>
    public static void WriteEmf(Stream stream, IEnumerable<ReportBox> boxes, float width, float height)
    {
        using var reference = Graphics.FromHwnd(IntPtr.Zero);
        IntPtr hdc = reference.GetHdc();
        try
        {
            using var metafile = new Metafile(stream, hdc, new RectangleF(0, 0, width, height), MetafileFrameUnit.Point, EmfType.EmfPlusDual);
            using var graphics = Graphics.FromImage(metafile);
            graphics.PageUnit = GraphicsUnit.Point;
            graphics.FillRectangle(Brushes.White, 0, 0, width, height);
            Paint(graphics, boxes);
        }
        finally
        {
            reference.ReleaseHdc(hdc);
        }
    }
}
