/*
 * Validates purchase rows and builds import models from Excel worksheet rows in several column
 * layouts. The Is...Async methods chain their steps in order: a date step fills or clears
 * ExpiryDate, then ValidatePropertyAsync checks item, unit and quantity. Each step clears
 * Validator.Errors and sets Response on failure. The Create...Model methods each read one sheet
 * row through the private Replace... helpers. These turn null, blank, unparseable or non-positive
 * cells into empty strings, zero or default dates, and a Create method returns null when a read
 * throws.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using OfficeOpenXml;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxdaLor.ERP.Wpf.Validations;

namespace IxdaLor.ERP.Wpf.Validations.PurchaseFirstProductos
{
    /// <summary>
    /// Failures are reported by assigning Response and by filling Validator.Errors, both reached
    /// through BaseValidation.
    /// </summary>
    class FirstProductosValidation : BaseValidation
    {
        /// <summary>
        /// Outside SecondPurchaseInvoiceView, the Day/Month/Year fields are first turned into
        /// ExpiryDate, so the expiry check below reads the freshly built date. Item, unit and
        /// quantity are checked next. In SecondPurchaseInvoiceView both date steps are skipped and
        /// ExpiryDate keeps whatever value it already had.
        /// </summary>
        public async Task<bool> IsCorrectAsync(PurchaseFirstProductosRow model)
        {



            if (ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView)
                if (!await TrueDate(model))
                    return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            // An expiry on or before today's date is rejected: an expiry equal to today fails,
            // while one tomorrow passes. Only the date parts are compared, so the time of day is
            // ignored.
            if (ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView)

                if (model.ExpiryDate.HasValue)
                    if (model.ExpiryDate.Value.Date <= DateTime.Now.Date)
                    {
                        Response = Response.Fail(ResponseState.Failed, TranslationSource.Instance["ExpiredItemCannotBeInserted"]);
                        return await Task.FromResult(false);
                    }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Same as IsCorrectAsync but without the expired-item check, so a past expiry date built
        /// by TrueDate is accepted.
        /// </summary>
        public async Task<bool> IsCorrectRalvonixAsync(PurchaseFirstProductosRow model)
        {
            if (ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView)
                if (!await TrueDate(model))
                    return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Builds ExpiryDate from the separate Day, Month and Year fields. All three at zero means
        /// no expiry and clears the date; otherwise the text d-M-yyyy must name a real date.
        /// </summary>
        private async Task<bool> TrueDate(PurchaseFirstProductosRow model)
        {
            Validator.Errors.Clear();
            if (model.Day == 0 && model.Month == 0 && model.Year == 0)
            {
                model.ExpiryDate = null;
                return await Task.FromResult(true);
            }
            // TryParseExact leaves newDateTime at default on failure, and the next check uses that
            // as the failure signal. Day 31 with Month 2 fails and reports EnterValidExpiryDate,
            // as does a partial entry such as Day 0 with a month and year.
            DateTime.TryParseExact($"{model.Day}-{model.Month}-{model.Year}", "d-M-yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime newDateTime);
            if (newDateTime == default)
            {
                Response = Response.Fail(ResponseState.Failed, TranslationSource.Instance["EnterValidExpiryDate"]);
                return await Task.FromResult(false);
            }
            model.ExpiryDate = newDateTime;

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Import rows carry ExpiryDate directly, so the date step only normalizes it and never
        /// fails; the result rests on ValidatePropertyAsync.
        /// </summary>
        public async Task<bool> IsImportCorrectAsync(PurchaseFirstProductosRow model)
        {


            if (!await ImportTrueDate(model))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }


            return await Task.FromResult(true);
        }

        private async Task<bool> ImportTrueDate(PurchaseFirstProductosRow model)
        {
            Validator.Errors.Clear();
            // default(DateTime), which equals DateTime.MinValue, is treated like null and stored
            // as null, so it counts as no expiry.
            if ((model.ExpiryDate == null || model.ExpiryDate == DateTime.MinValue))
            {

                model.ExpiryDate = null;
                return await Task.FromResult(true);
            }
            return await Task.FromResult(true);

        }

        /// <summary>
        /// Clears earlier errors first so only this row's problems count. Each of the three
        /// Validator calls may add an entry to Validator.Errors, and any entry turns into an
        /// Invalid Response built from the Validator.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(PurchaseFirstProductosRow model)
        {
            Validator.Errors.Clear();

            await Validator.IsSelected(model.Item.Key, "Key", Core.Resources.Titles.ItemName);
            await Validator.IsSelected(model.MeasureUnit.Key, "Key", Core.Resources.Titles.ItemMeasureUnits);
            await Validator.MoreThanZero(model.Quantity, "Quantity", Core.Resources.Titles.Quantity);
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.Invalid);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Reads the default purchase import layout: column 1 expiry, 2 item number, 3 barcode, 4
        /// and 5 piece quantity and price, 6 and 7 box quantity and price.
        /// </summary>
        public async Task<ImportPurshaseInvoice> CreateImportModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                object expiryCellValue = excelWorksheet.Cells[i, 1].Value;
                // Expiry is parsed before the model is built so its outcomes fill ExpiryDate,
                // ExpiryParseFailed and RawExpiryCellText together. An unparsed expiry stays
                // default(DateTime), while ExpiryParseFailed tells a blank cell apart from
                // unreadable text.
                bool parsed = ParseExpiryFromExcel(expiryCellValue, out DateTime parsedDate, out string rawExpiryText, out bool expiryParseFailed);

                // Numeric cells that are blank, unparseable, zero or negative all become 0, and a
                // blank barcode becomes "" rather than null.
                var currentItem = new ImportPurshaseInvoice
                {

                    ExpiryDate = parsed ? parsedDate : default(DateTime),
                    ExpiryParseFailed = expiryParseFailed,
                    RawExpiryCellText = rawExpiryText,
                    ItemNumber = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 2].Value),

                    Barcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value),

                    PiceQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 4].Value),

                    PicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 5].Value),
                    BoxQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 6].Value),
                    BoxPrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 7].Value),
                };
                await Task.CompletedTask;
                return currentItem;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the NorroTix layout: column 12 expiry, 6 name, 3 barcode, 9 piece quantity, 14
        /// purchase piece price, 21 quantity of box, 5 sales piece price, 20 sales box price. Index
        /// keeps the sheet row i.
        /// </summary>
        public async Task<ImportNorroTixPurshaseInvoice> CreateImportNorroTixModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {


                // Expiry first tries ReplaceDateOrEmpty, then the cell text as a serial through
                // ReplaceDateOrDoubel, and otherwise stays default. Each numeric field is checked
                // by a Replace helper and, when nonzero, re-read from the cell text with Convert.
                // A piece quantity that passes the decimal check but is not a whole number, such
                // as 2.5, throws in Convert.ToInt32, and the catch returns null for the row.
                var currentItem = new ImportNorroTixPurshaseInvoice
                {

                    ExpiryDate = ReplaceDateOrEmpty(excelWorksheet.Cells[i, 12].Value) != default ? ReplaceDateOrEmpty(excelWorksheet.Cells[i, 12].Value) : ReplaceDateOrDoubel(excelWorksheet.Cells[i, 12].Value) != default ? ReplaceDateOrDoubel(excelWorksheet.Cells[i, 12].Value.ToString()) : default(DateTime),
                    ItemName = ReplaceStringEmpty(excelWorksheet.Cells[i, 6].Value) == null ? null : Convert.ToString(excelWorksheet.Cells[i, 6].Value.ToString().Trim()),
                    Barcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value) == "" ? null : Convert.ToString(excelWorksheet.Cells[i, 3].Value.ToString()),
                    PiceQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 9].Value) == 0 ? 0 : Convert.ToInt32(excelWorksheet.Cells[i, 9].Value.ToString()),
                    PurshasePicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 14].Value) == 0 ? 0 : Convert.ToDecimal(excelWorksheet.Cells[i, 14].Value.ToString()),
                    QuantityOfBox = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 21].Value) == 0 ? 0 : Convert.ToInt32(excelWorksheet.Cells[i, 21].Value.ToString()),
                    SalesPicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 5].Value) == 0 ? 0 : Convert.ToDecimal(excelWorksheet.Cells[i, 5].Value.ToString()),
                    SalesBoxPrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 20].Value) == 0 ? 0 : Convert.ToDecimal(excelWorksheet.Cells[i, 20].Value.ToString()),
                    Index = i
                };
                await Task.CompletedTask;
                return currentItem;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Reads an AlShel sheet row in the order of the row model's fields: 1 item number, 2 name,
        /// 3 barcode, 4 piece quantity, 5 box quantity, 6 quantity of box, 7 piece purchase price,
        /// 8 box purchase price, 9 piece sales price, 10 box sales price, 11 expiry. Index keeps the
        /// sheet row; any exception yields null.
        /// </summary>
        public async Task<ImportAlShelPurshaseInvoice> CreateImportAlShelModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                // Values come straight from the helpers with no Convert re-read. A blank or
                // unreadable cell therefore gives 0, "" or default(DateTime) for that field rather
                // than making the row null. ReplaceStringEmpty returns "" instead of null, so Trim
                // always has a string.
                var currentItem = new ImportAlShelPurshaseInvoice
                {
                    ItemNumber = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 1].Value),
                    ItemName = ReplaceStringEmpty(excelWorksheet.Cells[i, 2].Value).Trim(),
                    Barcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value),
                    PiceQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 4].Value),
                    BoxQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 5].Value),
                    QuantityOfBox = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 6].Value),
                    PurshasePicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 7].Value),
                    PurshaseBoxPrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 8].Value),
                    SalesPicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 9].Value),
                    SalesBoxPrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 10].Value),
                    ExpiryDate = ReplaceDateOrEmpty(excelWorksheet.Cells[i, 11].Value),
                    Index = i
                };
                await Task.CompletedTask;
                return currentItem;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the value's text as a current-culture double and, if nonzero, as an OLE Automation
        /// serial day number. The .Date call drops any fractional time part. FromOADate throws for
        /// serials outside its range, and that exception is not caught here.
        /// </summary>
        private DateTime ReplaceDateOrDoubel(object obj)
        {
            if (obj == null)
            {
                return default(DateTime);
            }
            double installmentValue;
            if (double.TryParse(obj.ToString(), out installmentValue) && installmentValue != 0)
                return DateTime.FromOADate(installmentValue).Date;
            return default(DateTime);
        }

        /// <summary>
        /// Null and whitespace-only values both become "". Other text is returned without trimming,
        /// so " A " stays " A ".
        /// </summary>
        private string ReplaceStringEmpty(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            if (string.IsNullOrWhiteSpace(obj.ToString()))
            {
                return "";
            }
            return obj.ToString();
        }

        /// <summary>
        /// Returns 0 for null, unparseable, zero or negative values: "-3" and "abc" give 0, while
        /// "12.5" gives 12.5. Parsing uses the current culture. A 0 result cannot tell an empty
        /// cell from a real zero.
        /// </summary>
        private decimal ReplaceDecimalOrEmpty(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            string res = obj.ToString();

            if (!decimal.TryParse(res, out _))
            {
                return 0;
            }
            if (decimal.Parse(res) <= 0)
            {
                return 0;
            }
            return Convert.ToDecimal(res);
        }



        /// <summary>
        /// Same rule as the decimal helper for Int32. Text with a decimal point, such as "3.0",
        /// fails int.TryParse and yields 0, as does text beyond the Int32 range.
        /// </summary>
        private int ReplaceIntOrEmpty(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            string res = obj.ToString();

            if (!int.TryParse(res, out _))
            {
                return 0;
            }
            if (int.Parse(res) <= 0)
            {
                return 0;
            }
            return int.Parse(res);
        }
        /// <summary>
        /// Int16 variant of the same rule: a value over 32767, such as 40000, fails TryParse and
        /// gives 0.
        /// </summary>
        private Int16 ReplaceShortOrEmpty(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            string res = obj.ToString();

            if (!Int16.TryParse(res, out _))
            {
                return 0;
            }
            if (Int16.Parse(res) <= 0)
            {
                return 0;
            }
            return Int16.Parse(res);
        }
        /// <summary>
        /// Turns a cell value into a DateTime and returns default when nothing fits. Native
        /// DateTime values pass through, and numeric cell types are read as OLE Automation serials,
        /// with FromOADate range errors giving default. Text is tried first as an invariant-culture
        /// serial number, then against day-first formats.
        /// </summary>
        private DateTime ReplaceDateOrEmpty(object obj)
        {
            if (obj == null)
            {
                return default;
            }

            if (obj is DateTime dt)
            {
                return dt;
            }

            if (obj is double d)
            {
                try { return DateTime.FromOADate(d); }
                catch { return default; }
            }

            if (obj is decimal m)
            {
                try { return DateTime.FromOADate((double)m); }
                catch { return default; }
            }

            if (obj is int i)
            {
                try { return DateTime.FromOADate(i); }
                catch { return default; }
            }

            if (obj is long l)
            {
                try { return DateTime.FromOADate(l); }
                catch { return default; }
            }

            string s = obj.ToString()?.Trim();
            if (string.IsNullOrWhiteSpace(s))
            {
                return default;
            }


            // Text holding a plain number such as "45000" is taken as a serial before any format
            // matching; if FromOADate rejects it, format matching still runs.
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double oaDouble))
            {
                try { return DateTime.FromOADate(oaDouble); }
                catch {  }
            }

            // Maps time markers to AM/PM so the tt patterns can match. The two-letter marker "مص"
            // must be replaced before its single letters. Otherwise its "ص" would become AM and
            // leave a stray "م" to turn into PM, giving PMAM.
            s = s.Replace(" ms", " AM").Replace("مص", "AM").Replace("ص", "AM").Replace("م", "PM");

            // Collapses runs of whitespace to one space, since the exact formats expect single
            // spaces between date, time and marker.
            s = System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"\s+", " ");

            // Every pattern puts the day first. The 12-hour forms use hh with tt, and the 24-hour
            // forms use HH. Invariant culture keeps / as the separator and AM/PM as the markers.
            string[] formats = new[]
            {


                "dd/MM/yyyy hh:mm:ss tt", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy hh:mm tt", "dd/MM/yyyy HH:mm", "dd/MM/yyyy",
                "d/M/yyyy hh:mm:ss tt", "d/M/yyyy HH:mm:ss", "d/M/yyyy"
            };

            if (DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out DateTime parsedDate))
            {
                return parsedDate;
            }

            return default;
        }

        /// <summary>
        /// محاولة استخراج تاريخ الصلاحية من خلية Excel (سطر الإدخال).
        /// </summary>
        /// <param name="obj">قيمة الخلية.</param>
        /// <param name="parsedDate">التاريخ المحسوب عند النجاح.</param>
        /// <param name="rawText">النص الخام للعرض والتشخيص.</param>
        /// <param name="parseFailed">صحيح إذا ظهرت صلاحية لكن التحويل فشل.</param>
        private bool ParseExpiryFromExcel(object obj, out DateTime parsedDate, out string rawText, out bool parseFailed)
        {
            // Outputs start at no date, no raw text and no failure, so the early returns for an
            // empty cell report a blank rather than a failed expiry.
            parsedDate = default;
            rawText = null;
            parseFailed = false;

            if (obj == null)
            {
                return false;
            }

            rawText = obj.ToString();
            if (string.IsNullOrWhiteSpace(rawText))
            {
                rawText = null;
                return false;
            }

            // A native DateTime cell is used directly unless it holds the default value, which
            // falls through to the other routes.
            if (obj is DateTime dtDirect && dtDirect != default(DateTime))
            {
                parsedDate = dtDirect;
                return true;
            }

            // ReplaceDateOrEmpty covers numeric serials and the day-first text formats; a default
            // result means it found no date.
            DateTime viaParser = ReplaceDateOrEmpty(obj);
            if (viaParser != default(DateTime))
            {
                parsedDate = viaParser;
                return true;
            }


            // Fallback current-culture number parse, which can accept serial text that the
            // invariant parse inside ReplaceDateOrEmpty rejected. Only positive values are tried,
            // and the time part is dropped. A serial outside FromOADate's range lands in the catch
            // and counts as a failure.
            if (double.TryParse(rawText, out double oaFallback) && oaFallback > 0)
            {
                try
                {
                    parsedDate = DateTime.FromOADate(oaFallback).Date;
                    return true;
                }
                catch
                {
                    parseFailed = true;
                    return false;
                }
            }

            // Non-blank content that no route could read sets parseFailed, while rawText keeps the
            // original text.
            parseFailed = true;
            return false;
        }

        /// <summary>
        /// Nullable variant using current-culture DateTime.TryParse. It returns null for null,
        /// unparseable text or the default DateTime, and the parsed value otherwise.
        /// </summary>
        private DateTime? ReplaceDateOrNull(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            string res = obj.ToString();

            if (!DateTime.TryParse(res, out _))
            {
                return null;
            }
            if (DateTime.TryParse(res, out DateTime dateTime) && dateTime == default)
            {
                return null;
            }
            return DateTime.Parse(res);
        }

        /// <summary>
        /// Double variant of the same rule: null, unparseable, zero or negative values give 0.
        /// </summary>
        private double ReplaceDoubleOrEmpty(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            string res = obj.ToString();

            if (!double.TryParse(res, out _))
            {
                return 0;
            }
            if (double.Parse(res) <= 0)
            {
                return 0;
            }
            return double.Parse(res);
        }


        /// <summary>
        /// Int64 variant of the same rule: null, unparseable, zero, negative or out-of-range text
        /// gives 0.
        /// </summary>
        private long ReplaceLongOrEmpty(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            string res = obj.ToString();

            if (!Int64.TryParse(res, out _))
            {
                return 0;
            }
            if (Int64.Parse(res) <= 0)
            {
                return 0;
            }
            return Int64.Parse(res);
        }
        /// <summary>
        /// Any text Guid.TryParse accepts is returned as parsed; null or other text gives
        /// Guid.Empty.
        /// </summary>
        private Guid ReplaceGuidOrEmpty(object obj)
        {
            if (obj == null)
            {
                return Guid.Empty;
            }
            string res = obj.ToString();

            if (!Guid.TryParse(res, out var result))
            {
                return Guid.Empty;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when box quantity, piece quantity and item name are all present. A row
        /// with a name and pieces but QuantityOfBox 0 returns false.
        /// </summary>
        internal async Task<bool> IsNorroTixEmptyRow(ImportNorroTixPurshaseInvoice inputModel)
        {
            await Task.CompletedTask;
            if (inputModel.QuantityOfBox == 0 ||
                (inputModel.PiceQuantity == 0) ||
                string.IsNullOrWhiteSpace(inputModel.ItemName))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Like the NorroTix check but without the box quantity: returns true only when piece
        /// quantity is nonzero and the name is not blank.
        /// </summary>
        internal async Task<bool> IsJalnolixEmptyRow(ImportJalnolixPurshaseInvoice inputModel)
        {
            await Task.CompletedTask;

            if ((inputModel.PiceQuantity == 0) ||
                string.IsNullOrWhiteSpace(inputModel.ItemName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when piece quantity and name are both present, as for Jalnolix rows.
        /// </summary>
        internal async Task<bool> IsAlShelEmptyRow(ImportAlShelPurshaseInvoice inputModel)
        {
            await Task.CompletedTask;

            if ((inputModel.PiceQuantity == 0) ||
                string.IsNullOrWhiteSpace(inputModel.ItemName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads an item row keyed by Id: column 1 Id, 2 name, 3 price, 4 quantity, 5 expiry. A
        /// missing or malformed Id makes ToString or Guid.Parse throw, and the catch returns null.
        /// </summary>
        internal async Task<PurchaseFirstProductosRow> CreateImportItemModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                PurchaseFirstProductosRow purchaseFirstProductosRow = new PurchaseFirstProductosRow();

                purchaseFirstProductosRow.Id = Guid.Parse(excelWorksheet.Cells[i, 1].Value.ToString());
                purchaseFirstProductosRow.ItemName1 = ReplaceStringEmpty(excelWorksheet.Cells[i, 2].Value) == "" ? null : Convert.ToString(excelWorksheet.Cells[i, 2].Value.ToString());
                purchaseFirstProductosRow.PriceLiby = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 3].Value) == 0 ? 0 : Convert.ToDecimal(excelWorksheet.Cells[i, 3].Value.ToString());
                purchaseFirstProductosRow.Quantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 4].Value) == 0 ? 0 : Convert.ToInt32(excelWorksheet.Cells[i, 4].Value.ToString());
                // The expiry is read twice with the current culture, once to check and once to
                // convert, so a blank or unparseable cell leaves ExpiryDate null.
                purchaseFirstProductosRow.ExpiryDate = (ReplaceDateOrNull(excelWorksheet.Cells[i, 5].Value) != null) ? Convert.ToDateTime(excelWorksheet.Cells[i, 5].Value.ToString()) : null;

                await Task.CompletedTask;
                // Rows without a quantity, a name or an Id are returned as null instead of a
                // half-filled row.
                if (purchaseFirstProductosRow.Quantity == 0 ||
               purchaseFirstProductosRow.ItemName1 == null || purchaseFirstProductosRow.Id == default(Guid))
                {
                    return null;
                }
                return purchaseFirstProductosRow;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
