/*
 * Reads and writes Excel workbooks through EPPlus for the ERP's WPF screens. Two instance methods
 * open a workbook and return its first worksheet, either showing a message or throwing when the
 * sheet has no data. The static writers each take a collection of models, write a row of localized
 * headers and then one row per model, and save to the given path. The inventory-details export
 * reuses a template workbook when one is found beside the application. It merges grid rows that
 * share item, expiry and price, and styles the sheet itself only when no template exists. Five
 * writers end in an empty catch, two rewrap the exception with a localized message, and the
 * invoice-from-rows and profit writers have no handler, so their exceptions reach the caller.
 */
#nullable disable
using OfficeOpenXml;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ProfitReports;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.Extentions.Excels;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;


namespace IxdaLor.ERP.Wpf.Helpers.Excel
{
    /// <summary>
    /// Only the two reading methods need an instance, because they report problems through the
    /// ERPServices held in _services; every writer is static and can be called without constructing
    /// this class.
    /// </summary>
    public class ExportImportExecl
    {
        /// <summary>
        /// Set once in the constructor and used only by UploadExcel to show its no-data and error
        /// messages.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Exact file name that ResolveInventoryDetailsTemplatePath looks for in each candidate
        /// folder; renaming the template on disk without changing this makes the inventory export
        /// fall back to building its own header and styles.
        /// </summary>
        private const string InventoryDetailsTemplateFileName = "صيغة اصناف اول المدة  2026.01.24.xlsx";

        public ExportImportExecl()
        {
            // Each instance gets its own ERPServices, so two ExportImportExecl objects do not
            // share one.
            _services = new ERPServices();
        }

