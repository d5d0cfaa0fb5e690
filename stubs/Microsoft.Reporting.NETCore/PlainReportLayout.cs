// Shared by the stand-ins for Microsoft.Reporting.NETCore and Microsoft.Reporting.WinForms (linked into
// both; not the real report engine, which lays a report out from its definition): lays out a title, the
// parameters and each data source as a table of its columns and rows on pages of the given size, as
// boxes of text that each stand-in paints (a PDF in the Api; GDI+ in the viewer and for printing).
// Text is written as given (Arabic is not shaped). A byte[] cell (an image, such as a barcode) is a box
// holding the image, in a taller row; the viewer's painter draws it.
using System.Collections;
using System.Data;
using System.Globalization;

namespace Microsoft.Reporting;

/// <summary>A box of a page in points from its top left, with its text drawn inside it left-aligned
/// and vertically centred, or its image fitted inside it; table cells are framed, header cells shaded too.</summary>
internal readonly record struct ReportBox(double X, double Y, double Width, double Height, string Text, double FontSize, bool Bold, bool Framed, bool Shaded, byte[] Image = null)
{
    public const double Padding = 3;
}

internal static class PlainReportLayout
{
    private const double TitleSize = 16, TextSize = 9, RowHeight = 16, ImageRowHeight = 64;

    /// <param name="measure">The width in points of a text at a font size, bold or not.</param>
    public static List<List<ReportBox>> Pages(string title, IEnumerable<(string Name, string Value)> parameters,
        IEnumerable<(string Name, object Value)> dataSources, double pageWidth, double pageHeight,
        Func<string, double, bool, double> measure)
    {
        double margin = Math.Min(36, pageWidth / 20), width = pageWidth - 2 * margin, bottom = pageHeight - margin;
        var pages = new List<List<ReportBox>>();
        List<ReportBox> page = null;
        double y = 0;

        void NewPage()
        {
            page = new List<ReportBox>();
            pages.Add(page);
            y = margin;
        }

        void Row(object[] cells, bool bold, bool framed, bool shaded, double size, double height)
        {
            double cellWidth = width / cells.Length;
            for (int i = 0; i < cells.Length; i++)
                page.Add(cells[i] is byte[] image
                    ? new ReportBox(margin + i * cellWidth, y, cellWidth, height, string.Empty, size, bold, framed, shaded, image)
                    : new ReportBox(margin + i * cellWidth, y, cellWidth, height,
                        Fit((string)cells[i], size, bold, cellWidth - 2 * ReportBox.Padding, measure), size, bold, framed, shaded));
            y += height;
        }

        NewPage();
        Row(new[] { title ?? string.Empty }, true, false, false, TitleSize, 2 * RowHeight);
        foreach (var (name, value) in parameters)
        {
            if (y + RowHeight > bottom)
                NewPage();
            Row(new[] { $"{name}: {value}" }, false, false, false, TextSize, RowHeight);
        }

        foreach (var (name, value) in dataSources)
        {
            var (columns, rows) = ToTable(value);
            if (y + 3 * RowHeight > bottom)
                NewPage();
            y += RowHeight / 2;
            Row(new[] { name ?? string.Empty }, true, false, false, TextSize, RowHeight);
            if (columns.Length == 0)
                continue;
            Row(columns, true, true, true, TextSize, RowHeight);
            foreach (var row in rows)
            {
                double height = row.Any(c => c is byte[]) ? ImageRowHeight : RowHeight;
                if (y + height > bottom)
                {
                    NewPage();
                    Row(columns, true, true, true, TextSize, RowHeight);
                }
                Row(row, false, true, false, TextSize, height);
            }
        }
        return pages;
    }

    /// <summary>Cuts a text that is wider than its cell.</summary>
    private static string Fit(string text, double size, bool bold, double width, Func<string, double, bool, double> measure)
    {
        if (measure(text, size, bold) <= width)
            return text;
        while (text.Length > 1 && measure(text + "…", size, bold) > width)
            text = text[..^1];
        return text + "…";
    }

    /// <summary>A data source as column names and rows of cells (text, or the bytes of an image): a
    /// DataTable's columns, or the public properties of the items of a list.</summary>
    private static (string[] Columns, List<object[]> Rows) ToTable(object value)
    {
        if (value is DataTable dataTable)
        {
            var columns = dataTable.Columns.Cast<DataColumn>().ToArray();
            return (columns.Select(c => c.ColumnName).ToArray(),
                dataTable.Rows.Cast<DataRow>().Select(r => columns.Select(c => Text(r[c])).ToArray()).ToList());
        }

        var items = value is IEnumerable list and not string ? list.Cast<object>().Where(i => i != null).ToList() : new List<object>();
        if (items.Count == 0)
            return (Array.Empty<string>(), new List<object[]>());
        var properties = items[0].GetType().GetProperties()
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
        return (properties.Select(p => p.Name).ToArray(),
            items.Select(i => properties.Select(p => Text(p.GetValue(i))).ToArray()).ToList());
    }

    private static object Text(object value)
        => value is byte[] { Length: > 0 } image ? image
            : value is null or DBNull or byte[] ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
}
