/*
 * Locates .rdlc report files on disk and prints LocalReport instances through System.Drawing
 * printing. Each print path renders the report to EMF pages with LocalReport.Render, which calls
 * CreateStream for each page to open a file stream and append it to the static m_streams list. The
 * streams are rewound, drawn one per PrintPage event, then closed and the list set to null on
 * EndPrint. The row-count Print overloads size the paper and pass it on to Print(PageSettings,
 * copies), and PrintInMillimetres passes its paper on to PrintAtReportPageSize.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.Reporting.WinForms;

namespace IxdaLor.ERP.Wpf.Helpers.Reports
{
    public static class ReportsHelper
    {
        /// <summary>
        /// For "Invoice" the relative path is Reports\Invoice.rdlc. The method checks BaseDirectory
        /// first, then BaseDirectory again and each parent up to the drive root. If nothing
        /// matches, it still returns the BaseDirectory path, so callers can receive a path to a
        /// file that is not there.
        /// </summary>
        public static string GetReportPath(string fileName)
        {
            // نضيف الامتداد .rdlc إلى اسم الملف
            string relative = Path.Combine("Reports", fileName + _reportExtension);

            // bin/{cfg}/{tfm}/ — حيث يُنسخ ملف Reports/* (تهيئة أسرع من Directory.GetCurrentDirectory())
            string fromAppDomain = Path.Combine(AppContext.BaseDirectory, relative);
            if (File.Exists(fromAppDomain))
                return fromAppDomain;

            // دعم [AppHost] وسيناريوهات نادرة حيث يختلف جذر الدليل عن BaseDirectory
            for (DirectoryInfo? d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string attempt = Path.Combine(d.FullName, relative);
                if (File.Exists(attempt))
                    return attempt;
            }

            return fromAppDomain;
        }

        /// <summary>
        /// Shared by every print method: each one assigns a new list, CreateStream appends one
        /// stream per rendered page, and EndPrint closes them and sets the field to null. It
        /// therefore holds the streams of the latest render only.
        /// </summary>
        private static IList<Stream>? m_streams;
        private static string _reportExtension = ".rdlc";

        /// <summary>
        /// PaperSize takes hundredths of an inch, and 1 mm is 3.93701 hundredths of an inch. The
        /// default 80 mm becomes 314.96, which truncates to 314.
        /// </summary>
        public static void PrintInMillimetres(this LocalReport report, int count, int width = 80, int height = 80)
        {
            PageSettings settings = new PageSettings();
            PaperSize paperSize = new PaperSize("Custom", (int)(width * 3.93701), (int)(height * 3.93701));
            settings.PaperSize = paperSize;
            report.PrintAtReportPageSize(settings);
        }

        /// <summary>
        /// Expects the first data source's Value to be a DataTable. Each row whose first column is
        /// longer than 24 characters adds 5 to the height. For count 5, the default Legnth and two
        /// long rows: 300 + 100 + 10 = 410, on a paper 320 wide.
        /// </summary>
        public static void Print(this LocalReport report, int count, int Legnth = 300)
        {
            var _dataSource = report.DataSources.FirstOrDefault().Value;
            DataTable dt = new DataTable();

            dt = _dataSource as DataTable;
            int _addedHeight = 0;
            foreach (var item in dt.Rows)
            {
                if (((System.Data.DataRow)item).ItemArray[0].ToString().Length > 24)
                {
                    ++_addedHeight;
                }
            }
            int comboHeight = _addedHeight * 5;
            // The result goes to Print(PageSettings), which grows the height again by the table's
            // own row count.
            int _height = Legnth + (count * 20);
            PaperSize paperSize = new PaperSize("Custom", 320, _height + comboHeight);

            var settings = new PageSettings();
            settings.PaperSize = paperSize;
            report.Print(settings, 1);
        }


        /// <summary>
        /// Uses the table's row count instead of a passed count, and each long first column adds
        /// 10. With 5 rows, one of them long: 10 + 360 + 100 = 470 on a paper 280 wide, which the
        /// PageSettings overload then raises by another 40.
        /// </summary>
        public static void Print(this LocalReport report)
        {
            var _dataSource = report.DataSources.FirstOrDefault().Value;
            DataTable dt = new DataTable();

            dt = _dataSource as DataTable;
            int count = dt.Rows.Count;

            int _addedHeight = 0;
            foreach (var item in dt.Rows)
            {
                if (((System.Data.DataRow)item).ItemArray[0].ToString().Length > 24)
                {
                    ++_addedHeight;
                }
            }

            int _height = _addedHeight * 10 + 360 + (count * 20);

            PaperSize paperSize = new PaperSize("Custom", 280, _height);

            var settings = new PageSettings();
            settings.PaperSize = paperSize;
            report.Print(settings, 1);
        }



        /// <summary>
        /// Matches the CreateStreamCallback signature that Render calls. m_streams must already
        /// hold a list. FileMode.Create overwrites any file with the same name, and a relative name
        /// is resolved against the current directory.
        /// </summary>
        private static Stream CreateStream(string name, string fileNameExtension, Encoding encoding,
            string mimeType, bool willSeek)
        {
            try
            {
                Stream stream = new FileStream(name + "." + fileNameExtension, FileMode.Create);
                m_streams.Add(stream);
                return stream;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Grows the given paper height by row count and renders pages at that height. With 5 rows,
        /// a height of 410 becomes 410 + (5 - 3) * 20 = 450; with 12 rows it grows by (12 - 4) * 20
        /// = 160. Fewer than three rows lower the height, for example 0 rows subtract 60.
        /// </summary>
        public static void Print(this LocalReport report, PageSettings pageSettings, short copies = 1)
        {
            var _dataSource = report.DataSources.FirstOrDefault().Value;
            DataTable dt = new DataTable();

            dt = _dataSource as DataTable;
            int count = dt.Rows.Count;
            double height = Convert.ToDouble(pageSettings.PaperSize.Height);
            if (count < 10)

                height = height + ((count - 3) * 20);
            else
                height = height + ((count - 4) * 20);


            // Changes the caller's PaperSize object, so the printer page and the rendered
            // PageHeight use the same value.
            pageSettings.PaperSize.Height = (int)height;



            // Converts hundredths of an inch to inches, so 450 becomes 4.5in in the DeviceInfo.
            var _pageHeight = height / 100;

            StringBuilder _deviceInfo = new StringBuilder();
            XmlWriter _xmlWriter = XmlWriter.Create(_deviceInfo);
            _xmlWriter.WriteStartElement("DeviceInfo");
            _xmlWriter.WriteElementString("OutputFormat", "EMF");
            // The number is formatted with the invariant culture, so the decimal separator is
            // always a period.
            _xmlWriter.WriteElementString("PageHeight", string.Format(CultureInfo.InvariantCulture, "{0}in", _pageHeight));
            _xmlWriter.Close();
            int currentPageIndex = 0;
            // Must be assigned before Render, because CreateStream adds to this list while
            // rendering.
            m_streams = new List<Stream>();
            Warning[] warnings;

            PrintDocument _printDocument = new PrintDocument();



            _printDocument.DefaultPageSettings = pageSettings;
            // With 1 copy or fewer, the printer's own copy count is left as it is.
            if (copies > 1)
                _printDocument.PrinterSettings.Copies = copies;
            report.Render("Image", _deviceInfo.ToString(), CreateStream, out warnings);
            // Rewinds each page stream, which is left at its end after rendering, so each Metafile
            // reads from the start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;

            if (m_streams == null || m_streams.Count == 0)
            {
                throw new Exception("Error: no stream to print.");
            }

            if (!_printDocument.PrinterSettings.IsValid)
            {
                throw new Exception("Error: cannot find the default printer.");
            }

            // currentPageIndex is captured per call, so each PrintPage event draws the next
            // stream. HasMorePages stays true until every rendered page has been drawn.
            _printDocument.PrintPage += (sender, e) =>
            {
                Metafile pageImage = new Metafile(m_streams[currentPageIndex]);
                // Moves the rectangle back by the hard margins so the page image is drawn from the
                // paper's corner and not from the printable area's corner.
                var adjustedRect = new Rectangle(
                    e.PageBounds.Left - (int)e.PageSettings.HardMarginX,
                    e.PageBounds.Top - (int)e.PageSettings.HardMarginY,
                    e.PageBounds.Width,
                    e.PageBounds.Height);

                // Draw a white background for the report
                e.Graphics.FillRectangle(Brushes.White, adjustedRect);

                // Draw the report content
                e.Graphics.DrawImage(pageImage, adjustedRect);

                // Prepare for the next page. Make sure we haven't hit the end.
                currentPageIndex++;
                e.HasMorePages = (currentPageIndex < m_streams.Count);
            };

            // Closes the page files' streams once the job ends and clears the shared list. A later
            // print then starts from a new list.
            _printDocument.EndPrint += (Sender, e) =>
            {
                if (m_streams != null)
                {
                    foreach (Stream stream in m_streams)
                        stream.Close();
                    m_streams = null;
                }
            };

            _printDocument.Print();
        }

        /// <summary>
        /// Prints one copy, with the rendered page sized exactly to the PaperSize. For example, 320
        /// × 410 hundredths becomes 3.2in × 4.1in.
        /// </summary>
        public static void PrintWithoutMargins(this LocalReport report, PageSettings pageSettings)
        {
            // Get the PaperSize from PageSettings and convert it to inches
            string _deviceInfo = $@"<DeviceInfo>
                <OutputFormat>EMF</OutputFormat>
                <PageWidth>{(pageSettings.PaperSize.Width / 100f).ToString(CultureInfo.InvariantCulture)}in</PageWidth>
                <PageHeight>{(pageSettings.PaperSize.Height / 100f).ToString(CultureInfo.InvariantCulture)}in</PageHeight>
                <MarginTop>0.0in</MarginTop>
                <MarginLeft>0.0in</MarginLeft>
                <MarginRight>0.0in</MarginRight>
                <MarginBottom>0.0in</MarginBottom>
            </DeviceInfo>";
            int currentPageIndex = 0;
            m_streams = new List<Stream>();
            Warning[] warnings;

            PrintDocument _printDocument = new PrintDocument();

            _printDocument.DefaultPageSettings = pageSettings;
            // The same render-rewind-check sequence as Print, so m_streams is filled here and read
            // by the PrintPage handler below.
            report.Render("Image", _deviceInfo, CreateStream, out warnings);
            foreach (Stream stream in m_streams)
                stream.Position = 0;

            if (m_streams == null || m_streams.Count == 0)
            {
                throw new Exception("Error: no stream to print.");
            }

            if (!_printDocument.PrinterSettings.IsValid)
            {
                throw new Exception("Error: cannot find the default printer.");
            }

            _printDocument.PrintPage += (sender, e) =>
            {
                Metafile pageImage = new Metafile(m_streams[currentPageIndex]);
                // This starts at 0,0 and ignores the hard margins, unlike Print and PrintAtReportPageSize. The
                // DeviceInfo also sets zero margins and takes its size from PaperSize.
                Rectangle adjustedRect = new Rectangle(
                    0,
                    0,
                    e.PageBounds.Width,
                    e.PageBounds.Height);

                // Draw a white background for the report
                e.Graphics.FillRectangle(Brushes.White, adjustedRect);

                // Draw the report content
                e.Graphics.DrawImage(pageImage, adjustedRect);

                // Prepare for the next page. Make sure we haven't hit the end.
                currentPageIndex++;
                e.HasMorePages = (currentPageIndex < m_streams.Count);
            };

            _printDocument.EndPrint += (Sender, e) =>
            {
                if (m_streams != null)
                {
                    foreach (Stream stream in m_streams)
                        stream.Close();
                    m_streams = null;
                }
            };

            _printDocument.Print();
        }



        /// <summary>
        /// Sends the PageSettings paper to the printer unchanged. The DeviceInfo has no PageWidth
        /// or PageHeight, so rendering uses the page size set in the report definition.
        /// </summary>
        public static void PrintAtReportPageSize(this LocalReport report, PageSettings pageSettings, short copies = 1)
        {
            // 1. Let PageSettings drive the size — DO NOT override it with DeviceInfo
            StringBuilder _deviceInfo = new StringBuilder();
            XmlWriter _xmlWriter = XmlWriter.Create(_deviceInfo);
            _xmlWriter.WriteStartElement("DeviceInfo");
            _xmlWriter.WriteElementString("OutputFormat", "EMF");
            _xmlWriter.Close();

            int currentPageIndex = 0;
            m_streams = new List<Stream>();
            Warning[] warnings;

            PrintDocument _printDocument = new PrintDocument();
            _printDocument.DefaultPageSettings = pageSettings;

            if (copies > 1)
                _printDocument.PrinterSettings.Copies = copies;

            // Render fills m_streams through CreateStream, one stream per page, before any page is
            // printed.
            report.Render("Image", _deviceInfo.ToString(), CreateStream, out warnings);

            foreach (Stream stream in m_streams)
                stream.Position = 0;

            // Throws rather than printing an empty job when rendering produced no pages, and
            // throws too when there is no valid default printer.
            if (m_streams == null || m_streams.Count == 0)
                throw new Exception("Error: no stream to print.");

            if (!_printDocument.PrinterSettings.IsValid)
                throw new Exception("Error: cannot find the default printer.");

            _printDocument.PrintPage += (sender, e) =>
            {
                Metafile pageImage = new Metafile(m_streams[currentPageIndex]);
                var adjustedRect = new Rectangle(
                    e.PageBounds.Left - (int)e.PageSettings.HardMarginX,
                    e.PageBounds.Top - (int)e.PageSettings.HardMarginY,
                    e.PageBounds.Width,
                    e.PageBounds.Height);

                // Fill with white background first
                e.Graphics.FillRectangle(Brushes.White, adjustedRect);

                // Draw the report content
                e.Graphics.DrawImage(pageImage, adjustedRect);

                // Moves to the next page, and keeps the job going only while unprinted streams
                // remain in m_streams.
                currentPageIndex++;
                e.HasMorePages = (currentPageIndex < m_streams.Count);
            };

            _printDocument.EndPrint += (Sender, e) =>
            {
                if (m_streams != null)
                {
                    foreach (Stream stream in m_streams)
                        stream.Close();
                    m_streams = null;
                }
            };

            // Print starts the job; the PrintPage and EndPrint handlers above run during this
            // call.
            _printDocument.Print();
        }

    }
}
