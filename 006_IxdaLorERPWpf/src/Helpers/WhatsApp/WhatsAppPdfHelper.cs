/*
 * Puts the rows to send into a DataTable, and Write draws that table under a title into a PDF in
 * the temp folder, returning the file path. For an invoice the caller builds the table first, then
 * passes it with the invoice number to CreateSalesInvoicePdf. The account statement does both
 * steps in one call. Every call writes a new, uniquely named file.
 */
using System.Data;
using System.IO;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Helpers.WhatsApp
{
    /// <summary>The PDF documents sent over WhatsApp: a sales invoice and an account statement, each a titled table in a temporary file.</summary>
    public static class WhatsAppPdfHelper
    {
        public static DataTable BuildSalesInvoiceTable(ViewModel.SalesInvoices.FormViewModel invoice)
        {
            var table = new DataTable();
            // Each column name is also a translation key, because Write prints
            // TranslationSource.Instance[name] as the header; an unknown key prints as itself.
            foreach (var name in new[] { "ItemName", "MeasureUnitName", "Quantity", "Price", "Reduction", "NetValue" })
                table.Columns.Add(name);
            foreach (var row in invoice.SalesDetailRows)
                table.Rows.Add(row.ItemName, row.MeasureUnitName, row.Quantity, row.Price, row.Reduction, row.NetValue);
            // In the totals row, the translated label sits under ItemName, the unit and quantity
            // cells stay empty, and the invoice totals fill the Price, Reduction and NetValue
            // columns.
            table.Rows.Add(TranslationSource.Instance["NetValue"], null, null, invoice.TotalValue, invoice.TotalReduction, invoice.NetValue);
            return table;
        }

        public static string CreateSalesInvoicePdf(DataTable invoiceTable, int invoiceNumber) =>
            Write($"{TranslationSource.Instance["SalesInvoice"]} {invoiceNumber}", invoiceTable);

        public static string CreateAccountStatementPdf(ViewModel.Account.IndexViewModel statement)
        {
            var table = new DataTable();
            foreach (var name in new[] { "StrDate", "StrOperationType", "OperationNumber", "Debtor", "Creditor", "Balance", "Note" })
                table.Columns.Add(name);
            foreach (var row in statement.AccountDetailRows)
                table.Rows.Add(row.StrDate, row.StrOperationType, row.OperationNumber, row.Debtor, row.Creditor, row.Balance, row.Note);
            // Only Debtor and Creditor get totals; Balance and the other cells stay empty.
            table.Rows.Add(null, null, null, statement.TotalDebtor, statement.TotalCreditor, null, null);
            return Write(statement.AccountName, table);
        }

        private static string Write(string title, DataTable table)
        {
            var document = new PdfDocument();
            var font = new XFont("Arial", 9);
            PdfPage page = null;
            XGraphics graphics = null;
            double y = 0;
            var width = 0d;
            void NewPage()
            {
                graphics?.Dispose();
                page = document.AddPage();
                graphics = XGraphics.FromPdfPage(page);
                // The 60 points are the 30-point margin on each side. For example, a page 595
                // points wide with 6 columns gives (595-60)/6 ≈ 89.2 points per column. Math.Max
                // keeps a table with no columns from dividing by zero.
                width = (page.Width.Point - 60) / Math.Max(1, table.Columns.Count);
                // The title goes on the first page only, and the header row is not repeated on
                // later pages.
                y = 40;
            }
            NewPage();
            graphics.DrawString(title ?? string.Empty, new XFont("Arial", 14, XFontStyle.Bold), XBrushes.Black, 30, y);
            y += 24;
            void Line(IEnumerable<object> cells)
            {
                // Before each 16-point row, a new page starts once y passes the page height less
                // 40 points.
                if (y > page.Height.Point - 40) NewPage();
                var x = 30d;
                foreach (var cell in cells)
                {
                    // Each cell's box is 4 points narrower than its column, which leaves a gap
                    // before the next cell. Null cells print as empty text.
                    graphics.DrawString(Convert.ToString(cell) ?? string.Empty, font, XBrushes.Black, new XRect(x, y, width - 4, 14), XStringFormats.TopLeft);
                    x += width;
                }
                y += 16;
            }
            Line(table.Columns.Cast<DataColumn>().Select(c => (object)TranslationSource.Instance[c.ColumnName]));
            foreach (DataRow row in table.Rows) Line(row.ItemArray);
            // Earlier pages' graphics are disposed in NewPage, so only the last page's graphics
            // remain to dispose before the save.
            graphics.Dispose();
            var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.pdf");
            document.Save(path);
            return path;
        }
    }
}
