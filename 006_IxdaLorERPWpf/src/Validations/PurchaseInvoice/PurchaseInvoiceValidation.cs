/*
 * Checks purchase invoice detail rows and expense rows before they are accepted, and reads rows of
 * an Excel worksheet into import and export models. Each check clears the inherited Validator's
 * errors and runs its rules. On failure it stores a failed Response and returns false, so callers
 * read Response after a false result. Detail-row checks run in a fixed order: the expiry date
 * first (built or read depending on the configured invoice view type), then the field rules, then
 * the discount-versus-total rule. The Create methods read fixed column positions of one row
 * through the Replace helpers, and return null if any conversion throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeOpenXml;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.Validations.PurchaseInvoice
{
    /// <summary>
    /// Validator and Response come from BaseValidation and are shared by every method here; each
    /// check clears Validator.Errors or overwrites Response, so the outcome of an earlier call is
    /// lost once the next call starts.
    /// </summary>
    public class PurchaseInvoiceValidation : BaseValidation
    {
        /// <summary>
        /// The date step must run first because TrueDate writes model.ExpiryDate from the Day,
        /// Month and Year fields, and the expiry check that follows reads that value.
        /// </summary>
        public async Task<bool> IsCorrectAsync(PurchaseInvoiceDetailsRow model)
        {
            // The second and fourth views skip all date handling. The first and fifth views
            // rebuild the date from its parts and then test it against today. Any other view only
            // tests the ExpiryDate already on the row.
            if (ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView && ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView)
            {
                if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView || ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView)
                    if (!await TrueDate(model))
                        return await Task.FromResult(false);
                if(model.ExpiryDate != null){
                    // Both sides use .Date, so the time of day is ignored: an item expiring today
                    // is rejected, one expiring tomorrow passes.
                    if (model.ExpiryDate.Value.Date <= DateTime.Now.Date)
                    {
                        Response = Response.Fail(Core.Shared.ResponseState.ValidationError,
                            TranslationSource.Instance["CannotAddExpiredItem"]);
                        return await Task.FromResult(false);
                    }}
                }

            // ValidatePropertyAsync clears Validator.Errors again, so a failure from the date
            // steps above reaches the caller only through Response.
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            // This runs only once the field rules have passed, so price and quantity are already
            // known to be positive here.
            if (!await ReductionIsMorePriceAsync(model))
                return await Task.FromResult(false);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Unlike IsCorrectAsync, the expiry-against-today test runs last, after the discount rule,
        /// so a row that breaks several rules reports the earliest failing one.
        /// </summary>
        public async Task<bool> IsImportCorrectAsync(PurchaseInvoiceDetailsRow model)
        {
            if (!await ImportTrueDate(model))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (!await ReductionIsMorePriceAsync(model))
                return await Task.FromResult(false);

            if (model.ExpiryDate != null){
                if (model.ExpiryDate.Value.Date <= DateTime.Now.Date)
                {
                    Response = Response.Fail(Core.Shared.ResponseState.ValidationError,
                        TranslationSource.Instance["CannotAddExpiredItem"]);
                    return await Task.FromResult(false);
                }}
            return await Task.FromResult(true);
        }

        /// <summary>
        /// An expiry date of all zero parts means "no expiry" and clears ExpiryDate; anything else
        /// must form a real calendar date or the row fails with EnterValidExpiryDate.
        /// </summary>
        private async Task<bool> TrueDate(PurchaseInvoiceDetailsRow model)
        {
            Validator.Errors.Clear();

            // Only all three at zero counts as empty; a partial entry such as day 5 with month and
            // year at 0 goes on to parsing and fails there.
            if (model.Day == 0 && model.Month == 0 && model.Year==0)
            {
                model.ExpiryDate = null;
                return await Task.FromResult(true);
            }

            DateTime.TryParse(model.Day+"-"+model.Month+"-"+ model.Year, out var expiryDate);

            // The exact pattern d-M-yyyy takes one- or two-digit day and month but needs a
            // four-digit year, so a year typed as 25 fails. Impossible days also fail: day 31 with
            // month 2 cannot parse.
            if (!DateTime.TryParseExact($"{model.Day}-{model.Month}-{model.Year}", "d-M-yyyy", null, System.Globalization.DateTimeStyles.None, out var tryExpiryDate) || tryExpiryDate==default(DateTime))
            {
                Response = Response.Fail(Core.Shared.ResponseState.ValidationError, TranslationSource.Instance["EnterValidExpiryDate"]);
                return await Task.FromResult(false);
            }
            // The parsed date is written back onto the row so the expiry test in IsCorrectAsync
            // and the caller both see it.
            model.ExpiryDate = tryExpiryDate;
            
            return await Task.FromResult(true);
        }


        /// <summary>
        /// A missing ExpiryDate, or one equal to DateTime.MinValue, means no expiry and is
        /// normalised to null. Otherwise the date is read again from ExpiryDateString and replaces
        /// ExpiryDate.
        /// </summary>
        private async Task<bool> ImportTrueDate(PurchaseInvoiceDetailsRow model)
        {
            Validator.Errors.Clear();

            if (!model.ExpiryDate.HasValue || model.ExpiryDate == DateTime.MinValue)
            {
                model.ExpiryDate = null;
                return await Task.FromResult(true);
            }

            // DateTime.TryParse uses the current culture, so whether a string such as 03/04 parses
            // as day-first or month-first depends on the machine settings.
            if (!DateTime.TryParse(model.ExpiryDateString, out var expiryDate))
            {
                Response = Response.Fail(Core.Shared.ResponseState.ValidationError, TranslationSource.Instance["EnterValidExpiryDate"]);
                return await Task.FromResult(false);
            }
            // default(DateTime) equals DateTime.MinValue, so a string that parses to that value
            // also ends up as null.
            model.ExpiryDate = expiryDate==default(DateTime) ? null : expiryDate;
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Expense rows only need the field rules; there is no date or discount step for them.
        /// </summary>
        public async Task<bool> IsCorrectAsync(PurchaseExpenseGridRow model)
        {
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(PurchaseExpenseGridRow model)
        {
            // Errors from a previous row are dropped so that only this row's failures decide the
            // result below.
            Validator.Errors.Clear();

            await Validator.MoreThanZero(model.Value, nameof(model.Value), Core.Resources.Titles.CurrenciesExchangeRate);
            await Validator.IsSelected(model.Expense.Key, nameof(model.Value), Core.Resources.Titles.Expenses);

            // Every rule above runs before this test, so all failing fields are reported together
            // in one Response instead of stopping at the first.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator);

                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Item and measure unit must be selected; expenses and reduction may be zero but not
        /// negative; price and quantity must be above zero.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(PurchaseInvoiceDetailsRow model)
        {
            Validator.Errors.Clear();

            await Validator.IsSelected(model.Item.Key, nameof(model.Item.Key), Core.Resources.Titles.ItemName);
            await Validator.IsSelected(model.MeasureUnit.Key, nameof(model.MeasureUnit.Key),
                Core.Resources.Titles.ItemMeasureUnits);
            await Validator.ZeroOrMore(model.Expenses, nameof(model.Expenses), Core.Resources.Titles.Expenses);

            // The expiry date rule applies only in the first, third and fifth views, the ones in
            // which IsCorrectAsync also handles the date.
            if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView || ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView || ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView)
                await Validator.TrueDate(model.ExpiryDate, nameof(model.ExpiryDate),
                    Core.Resources.Titles.ExpiryDate);
            await Validator.MoreThanZero(model.Price, nameof(model.Price), Core.Resources.Titles.Price);
            await Validator.MoreThanZero(model.Quantity, nameof(model.Quantity), Core.Resources.Titles.Quantity);
            await Validator.ZeroOrMore(model.Reduction, nameof(model.Reduction), Core.Resources.Titles.Reduction);
            
            // Any recorded error turns into a failed Response built from all collected messages.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator);

                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// The discount is measured against the line total. For example, price 10 and quantity 3
        /// give 30: a reduction of 30 passes and 30.01 fails.
        /// </summary>
        private async Task<bool> ReductionIsMorePriceAsync(PurchaseInvoiceDetailsRow model)
        {
            if (model.Reduction > (model.Price * model.Quantity))
            {
                // The error is keyed by the reduction amount as text rather than by a property
                // name; the errors were cleared by ValidatePropertyAsync just before, so this is
                // the only entry.
                Validator.Errors.Add(model.Reduction.ToString(), new string[] { Core.Resources.Messages.DiscountMustBelessThanPrice });
                Response = Response.Fail(Validator);

                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Reads row i, columns 1 to 7: expiry date, item number, barcode, piece quantity, piece
        /// price, box quantity and box price. When a helper reports zero or default the field keeps
        /// that; otherwise the cell text is parsed again. Because of this, negative numbers or
        /// unparsable text become zero. An empty cell in any column except 3 makes
        /// .Value.ToString() throw, so the whole row comes back as null.
        /// </summary>
        public async Task<ImportPurshaseInvoice> CreateImportModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                var importItem = new ImportPurshaseInvoice
                {
                    ExpiryDate = (ReplaceDateOrEmpty(excelWorksheet.Cells[i, 1].Value.ToString()) == default(DateTime))
                        ? default(DateTime)
                        : Convert.ToDateTime(excelWorksheet.Cells[i, 1].Value.ToString()),
                    ItemNumber = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 2].Value.ToString()) == 0 ? 0 : Convert.ToInt32(excelWorksheet.Cells[i, 2].Value.ToString()),
                    Barcode = (ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value?.ToString()) == null)
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 3].Value),
                    PiceQuantity = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 4].Value.ToString()) == decimal.Zero)
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 4].Value.ToString()),
                    PicePrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 5].Value.ToString()) == decimal.Zero)
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 5].Value.ToString()),
                    BoxQuantity = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 6].Value.ToString()) == decimal.Zero) 
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 6].Value.ToString()),
                    BoxPrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 7].Value.ToString()) == decimal.Zero) 
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 7].Value.ToString()),

                };
                await Task.CompletedTask;
                return importItem;
            }
            catch (Exception ex)
            {
                // Any conversion error is swallowed, and the caller gets null instead of a partly
                // filled model.
                return null;
            }
        }

        /// <summary>
        /// Returns false when piece quantity, box quantity and item number are all zero and the
        /// barcode is null; any one of them set returns true, so true means the row has something
        /// to identify or count.
        /// </summary>
        public async Task<bool> IsEmptyRow(ValidationImportItemInPurchas importItemInPurchas)
        {
            if (importItemInPurchas.ImportPurshaseInvoice.PiceQuantity == decimal.Zero &&
                importItemInPurchas.ImportPurshaseInvoice.BoxQuantity == decimal.Zero &&
                importItemInPurchas.ImportPurshaseInvoice.ItemNumber == 0 &&
                importItemInPurchas.ImportPurshaseInvoice.Barcode == null)
                return await Task.FromResult(false);
            return await Task.FromResult(true);
        }
        
        /// <summary>
        /// Reads one row into two models: the invoice line (columns 1 to 9, 16 and 26) and the
        /// details for a new item (columns 9 to 17 and 26). Both are returned together, or null if
        /// any conversion throws.
        /// </summary>
        public async Task<ValidationImportItemInPurchas> CreateImportItemModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                var purchaseModel = new ImportPurshaseInvoice
                {
                    ExpiryDate = (ReplaceDateOrEmpty(excelWorksheet.Cells[i, 1].Value) == default(DateTime))
                        ? (ReplaceDateOrDoubel(excelWorksheet.Cells[i, 1].Value) == default(DateTime))
                            ? default(DateTime)
                            : ReplaceDateOrDoubel(excelWorksheet.Cells[i, 1].Value)
                        : Convert.ToDateTime(excelWorksheet.Cells[i, 1].Value.ToString()),

                    ItemNumber = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 2].Value) == 0 ? 0 : 
                        Convert.ToInt32(excelWorksheet.Cells[i, 2].Value.ToString()),

                    Barcode = (ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value) == "")
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 3].Value),

                    PiceQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 4].Value) == decimal.Zero
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 4].Value.ToString()),

                    PicePrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 5].Value) == decimal.Zero
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 5].Value.ToString()),

                    BoxQuantity = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 6].Value) == decimal.Zero
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 6].Value.ToString()),

                    BoxPrice = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 7].Value) == decimal.Zero
                            ? decimal.Zero
                            : decimal.Parse(excelWorksheet.Cells[i, 7].Value.ToString()),

                    Reduction = ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 8].Value) == decimal.Zero
                        ? decimal.Zero
                        : decimal.Parse(excelWorksheet.Cells[i, 8].Value.ToString()),

                    Name = ReplaceStringEmpty(excelWorksheet.Cells[i, 9].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 9].Value.ToString()),

                    SecondQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 16].Value) == 0 ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 16].Value.ToString()),
                    
                    Index = i,
                    Id = ReplaceGuidOrEmpty(excelWorksheet.Cells[i, 26].Value)
                };

                // The two models share Name, SecondQuantity, Index and Id from the same cells.
                // ItemNumber differs: column 2 feeds the invoice line, while column 10 feeds the
                // new item.
                var importNewItem = new ImportItemModelFromPurchase()
                {
                    Name = ReplaceStringEmpty(excelWorksheet.Cells[i, 9].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 9].Value.ToString()),
                    ItemNumber = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 10].Value) == 0
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 10].Value),
                    CategoryName = ReplaceStringEmpty(excelWorksheet.Cells[i, 11].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 11].Value.ToString()),
                    FirstMeasureUnit = ReplaceStringEmpty(excelWorksheet.Cells[i, 12].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 12].Value.ToString()),
                    FirstQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 13].Value)
                         == 0
                            ? 0
                            : Convert.ToInt32(excelWorksheet.Cells[i, 13].Value),
                    FirstBarcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 14].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 14].Value.ToString()),
                    SecondMeasureUnit = ReplaceStringEmpty(excelWorksheet.Cells[i, 15].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 15].Value.ToString()),
                    SecondQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 16].Value) == 0
                            ? 0
                            : Convert.ToInt32(excelWorksheet.Cells[i, 16].Value.ToString()),
                    SecondBarcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 17].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 17].Value.ToString()),
                    Index = i,
                    Id = ReplaceGuidOrEmpty(excelWorksheet.Cells[i, 26].Value)
                };

                await Task.CompletedTask;
                // The wrapper lets the caller pass the pair to IsEmptyRow and still reach the item
                // details for the same row.
                return new ValidationImportItemInPurchas { ImportPurshaseInvoice = purchaseModel, ImportItemModelFromPurchase = importNewItem };
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads row i, columns 1 to 18, 22 and 23, into an export model; columns 19 to 21 are not
        /// read. An empty second measure unit becomes string.Empty, while every other empty text
        /// field becomes null.
        /// </summary>
        public async Task<ExportModel> CreateExportModel(ExcelWorksheet excelWorksheet, int i)
        {
            try
            {
                await Task.CompletedTask;
                return new ExportModel
                {
                    Name = ReplaceStringEmpty(excelWorksheet.Cells[i, 1].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 1].Value.ToString()),
                    Country = (ReplaceStringEmpty(excelWorksheet.Cells[i, 2].Value) == "")
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 2].Value.ToString()),
                    Weightbox = (ReplaceFloatOrEmpty(excelWorksheet.Cells[i, 3].Value) == 0)
                        ? 0
                        : float.Parse(excelWorksheet.Cells[i, 3].Value.ToString()),
                    Boxescontainer20 = (ReplaceIntOrEmpty(excelWorksheet.Cells[i, 4].Value) == 0)
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 4].Value.ToString()),
                    Boxescontainer40 = (ReplaceStringEmpty(excelWorksheet.Cells[i, 5].Value) == "")
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 5].Value.ToString()),
                    ItemNumber = (ReplaceIntOrEmpty(excelWorksheet.Cells[i, 6].Value) == 0)
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 6].GetValue<Int32>().ToString()),
                    Tariff = (ReplaceStringEmpty(excelWorksheet.Cells[i, 7].Value) == "")
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 7].Value.ToString()),
                        
                    MinimumQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 8].Value) == 0
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 8].Value),
                        
                    BoxesBalaita = (ReplaceIntOrEmpty(excelWorksheet.Cells[i, 9].Value) == 0)
                        ? 0
                        : Convert.ToInt32(excelWorksheet.Cells[i, 9].GetValue<Int32>()  .ToString()),
                    CategoryName = ReplaceStringEmpty(excelWorksheet.Cells[i, 10].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 10].Value.ToString()),

                    FirstMeasureUnit = ReplaceStringEmpty(excelWorksheet.Cells[i, 11].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 11].Value.ToString()),
                    FirstPrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 12].Value) == decimal.Zero)
                        ? decimal.Zero
                        : Convert.ToDecimal(excelWorksheet.Cells[i, 12].Value.ToString()),
                    FirstQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 13].Value) == 0
                            ? 0
                            : Convert.ToInt32(excelWorksheet.Cells[i, 13].GetValue<Int32>().ToString()),
                    FirstBarcode = ReplaceStringEmpty(excelWorksheet.Cells[i, 14].Value) == ""
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 14].Value.ToString()),

                    SecondMeasureUnit = ReplaceStringEmpty(excelWorksheet.Cells[i, 15].Value) == ""  
                        ? string.Empty 
                        : Convert.ToString(excelWorksheet.Cells[i, 15].Value.ToString()),
                    SecondPrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 16].Value) == decimal.Zero)
                        ? decimal.Zero
                        : Convert.ToDecimal(excelWorksheet.Cells[i, 16].Value.ToString()),
                    SecondQuantity = ReplaceIntOrEmpty(excelWorksheet.Cells[i, 17].Value) == 0
                            ? 0
                            : Convert.ToInt32(excelWorksheet.Cells[i, 17].Value.ToString()),
                    SecondBarcode = (ReplaceStringEmpty(excelWorksheet.Cells[i, 18].Value) == "")
                        ? null
                        : Convert.ToString(excelWorksheet.Cells[i, 18].Value),
                        
                    FirstLastPurchasePrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 22].Value) == decimal.Zero)
                        ? decimal.Zero
                        : Convert.ToDecimal(excelWorksheet.Cells[i, 22].Value),
                    SecondLastPurchasePrice = (ReplaceDecimalOrEmpty(excelWorksheet.Cells[i, 23].Value) == decimal.Zero)
                        ? decimal.Zero
                        : Convert.ToDecimal(excelWorksheet.Cells[i, 23].Value)
                };
            }
            catch (Exception ex)
            {
                // Any failed conversion ends here, so one bad cell discards the entire row.
                return null;
            }
        }

        private string ReplaceStringEmpty(object obj)
        {
            // Null or whitespace-only values become "". Any other value is returned as its
            // untrimmed ToString, so callers compare with "" to detect empty cells.
            return obj == null ? "" : string.IsNullOrWhiteSpace(obj.ToString()) ? "" : obj.ToString();
        }
        
        /// <summary>
        /// Returns zero for null, unparsable or non-positive values; for example, "-3" and "abc"
        /// both give 0 while "12.5" gives 12.5 under a culture that uses a dot as the decimal
        /// separator.
        /// </summary>
        private decimal ReplaceDecimalOrEmpty(object obj)
        {
            if (obj == null)
                return decimal.Zero;
            var value = obj.ToString();
            decimal number;
            if (!decimal.TryParse(value, out number) || number <= 0)
                return decimal.Zero;
            return decimal.Parse(value);
        }

        private int ReplaceIntOrEmpty(object obj)
        {
            if (obj == null)
                return 0;
            
            // Text with a fraction such as "3.0" fails int.TryParse and gives 0, so an integer
            // column must hold whole-number text.
            if (!int.TryParse(obj.ToString(), out var number) || number <= 0)
                return 0;
      
            // Formatting the parsed number and parsing it again returns the same value.
            return int.Parse(number.ToString());
        }
        
        /// <summary>
        /// The same zero-for-empty rule for short. Text beyond 32767 fails TryParse and also gives
        /// 0.
        /// </summary>
        private short ReplaceShortOrEmpty(object obj)
        {
            if (obj == null)
                return 0;
            var value = obj.ToString();
            short number;
            if (!short.TryParse(value, out number) || number <= 0)
                return 0;
            return short.Parse(value);
        }

        /// <summary>
        /// Any unparsable text gives default(DateTime), and callers treat that value as "no date".
        /// </summary>
        private DateTime ReplaceDateOrEmpty(object obj)
        {
            if (obj == null)
                return default(DateTime);
            var value = obj.ToString();
            DateTime number;
            if (!DateTime.TryParse(value, out number) || number == default(DateTime))
                return default(DateTime);
            return DateTime.Parse(value);
        }
        /// <summary>
        /// Any exception during conversion also maps to 0, so this helper itself never throws.
        /// </summary>
        private float ReplaceFloatOrEmpty(object obj)
        {
            try
            {
                if (obj == null)
                    return 0;

                if (!float.TryParse(obj.ToString(), out var number) || number <= 0)
                    return 0;

                return float.Parse(number.ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// The same zero-for-empty rule applied to double.
        /// </summary>
        private double ReplaceDoubleOrEmpty(object obj)
        {
            if (obj == null)
                return 0;
            var value = obj.ToString();
            double number;
            if (!double.TryParse(value, out number) || number <= 0)
                return 0;
            return double.Parse(value);
        }
        
        /// <summary>
        /// The same zero-for-empty rule applied to long, accepting values too large for int.
        /// </summary>
        private long ReplaceLongOrEmpty(object obj)
        {
            if (obj == null)
                return 0;
            var value = obj.ToString();
            long number;
            if (!long.TryParse(value, out number) || number <= 0)
                return 0;
            return long.Parse(value);
        }
        
        /// <summary>
        /// Reads a numeric cell as an OLE Automation date serial and keeps only the date part.
        /// Zero, null and non-numeric values give default(DateTime).
        /// </summary>
        private DateTime ReplaceDateOrDoubel(object obj)
        {
            try
            {
                if (obj == null)
                    return default(DateTime);
                var number = 0.0;
                if (!double.TryParse(obj.ToString(), out number) || number == 0)
                    return default(DateTime);

                //Convert from Excel double to DOTNET DateTime
                return DateTime.FromOADate(number).Date;
            }
            catch (Exception ex)
            {
                // Values outside the OLE Automation range make DateTime.FromOADate throw; the
                // exception is rethrown here and caught by CreateImportItemModel, which then
                // returns null for the row.
                throw;
            }
        }
        /// <summary>
        /// Null, blank or malformed text gives Guid.Empty, so a row with no id in column 26 carries
        /// Guid.Empty rather than failing.
        /// </summary>
        private Guid ReplaceGuidOrEmpty(object obj)
        {
            try
            {
                if (obj == null) return Guid.Empty;

                var value = obj.ToString();
                if (string.IsNullOrWhiteSpace(value)) return Guid.Empty;

                return Guid.TryParse(value, out var guid) ? guid : Guid.Empty;
            }
            catch
            {
                return Guid.Empty;
            }
        }
    }
}
