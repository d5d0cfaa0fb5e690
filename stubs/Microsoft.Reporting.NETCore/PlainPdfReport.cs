// Shared by the stand-ins for Microsoft.Reporting.NETCore and Microsoft.Reporting.WinForms (linked into
// both; not the real report engine): draws a title, the parameters and each data source as a table of
// its columns and rows into a PDF with PdfSharpCore. Text is written as given (Arabic is not shaped).
using System.Collections;
using System.Data;
using System.Globalization;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Microsoft.Reporting;

internal static class PlainPdfReport
{
    private const double Margin = 36, RowHeight = 16, CellPadding = 3;

    private static readonly string FontFamily = OperatingSystem.IsWindows() ? "Arial" : "DejaVu Sans";

    public static byte[] Render(string title, IEnumerable<(string Name, string Value)> parameters,
        IEnumerable<(string Name, object Value)> dataSources)
    {
        var titleFont = new XFont(FontFamily, 16, XFontStyle.Bold);
        var headFont = new XFont(FontFamily, 9, XFontStyle.Bold);
        var font = new XFont(FontFamily, 9, XFontStyle.Regular);

        var tables = dataSources.Select(d => (d.Name, Table: ToTable(d.Value))).ToList();
        bool landscape = tables.Any(t => t.Table.Columns.Length > 6);

        using var document = new PdfDocument();
        document.Info.Title = title;
        XGraphics gfx = null;
        double y = 0;

        void NewPage()
        {
            gfx?.Dispose();
            var page = document.AddPage();
            page.Size = PageSize.A4;
            page.Orientation = landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            gfx = XGraphics.FromPdfPage(page);
            y = Margin;
        }

        void EnsureRoom(double height)
        {
            if (y + height > gfx.PageSize.Height - Margin)
                NewPage();
        }

        NewPage();
        gfx.DrawString(title ?? string.Empty, titleFont, XBrushes.Black, new XRect(Margin, y, gfx.PageSize.Width - 2 * Margin, 24), XStringFormats.TopLeft);
        y += 30;

        foreach (var (name, value) in parameters)
        {
            EnsureRoom(RowHeight);
            gfx.DrawString($"{name}: {value}", font, XBrushes.Black, new XRect(Margin, y, gfx.PageSize.Width - 2 * Margin, RowHeight), XStringFormats.TopLeft);
            y += RowHeight;
        }

        foreach (var (name, table) in tables)
        {
            y += RowHeight / 2;
            EnsureRoom(3 * RowHeight);
            gfx.DrawString(name ?? string.Empty, headFont, XBrushes.Black, new XRect(Margin, y, gfx.PageSize.Width - 2 * Margin, RowHeight), XStringFormats.TopLeft);
            y += RowHeight + 2;
            if (table.Columns.Length == 0)
                continue;

            double width = (gfx.PageSize.Width - 2 * Margin) / table.Columns.Length;
            DrawRow(gfx, table.Columns, headFont, y, width, XBrushes.LightGray);
            y += RowHeight;
            foreach (var row in table.Rows)
            {
                if (y + RowHeight > gfx.PageSize.Height - Margin)
                {
                    NewPage();
                    DrawRow(gfx, table.Columns, headFont, y, width, XBrushes.LightGray);
                    y += RowHeight;
                }
                DrawRow(gfx, row, font, y, width, null);
                y += RowHeight;
            }
        }

        gfx.Dispose();
        using var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }

    private static void DrawRow(XGraphics gfx, string[] cells, XFont font, double y, double width, XBrush fill)
    {
        for (int i = 0; i < cells.Length; i++)
        {
            var cell = new XRect(Margin + i * width, y, width, RowHeight);
            if (fill != null)
                gfx.DrawRectangle(fill, cell);
            gfx.DrawRectangle(XPens.Gray, cell);
            gfx.DrawString(Fit(gfx, cells[i], font, width - 2 * CellPadding), font, XBrushes.Black,
                new XRect(cell.X + CellPadding, y, width - 2 * CellPadding, RowHeight), XStringFormats.CenterLeft);
        }
    }

    /// <summary>Cuts a text that is wider than its cell.</summary>
    private static string Fit(XGraphics gfx, string text, XFont font, double width)
    {
        if (gfx.MeasureString(text, font).Width <= width)
            return text;
        while (text.Length > 1 && gfx.MeasureString(text + "…", font).Width > width)
            text = text[..^1];
        return text + "…";
    }

    /// <summary>A data source as column names and rows of text: a DataTable's columns, or the public
    /// properties of the items of a list.</summary>
    private static (string[] Columns, List<string[]> Rows) ToTable(object value)
    {
        if (value is DataTable dataTable)
        {
            var columns = dataTable.Columns.Cast<DataColumn>().ToArray();
            return (columns.Select(c => c.ColumnName).ToArray(),
                dataTable.Rows.Cast<DataRow>().Select(r => columns.Select(c => Text(r[c])).ToArray()).ToList());
        }

        var items = value is IEnumerable list and not string ? list.Cast<object>().Where(i => i != null).ToList() : new List<object>();
        if (items.Count == 0)
            return (Array.Empty<string>(), new List<string[]>());
        var properties = items[0].GetType().GetProperties()
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
        return (properties.Select(p => p.Name).ToArray(),
            items.Select(i => properties.Select(p => Text(p.GetValue(i))).ToArray()).ToList());
    }

    private static string Text(object value)
        => value is null or DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
}
