// Stand-in for Microsoft.Reporting.WinForms' ReportViewer (not the real viewer, which is not served
// here): a scrolling control that, on RefreshReport, lays its LocalReport out on the paper set with
// SetPageSettings (the report's default page settings until then) and shows the pages one under the
// other; a report that cannot be laid out shows its error message. It has no toolbar: the views print
// through LocalReport.Render.
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms;

public class ReportViewer : UserControl
{
    private const int Gap = 12;
    private readonly Panel _canvas = new();
    private List<List<ReportBox>> _pages = new();
    private SizeF _pageSize;
    private string _error;
    private PageSettings _pageSettings;

    public ReportViewer()
    {
        AutoScroll = true;
        BackColor = SystemColors.AppWorkspace;
        _canvas.Paint += PaintPages;
        Controls.Add(_canvas);
    }

    public LocalReport LocalReport { get; } = new();

    public void SetPageSettings(PageSettings pageSettings) => _pageSettings = pageSettings;

    public void RefreshReport()
    {
        var defaults = LocalReport.GetDefaultPageSettings();
        var paper = _pageSettings?.PaperSize ?? defaults.PaperSize;
        bool landscape = _pageSettings?.Landscape ?? defaults.IsLandscape;
        // Paper sizes are in hundredths of an inch, the layout in points.
        float width = paper.Width * 0.72f, height = paper.Height * 0.72f;
        _pageSize = landscape ? new SizeF(height, width) : new SizeF(width, height);
        try
        {
            _pages = LocalReport.Layout(_pageSize.Width, _pageSize.Height, GdiReportPainter.Measure);
            _error = null;
        }
        catch (Exception e)
        {
            _pages = new List<List<ReportBox>>();
            _error = e.Message;
        }

        using (var graphics = CreateGraphics())
        {
            float scale = graphics.DpiX / 72f;
            _canvas.Size = _error != null
                ? ClientSize
                : new Size((int)(_pageSize.Width * scale) + 2 * Gap, (int)((_pageSize.Height * scale + Gap) * _pages.Count) + Gap);
        }
        _canvas.Invalidate();
    }

    private void PaintPages(object sender, PaintEventArgs e)
    {
        var graphics = e.Graphics;
        if (_error != null)
        {
            graphics.DrawString(_error, Font, Brushes.Black, Gap, Gap);
            return;
        }

        graphics.PageUnit = GraphicsUnit.Point;
        float gap = Gap * 72f / graphics.DpiX;
        for (int i = 0; i < _pages.Count; i++)
        {
            var state = graphics.Save();
            graphics.TranslateTransform(gap, gap + i * (_pageSize.Height + gap));
            graphics.FillRectangle(Brushes.White, 0, 0, _pageSize.Width, _pageSize.Height);
            GdiReportPainter.Paint(graphics, _pages[i]);
            graphics.Restore(state);
        }
    }
}