        /// <summary>
        /// Returns the first worksheet of the file, or null after showing a message when the file
        /// cannot be read, has no worksheet or has no used cells; callers must check for null
        /// rather than expect an exception.
        /// </summary>
        public ExcelWorksheet UploadExcel(string path)
        {
            int rowIndex = 0;
            try
            {
                // The whole file is read into a byte array and parsed from a MemoryStream, so the
                // package works on an in-memory copy. A missing or locked file throws here and
                // ends in the catch below, which shows the message and returns null.
                byte[] data = File.ReadAllBytes(path);
                using (MemoryStream stream = new MemoryStream(data))
                {
                    var package = new ExcelPackage(stream);
                    // FirstOrDefault yields null for a workbook with no sheets; the Dimension
                    // access on the next check then throws, and the catch turns that into the
                    // error message and a null result.
                    ExcelWorksheet worksheet = package.Workbook.Worksheets.FirstOrDefault();

                    // EPPlus leaves Dimension null when no cell on the sheet has a value, so an
                    // empty first sheet is reported with the ExcelFileHasNoData text instead of
                    // being returned.
                    if (worksheet.Dimension == null)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["ExcelFileHasNoData"]);
                        return null;
                    }

                    var maxRow = worksheet.Dimension.Rows;
                    var maxColumns = worksheet.Dimension.Columns;

                    // Second guard using the same ExcelFileHasNoData message, applied when the
                    // used range reports no columns.
                    if (maxColumns <= 0)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["ExcelFileHasNoData"]);
                        return null;
                    }
                    return worksheet;
                }
            }
            catch (Exception ex)
            {
                // The shown text joins a fixed prefix, the counter and the exception's own
                // message, so the user sees the underlying EPPlus or IO error text.
                _services.DisplayMessage("Erorre " + rowIndex.ToString() + " " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Unlike UploadExcel, this method throws instead of showing messages:
        /// FileNotFoundException for a missing path and a plain Exception for an unusable sheet.
        /// </summary>
        public ExcelWorksheet ImportExcel(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Excel file not found.", filePath);
            }
            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                var worksheet = package.Workbook.Worksheets[0];
                // At least two rows must be in use, meaning a header and one data row; a sheet
                // whose used range is only row 1 has Rows equal to 1 and is rejected, as is a
                // sheet with no used cells.
                if (worksheet?.Dimension == null || worksheet.Dimension.Rows <= 1)
                {
                    throw new Exception("Worksheet is empty or does not contain valid data.");
                }

                return worksheet;
            }
        }
        /// <summary>
        /// Writes a report of rows that an import skipped, one spreadsheet row per
        /// SkippedImportRowModel with nine columns ending in the skip reason.
        /// </summary>
        public static void CreateSkippedImportExcel(IEnumerable<SkippedImportRowModel> rows, string path)
        {
            try
            {
                var fileInfo = new FileInfo(path);
                // An existing file is deleted first so EPPlus starts a new workbook; opening the
                // old file instead would load its sheets, and adding a second sheet with the same
                // name would fail.
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                using (var package = new ExcelPackage(fileInfo))
                {
                    var worksheet = package.Workbook.Worksheets.Add("الأصناف المُهملة");
                    // The sheet is shown right to left, and only columns 2, 3 and 8 get explicit
                    // widths; the rest keep the default.
                    worksheet.View.RightToLeft = true;
                    worksheet.Column(2).Width = 35;
                    worksheet.Column(3).Width = 25;
                    worksheet.Column(8).Width = 50;

                    // Row 1 holds the nine localized headers; their column order must match the
                    // cell writes in the loop below, which use the same indices 1 to 9.
                    worksheet.Cells[1, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderRowNumber"], Color.White);
                    worksheet.Cells[1, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemName"], Color.White);
                    worksheet.Cells[1, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderCategoryName"], Color.White);
                    worksheet.Cells[1, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemNumber"], Color.White);
                    worksheet.Cells[1, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingUnit"], Color.White);
                    worksheet.Cells[1, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingBarcode"], Color.White);
                    worksheet.Cells[1, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingUnit"], Color.White);
                    worksheet.Cells[1, 8].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingBarcode"], Color.White);
                    worksheet.Cells[1, 9].ToNewStyle(TranslationSource.Instance["ExcelHeaderSkipReason"], Color.White);
                    // Data starts at row 2, directly under the headers, and advances by one per
                    // input row with no gaps.
                    int row = 2;

                    foreach (var importRow in rows)
                    {
                        // A zero RowNumber is written as an empty cell rather than "0", so a row
                        // number of 14 shows as "14" and an unset one shows nothing; ItemNumber
                        // below follows the same rule.
                        worksheet.Cells[row, 1].ToNewStyle(
                    importRow.RowNumber == 0 ? string.Empty : importRow.RowNumber.ToString(),
                    Color.White);
                        // Null text fields are replaced with an empty string before writing, so no
                        // cell receives a null value from this report.
                        worksheet.Cells[row, 2].ToNewStyle(importRow.Name ?? string.Empty, Color.White);
                        worksheet.Cells[row, 3].ToNewStyle(importRow.CategoryName ?? string.Empty, Color.White);
                        worksheet.Cells[row, 4].ToNewStyle(
                    importRow.ItemNumber == 0 ? string.Empty : importRow.ItemNumber.ToString(),
                    Color.White);
                        worksheet.Cells[row, 5].ToNewStyle(importRow.FirstMeasureUnit ?? string.Empty, Color.White);
                        worksheet.Cells[row, 6].ToNewStyle(importRow.FirstBarcode ?? string.Empty, Color.White);
                        worksheet.Cells[row, 7].ToNewStyle(importRow.SecondMeasureUnit ?? string.Empty, Color.White);
                        worksheet.Cells[row, 8].ToNewStyle(importRow.SecondBarcode ?? string.Empty, Color.White);
                        worksheet.Cells[row, 9].ToNewStyle(importRow.Reason ?? string.Empty, Color.White);
                        row++;
                    }
                    package.Save();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes a seven-column sheet with expiry date, item number, barcode, piece quantity and
        /// price, box quantity and price, one row per SaleDetailExportModel.
        /// CreatePurchaseInvoiceFromSalesInvoiceWithDetails uses the same first seven columns.
        /// </summary>
        public static void CreateSalesInvoicExcel(
      IEnumerable<SaleDetailExportModel> inputMode,
     string path)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var worksheet = package.Workbook.Worksheets.Add("فاتورة ");

                    //column width

                    worksheet.Column(1).Width = 30;

                    //horizontal headers

                    worksheet.Cells[1, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderExpiryDate"], Color.White);
                    // The header order here must match the data columns in the loop; a column
                    // inserted in one place and not the other shifts every later value under the
                    // wrong heading.
                    worksheet.Cells[1, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemNumber"], Color.White);
                    worksheet.Cells[1, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderBarcode"], Color.White);
                    worksheet.Cells[1, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceQuantity"], Color.White);
                    worksheet.Cells[1, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderPiecePrice"], Color.White);
                    worksheet.Cells[1, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxQuantity"], Color.White);
                    worksheet.Cells[1, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxPrice"], Color.White);
                    int row = 2;
                    foreach (var item in inputMode)
                    {
                        // ExpiryDate is converted with the current culture's default date and time
                        // format; when it has no value, Nullable.ToString gives an empty string.
                        worksheet.Cells[row, 1].ToNewStyle(item.ExpiryDate.ToString(), Color.White);
                        worksheet.Cells[row, 2].ToNewStyle(item.ItemNumber.ToString(), Color.White);
                        // A null barcode passes null on to ToNewStyle rather than an empty string.
                        worksheet.Cells[row, 3].ToNewStyle(item.ItemBarcode?.ToString(), Color.White);
                        // The two quantities go through TrimDecimal before ToString, while the two
                        // prices are written with plain ToString.
                        worksheet.Cells[row, 4].ToNewStyle(item.PiceQuantity.TrimDecimal().ToString(), Color.White);
                        worksheet.Cells[row, 5].ToNewStyle(item.PicePrice.ToString(), Color.White);
                        worksheet.Cells[row, 6].ToNewStyle(item.BoxQuantity.TrimDecimal().ToString(), Color.White);
                        worksheet.Cells[row, 7].ToNewStyle(item.BoxPrice.ToString(), Color.White);
                        row++;
                    }
                    package.Save();

                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Writes inventory grid rows as a seven-column sheet: item name, box barcode, piece
        /// barcode, piece quantity, piece price, box quantity and box price.
        /// </summary>
        public static void CreateStokInvoicExcel(
ObservableCollection<InventoryDetailsGridRow> expirationAlertGridRows,
           string path)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var worksheet = package.Workbook.Worksheets.Add("فاتورة ");

                    //column width
                    worksheet.Column(1).Width = 30;
                    //horizontal headers
                    worksheet.Cells[1, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemName"], Color.White);
                    worksheet.Cells[1, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxBarcode"], Color.White);
                    worksheet.Cells[1, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceBarcode"], Color.White);
                    worksheet.Cells[1, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceQuantity"], Color.White);
                    worksheet.Cells[1, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderPiecePrice"], Color.White);
                    worksheet.Cells[1, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxQuantity"], Color.White);
                    worksheet.Cells[1, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxPrice"], Color.White);
                    int row = 2;
                    foreach (var item in expirationAlertGridRows)
                    {
                        // Item must be non-null because only its Value is null-checked; a row
                        // without an Item throws here, and the exception goes to the empty catch,
                        // which skips the rest of the export.
                        worksheet.Cells[row, 1].ToNewStyle(item.Item.Value?.ToString(), Color.White);
                        worksheet.Cells[row, 2].ToNewStyle(item.BoxBarcode?.ToString(), Color.White);
                        worksheet.Cells[row, 3].ToNewStyle(item.PieceBarcode?.ToString(), Color.White);
                        // Piece quantity and box price go through TrimDecimal, while piece price
                        // and box quantity use plain ToString.
                        worksheet.Cells[row, 4].ToNewStyle(item.SizingPiece.TrimDecimal().ToString(), Color.White);
                        worksheet.Cells[row, 5].ToNewStyle(item.PurchasePrice.ToString(), Color.White);
                        worksheet.Cells[row, 6].ToNewStyle(item.SizingBox.ToString(), Color.White);
                        worksheet.Cells[row, 7].ToNewStyle(item.PurchasePriceBoxSize.TrimDecimal().ToString(), Color.White);
                        row++;
                    }
                    package.Save();

                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Overload for ExportModel items that the compiler picks by argument type. It writes 23
        /// columns covering item details, two measuring units with price, quantity and barcode,
        /// serial index and four purchase prices.
        /// </summary>
        internal static void CreateStokInvoicExcel(ICollection<ExportModel> exportitems, string path)
        {
            try
            {

                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var worksheet = package.Workbook.Worksheets.Add("فاتورة ");

                    //column width
                    worksheet.Column(1).Width = 40;
                    //horizontal headers
                    worksheet.Cells[1, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemName"], Color.White);
                    // Header columns 1 to 23 line up one-to-one with the cell writes in the loop
                    // below.
                    worksheet.Cells[1, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderCountryOfOrigin"], Color.White);
                    worksheet.Cells[1, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxWeight"], Color.White);
                    worksheet.Cells[1, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxesPerContainer20"], Color.White);
                    worksheet.Cells[1, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxesPerContainer40"], Color.White);
                    worksheet.Cells[1, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemNumber"], Color.White);
                    worksheet.Cells[1, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderCustomsTariff"], Color.White);
                    worksheet.Cells[1, 8].ToNewStyle(TranslationSource.Instance["ExcelHeaderMinimumQuantity"], Color.White);
                    worksheet.Cells[1, 9].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxesPerPallet"], Color.White);
                    worksheet.Cells[1, 10].ToNewStyle(TranslationSource.Instance["ExcelHeaderCategoryName"], Color.White);
                    worksheet.Cells[1, 11].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingUnit"], Color.White);
                    worksheet.Cells[1, 12].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingPrice"], Color.White);
                    worksheet.Cells[1, 13].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingQuantity"], Color.White);
                    worksheet.Cells[1, 14].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingBarcode"], Color.White);
                    worksheet.Cells[1, 15].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingUnit"], Color.White);
                    worksheet.Cells[1, 16].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingPrice"], Color.White);
                    worksheet.Cells[1, 17].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingQuantity"], Color.White);
                    worksheet.Cells[1, 18].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingBarcode"], Color.White);
                    worksheet.Cells[1, 19].ToNewStyle(TranslationSource.Instance["ExcelHeaderSerialNumber"], Color.White);
                    worksheet.Cells[1, 20].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceCostPrice"], Color.White);
                    worksheet.Cells[1, 21].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxCostPrice"], Color.White);
                    worksheet.Cells[1, 22].ToNewStyle(TranslationSource.Instance["ExcelHeaderLastPiecePurchasePrice"], Color.White);
                    worksheet.Cells[1, 23].ToNewStyle(TranslationSource.Instance["ExcelHeaderLastBoxPurchasePrice"], Color.White);
                    int row = 2;
                    foreach (var item in exportitems)
                    {

                        worksheet.Cells[row, 1].ToNewStyle(item.Name?.ToString(), Color.White);
                        worksheet.Cells[row, 2].ToNewStyle(item.Country?.ToString(), Color.White);
                        // Numeric fields are written as text through ToString, so their decimal
                        // separator follows the current culture.
                        worksheet.Cells[row, 3].ToNewStyle(item.Weightbox.ToString(), Color.White);
                        worksheet.Cells[row, 4].ToNewStyle(item.Boxescontainer20.ToString(), Color.White);
                        worksheet.Cells[row, 5].ToNewStyle(item.Boxescontainer40.ToString(), Color.White);
                        worksheet.Cells[row, 6].ToNewStyle(item.ItemNumber.ToString(), Color.White);
                        worksheet.Cells[row, 7].ToNewStyle(item.Tariff?.ToString(), Color.White);
                        worksheet.Cells[row, 8].ToNewStyle(item.MinimumQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 9].ToNewStyle(item.BoxesBalaita.ToString(), Color.White);
                        worksheet.Cells[row, 10].ToNewStyle(item.CategoryName?.ToString(), Color.White);
                        worksheet.Cells[row, 11].ToNewStyle(item.FirstMeasureUnit?.ToString(), Color.White);
                        worksheet.Cells[row, 12].ToNewStyle(item.FirstPrice.ToString(), Color.White);
                        worksheet.Cells[row, 13].ToNewStyle(item.FirstQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 14].ToNewStyle(item.FirstBarcode?.ToString(), Color.White);
                        worksheet.Cells[row, 15].ToNewStyle(item.SecondMeasureUnit?.ToString(), Color.White);
                        worksheet.Cells[row, 16].ToNewStyle(item.SecondPrice.ToString(), Color.White);
                        worksheet.Cells[row, 17].ToNewStyle(item.SecondQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 18].ToNewStyle(item.SecondBarcode?.ToString(), Color.White);
                        worksheet.Cells[row, 19].ToNewStyle(item.Index.ToString().ToString(), Color.White);
                        // Nullable cost prices become null cell text when they have no value and
                        // are otherwise trimmed; the last-purchase prices in columns 22 and 23 are
                        // non-nullable and always written.
                        worksheet.Cells[row, 20].ToNewStyle(item.PurchasePrice.HasValue ? item.PurchasePrice.Value.TrimDecimal().ToString() : null, Color.White);
                        worksheet.Cells[row, 21].ToNewStyle(item.PurchaseBox.HasValue ? item.PurchaseBox.Value.TrimDecimal().ToString() : null, Color.White);
                        worksheet.Cells[row, 22].ToNewStyle(item.FirstLastPurchasePrice.TrimDecimal().ToString(), Color.White);
                        worksheet.Cells[row, 23].ToNewStyle(item.SecondLastPurchasePrice.TrimDecimal().ToString(), Color.White);
                        row++;
                    }
                    package.Save();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes opening-balance purchase rows in five columns: row Id, item name, purchase value,
        /// quantity and expiry date. Column 1 uses DarkRed in both the header and each data cell,
        /// which sets the Id column apart from the LightBlue headers and White data cells.
        /// </summary>
        internal static void CreatePurchaseInvoiceDetailsRowsExcel(ObservableCollection<PurchaseFirstProductosRow> purchaseInvoiceDetailsRows, string path)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var worksheet = package.Workbook.Worksheets.Add("فاتورة اول المدة");

                    //column width
                    worksheet.Column(1).Width = 40;
                    //horizontal headers
                    worksheet.Cells[1, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemIndicator"], Color.DarkRed);
                    worksheet.Cells[1, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemName"], Color.LightBlue);
                    worksheet.Cells[1, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderPurchaseValue"], Color.LightBlue);
                    worksheet.Cells[1, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderQuantity"], Color.LightBlue);
                    worksheet.Cells[1, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderExpiryDate"], Color.LightBlue);
                    int row = 2;
                    foreach (var item in purchaseInvoiceDetailsRows)
                    {

                        worksheet.Cells[row, 1].ToNewStyle(item.Id.ToString(), Color.DarkRed);
                        // Both Item and Item.Value must be non-null, because ToString is called on
                        // Value without a null check.
                        worksheet.Cells[row, 2].ToNewStyle(item.Item.Value.ToString(), Color.White);
                        worksheet.Cells[row, 3].ToNewStyle(item.PriceLiby.ToString(), Color.White);
                        worksheet.Cells[row, 4].ToNewStyle(item.Quantity.ToString(), Color.White);
                        // A missing expiry date is passed as null; a present one uses the current
                        // culture's default date-time text.
                        worksheet.Cells[row, 5].ToNewStyle(item.ExpiryDate.HasValue ? item.ExpiryDate.Value.ToString() : null, Color.White);
                        row++;

                    }
                    package.Save();

                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Exports the inventory grid in the seven-column layout of the inventory template, merging
        /// grid rows into one line per item, expiry and price. Every failure, including the
        /// argument checks below, is rethrown as a plain Exception carrying the
        /// InventoryExportFailed text, and the original is kept as InnerException.
        /// </summary>
        public static void CreateInventoryDetailsExcel(
            ObservableCollection<InventoryDetailsGridRow> inventoryDetailsGridRows, string path)
        {
            try
            {
                if (inventoryDetailsGridRows == null)
                {
                    throw new ArgumentNullException(nameof(inventoryDetailsGridRows));
                }

                if (string.IsNullOrWhiteSpace(path))
                {
                    throw new ArgumentNullException(nameof(path));
                }

                // The template is found before the output is touched; a null result switches the
                // method into the mode where it writes its own header and body styling.
                var templatePath = ResolveInventoryDetailsTemplatePath();
                var fileInfo = new FileInfo(path);
                // The old output is removed so that, with no template, EPPlus creates a new empty
                // workbook at the path rather than loading the previous export.
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                if (templatePath != null)
                {
                    // The template is copied over the target path with overwrite on, so the export
                    // edits the copy and never the template file itself.
                    File.Copy(templatePath, path, true);
                }

                using var package = new ExcelPackage(new FileInfo(path));
                // With a template the first sheet of the copy is reused; without one the new
                // package has no sheets, so a sheet named Sheet1 is added.
                var worksheet = package.Workbook.Worksheets.FirstOrDefault() ?? package.Workbook.Worksheets.Add("Sheet1");

                // Headers and column widths are written only when there is no template, because
                // the template already supplies its own header row and formatting.
                if (templatePath == null && (worksheet.Dimension == null || worksheet.Dimension.End.Row < 1))
                {
                    ApplyInventoryDetailsHeader(worksheet);
                }

                // Any sample data under the template header is cleared in columns 1 to 7 from row
                // 2 down. Only Value is set to null, so the template's cell styles in that range
                // remain for the new data.
                if (worksheet.Dimension != null && worksheet.Dimension.End.Row >= 2)
                {
                    worksheet.Cells[2, 1, worksheet.Dimension.End.Row, 7].Value = null;
                }

                // Rows are grouped by item key, expiry date and piece purchase price. Rows without
                // an Item use Guid.Empty, so they merge with one another whenever their date and
                // price match. The same item at two prices produces two output lines.
                var exportedRows = inventoryDetailsGridRows
                    .GroupBy(item => new
                    {
                        ItemId = item.Item?.Key ?? Guid.Empty,
                        item.ItemExpiryDate,
                        item.PurchasePrice
                    })
                    .Select(group =>
                    {
                        var rowsInGroup = group.ToList();
                        var firstRow = rowsInGroup.First();
                        var pieceRow = rowsInGroup.FirstOrDefault(i => i.SizingPiece > 0);
                        var boxRow = rowsInGroup.FirstOrDefault(i => i.SizingBox > 0);

                        // Only positive piece and box quantities are added. For a group whose rows
                        // have SizingPiece 3, 0, 2 and SizingBox 0, 4, 0, the result is 5 pieces
                        // and 4 boxes, with pieceRow the first row and boxRow the second.
                        var pieceQty = rowsInGroup
                            .Where(i => i.SizingPiece > 0)
                            .Sum(i => i.SizingPiece);

                        var boxQty = rowsInGroup
                            .Where(i => i.SizingBox > 0)
                            .Sum(i => i.SizingBox);

                        // When no row has a positive quantity, the first row's own value is used,
                        // which may be zero or negative; for rows with SizingPiece -1 and 0,
                        // pieceQty becomes -1.
                        if (pieceQty == 0 && pieceRow == null)
                        {
                            pieceQty = firstRow.SizingPiece;
                        }

                        if (boxQty == 0 && boxRow == null)
                        {
                            boxQty = firstRow.SizingBox;
                        }

                        // PurchasePrice is part of the grouping key, so the piece price is the
                        // same for every row in a group. PurchasePriceBoxSize is not in the key,
                        // so the box price comes from the first row that has a positive box
                        // quantity, or from the first row when none has.
                        var pieceUnitPrice = pieceRow?.PurchasePrice ?? firstRow.PurchasePrice;
                        var boxUnitPrice = boxRow?.PurchasePriceBoxSize ?? firstRow.PurchasePriceBoxSize;

                        // The barcode is taken from the group's first row only, through the
                        // fallback chain in GetBestBarcode.
                        return new
                        {
                            Row = firstRow,
                            SizingPiece = pieceQty,
                            SizingBox = boxQty,
                            PurchasePrice = pieceUnitPrice,
                            PurchasePriceBoxSize = boxUnitPrice,
                            firstRow.ItemExpiryDate,
                            Barcode = GetBestBarcode(firstRow)
                        };
                    })
                    .OrderBy(x => x.Row.Item?.Value ?? string.Empty)
                    .ToList();

                // currentRow is the sheet row, starting under the header; lineNumber is a running
                // count 1, 2, 3 written into column 2, so that column holds the line position
                // rather than a value from the grid.
                int currentRow = 2;
                int lineNumber = 1;
                foreach (var row in exportedRows)
                {
                    // Cells get typed values here (numbers and the formatted date text) instead of
                    // going through ToNewStyle, so the template's own cell formats apply to them.
                    worksheet.Cells[currentRow, 1].Value = FormatExpiryDateForTemplate(row.ItemExpiryDate);
                    worksheet.Cells[currentRow, 2].Value = lineNumber;
                    worksheet.Cells[currentRow, 3].Value = row.Barcode;
                    worksheet.Cells[currentRow, 4].Value = row.SizingPiece.TrimDecimal();
                    worksheet.Cells[currentRow, 5].Value = row.PurchasePrice.TrimDecimal();
                    worksheet.Cells[currentRow, 6].Value = row.SizingBox;
                    worksheet.Cells[currentRow, 7].Value = row.PurchasePriceBoxSize.TrimDecimal();
                    currentRow++;
                    lineNumber++;
                }

                // Body styling is applied only without a template and only if at least one line
                // was written. currentRow has already moved past the last line, so three groups
                // leave currentRow at 5 and style rows 2 to 4.
                if (templatePath == null && currentRow > 2)
                {
                    ApplyInventoryDetailsBody(worksheet, currentRow - 1);
                }

                package.Save();
            }
            catch (Exception exception)
            {
                // The localized format string receives the inner message as its first argument.
                throw new Exception(string.Format(TranslationSource.Instance["InventoryExportFailed"], exception.Message), exception);
            }

        }


        /// <summary>
        /// Headers written by ApplyInventoryDetailsHeader when no template is found; entry i goes
        /// to column i + 1, so the order must match the seven values written per line in
        /// CreateInventoryDetailsExcel.
        /// </summary>
        private static readonly string[] InventoryDetailsHeaders =
{
    "تاريخ الصلاحية",
    "رقم الصنف",
    "الباركود",
    "كمية قطع",
    "سعر القطع",
    "كمية الصناديق",
    "سعر الصناديق"
};

        /// <summary>
        /// Column widths applied alongside the headers, indexed by the same loop counter; the array
        /// must have at least as many entries as InventoryDetailsHeaders or the header loop throws.
        /// </summary>
        private static readonly double[] InventoryDetailsColumnWidths =
        {
    26.287037037037d,
    9d,
    17.287037037037d,
    9d,
    9d,
    12d,
    12.1388888888889d
};

        /// <summary>
        /// The sheet is set to left-to-right, each header text and width is written, and row 1 from
        /// column 1 to the header count is styled as bold Calibri 11, centred both ways with thin
        /// black borders on all four sides.
        /// </summary>
        private static void ApplyInventoryDetailsHeader(ExcelWorksheet worksheet)
        {
            worksheet.View.RightToLeft = false;
            for (int i = 0; i < InventoryDetailsHeaders.Length; i++)
            {
                worksheet.Cells[1, i + 1].Value = InventoryDetailsHeaders[i];
                worksheet.Column(i + 1).Width = InventoryDetailsColumnWidths[i];
            }

            using (var headerRange = worksheet.Cells[1, 1, 1, InventoryDetailsHeaders.Length])
            {
                headerRange.Style.Font.Name = "Calibri";
                headerRange.Style.Font.Size = 11;
                headerRange.Style.Font.Bold = true;
                headerRange.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                headerRange.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;
                headerRange.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                headerRange.Style.Border.Top.Color.SetColor(Color.Black);
                headerRange.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                headerRange.Style.Border.Bottom.Color.SetColor(Color.Black);
                headerRange.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                headerRange.Style.Border.Left.Color.SetColor(Color.Black);
                headerRange.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                headerRange.Style.Border.Right.Color.SetColor(Color.Black);
            }
        }

        /// <summary>
        /// lastRow is inclusive. Rows 2 to lastRow across columns 1 to 7 get the same font,
        /// alignment and border settings as the header, bold included. Column 3, which holds the
        /// barcode, then gets a solid white fill.
        /// </summary>
        private static void ApplyInventoryDetailsBody(ExcelWorksheet worksheet, int lastRow)
        {
            using (var allCells = worksheet.Cells[2, 1, lastRow, 7])
            {
                allCells.Style.Font.Name = "Calibri";
                allCells.Style.Font.Size = 11;
                allCells.Style.Font.Bold = true;
                allCells.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                allCells.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;
                allCells.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                allCells.Style.Border.Top.Color.SetColor(Color.Black);
                allCells.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                allCells.Style.Border.Bottom.Color.SetColor(Color.Black);
                allCells.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                allCells.Style.Border.Left.Color.SetColor(Color.Black);
                allCells.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                allCells.Style.Border.Right.Color.SetColor(Color.Black);
            }

            using (var barcodeColumn = worksheet.Cells[2, 3, lastRow, 3])
            {
                barcodeColumn.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                barcodeColumn.Style.Fill.BackgroundColor.SetColor(Color.White);
            }

        }

        /// <summary>
        /// Checks three locations in order: the application base directory, its Templates
        /// subfolder, and the folder three levels above it. The first existing file wins, and null
        /// means none was found.
        /// </summary>
        private static string ResolveInventoryDetailsTemplatePath()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var candidates = new[]
            {
        Path.Combine(baseDirectory, InventoryDetailsTemplateFileName),
        Path.Combine(baseDirectory, "Templates", InventoryDetailsTemplateFileName),
        Path.GetFullPath(Path.Combine(baseDirectory, "..", "..", "..", InventoryDetailsTemplateFileName))
    };

            foreach (var candidate in candidates)
            {
                // An exception while checking one candidate is ignored so the search moves on to
                // the next path instead of aborting the export.
                try
                {
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Picks a barcode in priority order: the piece barcode, then the box barcode, then the
        /// first measure unit with Quantity 1 that has a barcode, then any unit with a barcode, and
        /// otherwise an empty string. A row with a blank piece barcode and box barcode B returns B.
        /// </summary>
        private static string GetBestBarcode(InventoryDetailsGridRow item)
        {
            if (item == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(item.PieceBarcode))
            {
                return item.PieceBarcode;
            }

            if (!string.IsNullOrWhiteSpace(item.BoxBarcode))
            {
                return item.BoxBarcode;
            }

            // With no piece or box barcode and no measure units there is nothing else to try, so
            // an empty string is returned instead of null.
            if (item.MeasureUnits == null || item.MeasureUnits.Count == 0)
            {
                return string.Empty;
            }

            // Only the first unit with Quantity 1 is checked; if that unit has no barcode, the
            // search falls through to any unit that has one.
            var baseUnitWithBarcode = item.MeasureUnits.FirstOrDefault(m => m.Quantity == 1);
            if (baseUnitWithBarcode != null && !string.IsNullOrWhiteSpace(baseUnitWithBarcode.Barcode))
            {
                return baseUnitWithBarcode.Barcode;
            }

            var anyUnitWithBarcode = item.MeasureUnits.FirstOrDefault(m => !string.IsNullOrWhiteSpace(m.Barcode));
            return anyUnitWithBarcode?.Barcode ?? string.Empty;
        }

        /// <summary>
        /// Null becomes an empty string. Otherwise the date is written day first with a 12-hour
        /// clock under the invariant culture, so the separators are literal slashes and the AM/PM
        /// marker is the English text that the two Replace calls then swap for Arabic literals;
        /// 14:05:00 comes out as 02:05:00 followed by the PM replacement.
        /// </summary>
        private static string FormatExpiryDateForTemplate(DateTime? expiryDate)
        {
            if (!expiryDate.HasValue)
            {
                return string.Empty;
            }

            return expiryDate.Value.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture)
                .Replace("AM", "ص")
                .Replace("PM", "م");
        }

        /// <summary>
        /// Writes sales detail rows as a 26-column purchase sheet. The first seven columns match
        /// CreateSalesInvoicExcel, followed by discounts, item and unit details, discounted
        /// purchase prices, sale prices, profit percentages and ItemId. ItemNumber is written to
        /// both column 2 and column 10. Failures are rethrown with the PurchaseInvoiceExportFailed
        /// text.
        /// </summary>
        public static void CreatePurchaseInvoiceFromSalesInvoiceWithDetails(
            IEnumerable<SaleDetailExportModel> salesInvoiceDetails,
            string path,
            string supplierName = "",
            string invoiceNumber = "",
            DateTime? invoiceDate = null)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var worksheet = package.Workbook.Worksheets.Add("فاتورة مشتريات من مبيعات");

                    //column width
                    worksheet.Column(1).Width = 40;

                    //horizontal headers
                    int headerRow = 1;
                    // Headers for columns 1 to 26 line up with the cell writes in the loop; the
                    // two ExcelHeaderItemNumber headers correspond to the two ItemNumber columns.
                    worksheet.Cells[headerRow, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderExpiryDate"], Color.White);
                    worksheet.Cells[headerRow, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemNumber"], Color.White);
                    worksheet.Cells[headerRow, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderBarcode"], Color.White);
                    worksheet.Cells[headerRow, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceQuantity"], Color.White);
                    worksheet.Cells[headerRow, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderPiecePrice"], Color.White);
                    worksheet.Cells[headerRow, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxQuantity"], Color.White);
                    worksheet.Cells[headerRow, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxPrice"], Color.White);
                    // New purchase-specific columns
                    worksheet.Cells[headerRow, 8].ToNewStyle(TranslationSource.Instance["ExcelHeaderReduction"], Color.White);
                    worksheet.Cells[headerRow, 9].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemName"], Color.White);
                    worksheet.Cells[headerRow, 10].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemNumber"], Color.White);
                    worksheet.Cells[headerRow, 11].ToNewStyle(TranslationSource.Instance["ExcelHeaderCategoryName"], Color.White);
                    worksheet.Cells[headerRow, 12].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingUnit"], Color.White);
                    worksheet.Cells[headerRow, 13].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingQuantity"], Color.White);
                    worksheet.Cells[headerRow, 14].ToNewStyle(TranslationSource.Instance["ExcelHeaderFirstSizingBarcode"], Color.White);
                    worksheet.Cells[headerRow, 15].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingUnit"], Color.White);
                    worksheet.Cells[headerRow, 16].ToNewStyle(TranslationSource.Instance["ExcelHeaderSecondSizingQuantity"], Color.White);
                    worksheet.Cells[headerRow, 17].ToNewStyle(TranslationSource.Instance["ExcelHeaderReductionOnSizing"], Color.White);
                    worksheet.Cells[headerRow, 18].ToNewStyle(TranslationSource.Instance["ExcelHeaderReductionOnPiece"], Color.White);
                    worksheet.Cells[headerRow, 19].ToNewStyle(TranslationSource.Instance["ExcelHeaderReductionOnBox"], Color.White);
                    worksheet.Cells[headerRow, 20].ToNewStyle(TranslationSource.Instance["ExcelHeaderPiecePurchasePriceAfterDiscount"], Color.White);
                    worksheet.Cells[headerRow, 21].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxPurchasePriceAfterDiscount"], Color.White);
                    // Add sales columns for the purchase invoice
                    worksheet.Cells[headerRow, 22].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceSalePrice"], Color.White);
                    worksheet.Cells[headerRow, 23].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxSalePrice"], Color.White);
                    worksheet.Cells[headerRow, 24].ToNewStyle(TranslationSource.Instance["ExcelHeaderPieceProfitPercentAfterDiscount"], Color.White);
                    worksheet.Cells[headerRow, 25].ToNewStyle(TranslationSource.Instance["ExcelHeaderBoxProfitPercentAfterDiscount"], Color.White);
                    worksheet.Cells[headerRow, 26].ToNewStyle(TranslationSource.Instance["ExcelHeaderItemId"], Color.White);

                    int row = 2;
                    foreach (var item in salesInvoiceDetails)
                    {
                        // Convert sales detail to purchase detail
                        // Basic item information

                        worksheet.Cells[row, 1].ToNewStyle(item.ExpiryDate?.ToString("dd/MM/yyyy"), Color.White);
                        worksheet.Cells[row, 2].ToNewStyle(item.ItemNumber.ToString(), Color.White);
                        worksheet.Cells[row, 3].ToNewStyle(item.ItemBarcode?.ToString(), Color.White);
                        // Quantities here use plain ToString, unlike CreateSalesInvoicExcel, which
                        // trims them first.
                        worksheet.Cells[row, 4].ToNewStyle(item.PiceQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 5].ToNewStyle(item.PicePrice.ToString(), Color.White);
                        worksheet.Cells[row, 6].ToNewStyle(item.BoxQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 7].ToNewStyle(item.BoxPrice.ToString(), Color.White);
                        // Reduction and discounts
                        worksheet.Cells[row, 8].ToNewStyle(item.Discount?.ToString(), Color.White);
                        worksheet.Cells[row, 9].ToNewStyle(item.Name?.ToString(), Color.White);
                        worksheet.Cells[row, 10].ToNewStyle(item.ItemNumber.ToString(), Color.White);
                        worksheet.Cells[row, 11].ToNewStyle(item.CategoryName?.ToString(), Color.White);
                        worksheet.Cells[row, 12].ToNewStyle(item.FirstMeasureUnit?.ToString(), Color.White);
                        worksheet.Cells[row, 13].ToNewStyle(item.FirstQuantity.ToString(), Color.White);
                        worksheet.Cells[row, 14].ToNewStyle(item.FirstBarcode?.ToString(), Color.White);
                        worksheet.Cells[row, 15].ToNewStyle(item.SecondMeasureUnit?.ToString(), Color.White);
                        worksheet.Cells[row, 16].ToNewStyle(item.SecondQuantity.ToString(), Color.White);
                        // discount
                        worksheet.Cells[row, 17].ToNewStyle(item.SizingDiscount?.ToString(), Color.White);
                        worksheet.Cells[row, 18].ToNewStyle(item.PieceDiscount?.ToString(), Color.White);
                        worksheet.Cells[row, 19].ToNewStyle(item.BoxDiscount?.ToString(), Color.White);
                        // Purchase-specific calculated prices
                        worksheet.Cells[row, 20].ToNewStyle(item.PurchasePriceWithDiscount?.ToString(), Color.White);
                        worksheet.Cells[row, 21].ToNewStyle(item.PurchaseBoxWithDiscount?.ToString(), Color.White);

                        // Sales data for the purchase invoice
                        worksheet.Cells[row, 22].ToNewStyle(item.SellingPricePiece?.ToString(), Color.White);
                        worksheet.Cells[row, 23].ToNewStyle(item.SellingPriceBox?.ToString(), Color.White);
                        worksheet.Cells[row, 24].ToNewStyle(item.ProfitPercentagePiece?.ToString(), Color.White);
                        worksheet.Cells[row, 25].ToNewStyle(item.ProfitPercentageBox?.ToString(), Color.White);
                        worksheet.Cells[row, 26].ToNewStyle(item.ItemId.ToString(), Color.White);


                        row++;
                    }
                    package.Save();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(TranslationSource.Instance["PurchaseInvoiceExportFailed"], ex.Message), ex);
            }
        }
        /// <summary>
        /// Creates an Excel file for sales invoice from displayed table rows.
        /// </summary>
        public static string CreateSalesInvoiceExcelFromRows(
            IEnumerable<InputDetailGridRow> rows,
            int invoiceNumber,
            string customerName,
            DateTime invoiceDate,
            decimal totalValue,
            decimal totalReduction,
            decimal netValue)
        {

            // The file goes to the user's temp folder under a name made of the invoice number and
            // the current time to the second; the full path is returned so the caller can open or
            // move it.
            string tempPath = Path.Combine(Path.GetTempPath(),
                $"فاتورة_بيع_{invoiceNumber}_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx");

            using (var package = new ExcelPackage(new FileInfo(tempPath)))
            {
                var worksheet = package.Workbook.Worksheets.Add("فاتورة البيع");

                // Set column widths
                worksheet.Column(1).Width = 5;    // #
                worksheet.Column(2).Width = 35;   // Item Name
                worksheet.Column(3).Width = 15;   // Measure Unit
                worksheet.Column(4).Width = 12;   // Quantity
                worksheet.Column(5).Width = 12;   // Price
                worksheet.Column(6).Width = 12;   // Discount
                worksheet.Column(7).Width = 12;   // Net Value

                // Invoice header
                worksheet.Cells[1, 1].ToNewStyle(
                    string.Format(TranslationSource.Instance["SalesInvoiceNumberHeading"], invoiceNumber),
                    Color.SteelBlue);

                // Customer and date are placed into localized format strings, and the date is
                // formatted by whatever placeholder that string contains, under the current
                // culture.
                worksheet.Cells[2, 1].ToNewStyle(
                    string.Format(TranslationSource.Instance["CustomerLabelWithColon"], customerName),
                    Color.LightSteelBlue);
                worksheet.Cells[3, 1].ToNewStyle(
                    string.Format(TranslationSource.Instance["DateLabelWithColon"], invoiceDate),
                    Color.LightSteelBlue);

                // Headers - Added Discount column
                worksheet.Cells[5, 1].ToNewStyle("#", Color.SkyBlue);
                worksheet.Cells[5, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderItem"], Color.SkyBlue);
                worksheet.Cells[5, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderMeasureUnit"], Color.SkyBlue);
                worksheet.Cells[5, 4].ToNewStyle(TranslationSource.Instance["ExcelHeaderQuantity"], Color.SkyBlue);
                worksheet.Cells[5, 5].ToNewStyle(TranslationSource.Instance["ExcelHeaderPrice"], Color.SkyBlue);
                worksheet.Cells[5, 6].ToNewStyle(TranslationSource.Instance["ExcelHeaderDiscount"], Color.SkyBlue);
                worksheet.Cells[5, 7].ToNewStyle(TranslationSource.Instance["ExcelHeaderNetValue"], Color.SkyBlue);

                // Item lines start at row 6. rowNumber counts lines from 1 and is written as text
                // in column 1.
                int row = 6;
                int rowNumber = 1;

                // Quantity, price, reduction and net value use the N2 format, so 1234.5 becomes
                // "1,234.50" under an English culture; the separators follow the current culture.
                foreach (var item in rows)
                {
                    // Number
                    worksheet.Cells[row, 1].ToNewStyle(rowNumber.ToString(), Color.White);

                    // Item Name
                    worksheet.Cells[row, 2].ToNewStyle(item.ItemName, Color.White);

                    // Measure Unit
                    worksheet.Cells[row, 3].ToNewStyle(item.MeasureUnitName, Color.White);

                    // Quantity
                    worksheet.Cells[row, 4].ToNewStyle(item.Quantity.ToString("N2"), Color.White);

                    // Price
                    worksheet.Cells[row, 5].ToNewStyle(item.Price.ToString("N2"), Color.White);

                    // Reduction/Discount
                    worksheet.Cells[row, 6].ToNewStyle(item.Reduction.ToString("N2"), Color.White);

                    // Net Value
                    worksheet.Cells[row, 7].ToNewStyle(item.NetValue.ToString("N2"), Color.White);

                    row++;
                    rowNumber++;
                }

                // Totals row - Added Reduction
                worksheet.Cells[row, 2].ToNewStyle(TranslationSource.Instance["ExcelTotalRowLabel"], Color.LightGray);
                // The totals row sits directly below the last item line, so three items fill rows
                // 6 to 8 and totals go on row 9. The totals are the values passed in, not sums of
                // the rows.
                worksheet.Cells[row, 5].ToNewStyle(totalValue.ToString("N2"), Color.LightGreen);
                worksheet.Cells[row, 6].ToNewStyle(totalReduction.ToString("N2"), Color.LightCoral);
                worksheet.Cells[row, 7].ToNewStyle(netValue.ToString("N2"), Color.LightGreen);

                package.Save();

                // The return is inside the using block but after Save, so the file is complete on
                // disk before the path reaches the caller.
                return tempPath;
            }
        }

        /// <summary>
        /// Profit report for a date range: total sales and profit, regular customers, bank card payments and cash customer.
        /// </summary>
        public static void CreateProfitGroupingExcel(
            IEnumerable<SalesInvoiceModel> targetRows,
            IEnumerable<SalesInvoiceModel> paymentRows,
            DateTime startDate,
            DateTime endDate,
            string path)
        {
            // Any existing file is deleted so EPPlus creates a new workbook; without a handler, IO
            // and EPPlus exceptions reach the caller.
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
                fileInfo.Delete();

            // A null collection is treated as empty, which makes every sum below zero instead of
            // throwing.
            var targetList = targetRows != null ? targetRows.ToList() : new System.Collections.Generic.List<SalesInvoiceModel>();
            var paymentList = paymentRows != null ? paymentRows.ToList() : new System.Collections.Generic.List<SalesInvoiceModel>();

            decimal targetTotal = targetList.Sum(r => r.TotalValue);
            decimal targetProfit = targetList.Sum(r => r.Profit);
            // The bank-card figures come from the first payment row whose trimmed
            // PaymentAccountName matches the literal exactly by ordinal comparison; with no match,
            // both values are zero.
            var bankCard = paymentList.FirstOrDefault(r => string.Equals((r.PaymentAccountName ?? string.Empty).Trim(), "بطاقة مصرفية", StringComparison.Ordinal));
            decimal bankTotal = bankCard?.TotalValue ?? 0;
            decimal bankProfit = bankCard?.Profit ?? 0;

            // The cash-customer figures come from the first target row whose trimmed
            // TargetAccountName matches its literal the same way, also defaulting to zero.
            var cashCustomerRow = targetList.FirstOrDefault(r => string.Equals((r.TargetAccountName ?? string.Empty).Trim(), "زبون نقدي", StringComparison.Ordinal));
            decimal cashCustomerTotal = cashCustomerRow?.TotalValue ?? 0;
            decimal cashCustomerProfit = cashCustomerRow?.Profit ?? 0;

            // Regular customers are everything in the target rows except the matched cash-customer
            // row.
            decimal regularTotal = targetTotal - cashCustomerTotal;
            decimal regularProfit = targetProfit - cashCustomerProfit;

            // Since regularTotal is targetTotal minus cashCustomerTotal, this works out to
            // cashCustomerTotal minus bankTotal. With targetTotal 1000, a cash row of 300 and a
            // bank row of 120, regular is 700 and this value is 1000 - 120 - 700 = 180; profit
            // follows the same steps.
            decimal paymentExceptCardTotal = targetTotal - bankTotal - regularTotal;
            decimal paymentExceptCardProfit = targetProfit - bankProfit - regularProfit;
            using (var package = new ExcelPackage(fileInfo))
            {
                var worksheet = package.Workbook.Worksheets.Add("ارباح الفواتير");
                worksheet.View.RightToLeft = true;

                worksheet.Cells[1, 1].ToNewStyle(
                    string.Format(TranslationSource.Instance["InvoiceProfitsRangeTitle"],
                        startDate.ToString("dd/MM/yyyy"),
                        endDate.ToString("dd/MM/yyyy")),
                    Color.LightSteelBlue);
                // The title is written in column 1 and then merged across A1 to C1, the width of
                // the three-column table below.
                worksheet.Cells[1, 1, 1, 3].Merge = true;

                // Table headers sit on row 3 with row 2 left blank; rows 4 to 7 hold total,
                // regular, bank card and the last figure.
                worksheet.Cells[3, 1].ToNewStyle(TranslationSource.Instance["ExcelHeaderDescription"], Color.SkyBlue);
                worksheet.Cells[3, 2].ToNewStyle(TranslationSource.Instance["ExcelHeaderSales"], Color.SkyBlue);
                worksheet.Cells[3, 3].ToNewStyle(TranslationSource.Instance["ExcelHeaderProfit"], Color.SkyBlue);

                worksheet.Cells[4, 1].ToNewStyle(TranslationSource.Instance["ExcelRowTotalSales"], Color.White);
                worksheet.Cells[4, 2].ToNewStyle(targetTotal.TrimDecimal().ToString(), Color.White);
                worksheet.Cells[4, 3].ToNewStyle(targetProfit.TrimDecimal().ToString(), Color.White);

                worksheet.Cells[5, 1].ToNewStyle(TranslationSource.Instance["ExcelRowRegularCustomers"], Color.White);
                worksheet.Cells[5, 2].ToNewStyle(regularTotal.TrimDecimal().ToString(), Color.White);
                worksheet.Cells[5, 3].ToNewStyle(regularProfit.TrimDecimal().ToString(), Color.White);

                worksheet.Cells[6, 1].ToNewStyle(TranslationSource.Instance["ExcelRowBankCard"], Color.White);
                worksheet.Cells[6, 2].ToNewStyle(bankTotal.TrimDecimal().ToString(), Color.White);
                worksheet.Cells[6, 3].ToNewStyle(bankProfit.TrimDecimal().ToString(), Color.White);

                // The row labelled with ExcelRowCashCustomer shows paymentExceptCard values,
                // meaning the matched cash-customer amount minus the bank-card amount, not the raw
                // cash-customer total.
                worksheet.Cells[7, 1].ToNewStyle(TranslationSource.Instance["ExcelRowCashCustomer"], Color.White);
                worksheet.Cells[7, 2].ToNewStyle(paymentExceptCardTotal.TrimDecimal().ToString(), Color.White);
                worksheet.Cells[7, 3].ToNewStyle(paymentExceptCardProfit.TrimDecimal().ToString(), Color.White);

                // Widths are set after the cells are filled: 30 for the description column and 18
                // for the two amount columns.
                worksheet.Column(1).Width = 30;
                worksheet.Column(2).Width = 18;
                worksheet.Column(3).Width = 18;

                package.Save();
            }
        }
    }
}
