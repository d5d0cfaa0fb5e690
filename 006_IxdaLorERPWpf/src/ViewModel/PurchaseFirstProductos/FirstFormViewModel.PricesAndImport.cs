/*
 * Handles four jobs for the first-purchase invoice form: looking up an item from the search text
 * and loading its prices and stock, reloading a saved invoice into the form, clearing the entry
 * fields, and importing invoice lines from an Excel sheet. The import works in three steps.
 * ImportInvoiceAsync reads each sheet row. The barcode and measure-unit lookups fill the shared
 * purchaseInvoiceDetailsFromExcelRow holder. AddItemToListFromExcelAsync then builds a line from
 * that holder plus the current form fields (Price, Quantity, ExpiryDate), recalculates totals and
 * clears the fields. NotSetNewPrice is set by AddNewItemAfterEnterAsync and read and reset by
 * GetPriceByMeasureUnitIdAndItemId, so those two calls are meant to run in that order.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using OfficeOpenXml;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : global::TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// Returns true only when a returned item's trimmed value equals the trimmed search text
        /// exactly. ItemRows is still refilled with every match when the result is false.
        /// </summary>
        public async Task<bool> AddNewItemAfterEnterAsync(bool notSetNewPrice)
        {
            // Stored before any early return, so a false result leaves the flag set until the next
            // successful price load resets it.
            NotSetNewPrice = notSetNewPrice;
            try
            {
                if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    return false;
                }

                using var app = await _services.InitializeAsync(false);

                var response = await app.FirstPurchaseInvoices.FilterItemMAsync(ItemSeacrchValue.Trim());

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return false;
                }

                ItemRows.Replace(response.Model);

                if (ItemRows.Count() < 1)
                {
                    return false;
                }
                // The match must be exact: a search of " A12 " matches item "A12" but not "A123".
                if (ItemRows.Where(i => i.Item.Value.Trim() == ItemSeacrchValue.Trim()).Count() < 1)
                {
                    return false;
                }
                // Reads from response.Model, which holds the same rows ItemRows was just replaced
                // with.
                ItemSelectedRow = response.Model.Where(i => i.Item.Value.Trim() == ItemSeacrchValue.Trim()).FirstOrDefault();
                LockerSeacrchValue = ItemSelectedRow.Locker;
                return true;
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged and reported as false; no message is shown to the
                // user.
                _services.LogError("PurchaseInvoice / FilterItemAsync ", null, Ex);
                return false;
            }
        }
        /// <summary>
        /// Only the selected item's key is sent to the server. On an invalid response nothing is
        /// assigned and NotSetNewPrice is not reset.
        /// </summary>
        public async Task GetPriceByMeasureUnitIdAndItemId()
        {
             if (ItemSelectedRow == null)
            {
                return;
            }

            using var app = await _services.InitializeAsync(false);
            {
                if (ItemSelectedRow == null)
                    return;
                
                // Held true while the price, quantity and locker properties are assigned below.
                // The finally block clears it on every exit, including the early return for an
                // invalid response.
                _loadingItemPrices = true;
                try
                {
                    var response = await app.FirstPurchaseInvoices.GetPricesMeasureUnitsByItemId(ItemSelectedRow.Item.Key);
                    
                    
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    QuantityOfPice = response.Model.QuantityOfPice;
                    // In the FivetPurchaseInvoiceView layout the locker is taken from the item's
                    // stored LockerId. In every other layout the locker selection is cleared to
                    // null.
                    if (Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView)
                    {
                        if (response.Model.LockerId != null)
                        {
                            var locker = await app.Locker.FindAsync(response.Model.LockerId.Value);
                            LockerSelectedRow=new KeyValuePair()
                            {
                                Key=locker.Model.Id,
                                Value=locker.Model.Name

                            };
                            LockerSeacrchValue = locker.Model.Name;
                        }
                        else
                        {
                            // An item with no stored locker gets an empty pair and empty search
                            // text rather than null.
                            LockerSelectedRow = new KeyValuePair();
                            LockerSeacrchValue = string.Empty;

                        }
                        if (!response.IsValid)
                        {
                            _services.DisplayMessage(response);
                            return;
                        }
                        BoxSalePrice = response.Model.BoxSalePrice;
                        PiceSalePrice = response.Model.PiceSalePrice;

                    }
                    else
                    {
                        PiceSalePrice = response.Model.PiceSalePrice;
                        BoxSalePrice = response.Model.BoxSalePrice;
                        LockerSelectedRow = null;
                        LockerSeacrchValue = null;
                    }

                    // Quantities and Price are overwritten from stock and the last purchase price
                    // only when the caller did not ask to keep the typed price.
                    if (!NotSetNewPrice)
                    {

                        if (!IsTwoMeasureUnit)
                        {
                            BoxQuantity = 0;
                            // Single-unit items show all available stock as pieces, with no boxes.
                            PiceQuantity = response.Model.AvailableQuantity.TrimDecimal();
                            Price = decimal.Round(response.Model.LastPurchasePicePrice, 3);
                        }
                        else
                        {
                            // Example: AvailableQuantity 25 and QuantityOfPice 12 give 25/12 =
                            // 2.08, truncated to 2 boxes, and 25 % 12 = 1 piece left over.
                            BoxQuantity = (int)(response.Model.QuantityOfPice > 1 ? response.Model.AvailableQuantity / response.Model.QuantityOfPice : 0);
                            PiceQuantity = (response.Model.AvailableQuantity % response.Model.QuantityOfPice).TrimDecimal();

                            // The box purchase price is used when the selected unit holds more
                            // than one piece; otherwise the piece price is used. Both are rounded
                            // to three decimals.
                            if (MeasureUnitSelectedRow.QuantityOfBox > 1)
                            {
                                Price = decimal.Round(response.Model.LastPurchaseBoxPrice, 3);
                            }
                            else
                            {
                                Price = decimal.Round(response.Model.LastPurchasePicePrice, 3);
                            }

                        }
                    }
                }
                finally
                {
                    _loadingItemPrices = false;
                }

                // Default margin pricing: if the product has no sale price, apply the default margin
                ApplyDefaultMarginIfNoSalePrice();
                // Reached only after a valid response, so the next price load fills quantities and
                // price again unless the flag is set anew.
                NotSetNewPrice = false;
            }
        }
        /// <summary>
        /// Sets ProfitPercentage to the configured margin only when all of these hold: auto pricing
        /// is enabled, the margin is above zero, Price is positive, and the sale price for the
        /// current unit is zero or less. Example: with margin 20, Price 10, CurrntQuantityOfBox 6
        /// and BoxSalePrice 0, ProfitPercentage becomes 20.
        /// </summary>
        private void ApplyDefaultMarginIfNoSalePrice()
        {
            if (!Wpf.IxdaLorApp.ERPSettingProperty.AutoSalePricingEnabled || Wpf.IxdaLorApp.ERPSettingProperty.AutoSalePricingMarginPercent <= 0)
            {
                return;
            }
            if (Price <= 0)
            {
                return;
            }

            // A unit holding more than one piece is checked against the box sale price; otherwise
            // the piece sale price is used.
            var currentSalePrice = CurrntQuantityOfBox > 1 ? BoxSalePrice : PiceSalePrice;
            if (currentSalePrice > 0)
            {
                return;
            }

            ProfitPercentage = Wpf.IxdaLorApp.ERPSettingProperty.AutoSalePricingMarginPercent;
        }
        /// <summary>
        /// Fills the form from a saved invoice. erditLoded is set at the start and cleared only at
        /// the end of the successful path.
        /// </summary>
        public async Task GetExtendPurchaseWithDetailsById(Guid id)
        {

            try
            {
                erditLoded = true;

                // Runs first so the account, inventory and payment-method lists exist before the
                // saved values are matched against them.
                await LoadAsync();

                Response<IxdaLor.ERP.Core.Models.PurchaseInvoices.CustemExtendOutputModel> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.FirstPurchaseInvoices.GetExtendPurchaseWithDetailsById(id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // A saved account absent from the loaded list is appended so the selection can
                // point at it. The same pattern is used below for inventory and payment method.
                if (AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault() == null)
                    AccountRows.Add(response.Model.TargetAccount);

                AcountSelectedRow = AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault();
                AccountSeacrchValue = response.Model.TargetAccount.Value;


                // Builds a new currency model from the saved values instead of picking an entry
                // from a list.
                CurrencieSelectedRow = new IxdaLor.ERP.Core.Models.Currencies.OutputModel()
                {
                    Code = response.Model.Currency.Code,
                    ExchangeRate = response.Model.Currency.ExchangeRate,
                    Id = response.Model.Currency.Id,
                    IsEditable = response.Model.Currency.IsEditable,
                    Name = response.Model.Currency.Name,
                };

                if (InventoryRows.Where(i => i.Key == response.Model.Inventory.Key).FirstOrDefault() == null)
                    InventoryRows.Add(response.Model.Inventory);

                InventorySelectedRow = (InventoryRows.Where(i => i.Key == response.Model.Inventory.Key)).FirstOrDefault();
                if (PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault() == null)
                    PaymentMethodsRows.Add(response.Model.PaymentAccount.ToCustomGrid());

                PaymentMethodSelectedRow = PaymentMethodsRows.Where(p => p.Id == response.Model.PaymentAccount.Id).FirstOrDefault();

                Classification = response.Model.Classification;

                Type = response.Model.Type;

                // The invoice date is reset to today, while the supplier's invoice date keeps its
                // saved value.
                Date = DateTime.Now.Date;
                SupplierInvoiceDate = response.Model.SupplierInvoiceDate;
                ImagePath= response.Model.ImagePath;
                SupplierInvoiceNumber = response.Model.SupplierInvoiceNumber;

                Note = response.Model.Note;

                TotelPurchasePrice = response.Model.TotelPrice;
                PaidValue = decimal.Round(response.Model.PaidValue, 3);
                TotelPurchaseExpenses = response.Model.TotelExpenses;
                NewExchangeRate = response.Model.NewExchangeRate;
                TotelExpenses = TotelExchangeExpenses = response.Model.TotelExchangeExpenses;

                // TotelReduction keeps only the invoice-level part of the reduction. Example: a
                // saved total reduction of 50 with line reductions summing to 30 leaves 20.
                decimal totelReduction = response.Model.PurchaseInvoicedetails.Sum(p => p.Reduction);

                TotelReduction = response.Model.TotelReduction - totelReduction;

                TotalPurchaseNetLiby = response.Model.TotalPurchaseLiby;
                // Net is the total price minus the full reduction, line reductions included.
                TotelPurchaseNet = response.Model.TotelPrice - response.Model.TotelReduction;
                TotelPurchaseReduction = response.Model.TotelReduction;

                // Both grids are replaced in place, not appended to, so rows from an earlier load
                // are dropped.
                PurchaseInvoiceDetailsRows.Replace(response.Model.PurchaseInvoicedetails.ToOutputExtendModel());

                PurchaseExpenseGridRows.Replace(response.Model.PurchaseExpenses.ToOutputExtendModel());
                TotelPurchasePriceee = response.Model.Total;
                Certified = true;
                SetSelectedRow();
                erditLoded = false;

            }
            catch (Exception Ex)
            {
                // Any failure is only logged. The form may be left partly filled and erditLoded
                // left true.
                _services.LogError("PurchaseInvoice / FormViewModel / GetExtendPurchaseWithDetailsById ", ItemSelectedRow, Ex);

            }

        }
        /// <summary>
        /// Completes synchronously. Quantity returns to 1 rather than 0. ItemRows gets a new empty
        /// collection, while MeasureUnitRows is emptied in place.
        /// </summary>
        public async Task ClearNewPurchaseInvoiceDetailsAsync()
        {
                Quantity = 1;
                Reduction = 0.000m;
                Expenses = 0.000m;

                Price = 0.000m;
                ExpiryDate =DateTime.Now;
                ItemSeacrchValue = null;
                ItemBarcode = string.Empty;
                ItemRows = [];

                MeasureUnitRows.Clear();
                MeasureUnitSelectedRow = null;
                ItemSelectedRow = null;
                IsDropDown = false;
                PiceSalePrice = 0.000m;
                BoxSalePrice = 0.000m;
                BoxQuantity = 0;
                PiceQuantity = decimal.Zero;
                Day = 0;
                Month = 0;
                Year = 0;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets only the expense entry fields; expense rows already added stay in the grid.
        /// </summary>
        public async Task ClearNewPurchaseExpenseAsync()
        {
            Value = 0.00m;
            ExpenseSelectedRow = null;
            ExpenseCurrencieSelectedRow = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Walks sheet rows 1 through Dimension.Rows. Rows for which CreateImportModel returns null
        /// are skipped, so one sheet row yields zero, one or two invoice lines.
        /// </summary>
        protected async Task ImportInvoiceAsync()
        {
            
            string filePath = _services.ShowEmportDiloge();
            var workSheet = _exportImportExecl.UploadExcel(filePath);
            if (workSheet == null)
                return;

            var totalRows =  workSheet.Dimension.Rows;

            _loadingItemPrices = true;
            try
            {
                for (int i = 1; i <= totalRows; i++)
                {
                    // A fresh holder for each row keeps one row's item and unit from carrying into
                    // the next.
                    purchaseInvoiceDetailsFromExcelRow = new PurchaseInvoiceDetailsRow();
                    var inputModel = await _validation.CreateImportModel(workSheet, i);
                    if (inputModel != null)
                    {

                        //Box
                        if (inputModel.BoxQuantity >= 1)
                        {


                            // A box line is added only when the row has at least one box and the
                            // item has a unit holding more than one piece. The piece line below is
                            // always attempted, even when PiceQuantity is zero.
                            if (await GetItemByBarCodeFromExcelAsync(inputModel.Barcode, true))
                            {
                                ExpiryDate = inputModel.ExpiryDate;
                                Price = inputModel.BoxPrice;
                                Quantity = inputModel.BoxQuantity;
                                await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow);
                            }
                        }
                        //Pice
                        if (await GetItemByBarCodeFromExcelAsync(inputModel.Barcode, false))
                        {
                            // The second lookup assigns new KeyValuePair objects to the holder, so
                            // the box line already added keeps its own unit.
                            ExpiryDate = inputModel.ExpiryDate;
                            Price = inputModel.PicePrice;
                            Quantity = inputModel.PiceQuantity;
                            await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow);
                        }
                    }
                }
            }
            finally
            {
                // Cleared even when a lookup or validation throws partway through the sheet.
                _loadingItemPrices = false;
            }

            // Compares the grid's total line count with the sheet's row count. Lines already in
            // the grid and the two lines a row can yield are both counted, so the numbers need not
            // match.
            _services.DisplayMessage(string.Format(Messages.VlidQuantityRow, PurchaseInvoiceDetailsRows.Count().ToString(), totalRows.ToString()));
        }

        /// <summary>
        /// Item and unit come from the holder; Price, Quantity and ExpiryDate come from the fields
        /// the import just set. Expenses, Reduction and the sale prices come from whatever the form
        /// currently holds, and IsTwoMeasureUnit depends on MeasureUnitSelectedRow, not the
        /// holder's unit.
        /// </summary>
        protected async Task AddItemToListFromExcelAsync(PurchaseInvoiceDetailsRow importPurshaseInvoice)
        {
            PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow = new()
            {
                Expenses = Expenses,
                Item = importPurshaseInvoice.Item,
                MeasureUnit = importPurshaseInvoice.MeasureUnit,
                ExpiryDate =ExpiryDate,

                Price = Price,
                Quantity = Quantity,
                Reduction = Reduction,
                TotelSingelReduction = TotelPurchaseReduction,
                PiceSalePrice = PiceSalePrice,
                BoxSalePrice = BoxSalePrice,
                IsTwoMeasureUnit = MeasureUnitSelectedRow?.QuantityOfBox > 1
            };

            // A line that fails validation is dropped without clearing the entry fields.
            if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
                return;

            // An existing line with the same item, unit and expiry date (compared by date part,
            // with null equal to null) triggers a confirm prompt. Declining discards the new line.
            foreach (var item in PurchaseInvoiceDetailsRows)
            {
                if (item.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key && (item.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key))
                {
                    if (item.ExpiryDate?.Date == NewPurchaseInvoiceDetailsRow.ExpiryDate?.Date)
                    {
                        if (!_services.Confirm(Messages.ReplaceItemInList))
                        {
                            return;
                        }

                        // Update TotelPurchasePrice before removing the item
                        TotelPurchasePrice -= (item.Price * item.Quantity);
                        // The collection is changed inside the foreach, so the method must return
                        // right after the recalculation and never continue the loop.
                        PurchaseInvoiceDetailsRows.Remove(item);
                        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);
                        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

                        RemoveReductionAndExpenses();

                        TotelPriceCalculation();
                        TotelPriceWithExpensesCalculation();
                        TotelItemReductionCalculation();
                        NewExchangeRateCalculation();

                        Calculation();
                        TotelCalculation();
                        await ClearNewPurchaseInvoiceDetailsAsync();
                        return;
                    }
                }
            }

            // No duplicate was found, so the line is appended and the same recalculation chain
            // runs.
            RemoveReductionAndExpenses();

            PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

            TotelPriceCalculation();
            TotelPriceWithExpensesCalculation();
            NewExchangeRateCalculation();

            TotelItemReductionCalculation();
            Calculation();
            TotelCalculation();
            await ClearNewPurchaseInvoiceDetailsAsync();
            return;
        }

        /// <summary>
        /// Returns true only when the barcode resolves to an item that has a unit of the wanted
        /// kind. The unit is written to the holder before the item, so a false result can leave a
        /// new unit beside an older item.
        /// </summary>
        protected async Task<bool> GetItemByBarCodeFromExcelAsync(string itemBarcode, bool hasBox)
        {
            try
            {
                Response<IxdaLor.ERP.Core.Models.ItemComponent.Item.MeasureUnitWQuntityModel> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    // The service scope is disposed right after the lookup;
                    // GetItemMeasureUnitFromExcelAsync opens its own.
                    response = await app.FirstPurchaseInvoices.GetItemByBarCodeAsync(itemBarcode);
                }

                if (!response.IsValid)
                {
                    return false;
                }
                if (!await GetItemMeasureUnitFromExcelAsync(response.Model.Item.Key, hasBox))
                {
                    return false;
                }

                purchaseInvoiceDetailsFromExcelRow.Item = new KeyValuePair()
                {
                    Key = response.Model.Item.Key,
                    Value = response.Model.Item.Value
                };

                return true;
            }
            catch (Exception Ex)
            {
                _services.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeFromExcelAsync ", ItemBarcode, Ex);
                return false;
            }
        }

        /// <summary>
        /// Picks the first unit holding more than one piece when hasBox is true; otherwise it picks
        /// the first unit with a quantity of exactly 1. Units with other quantities, such as 0.5,
        /// are never picked.
        /// </summary>
        protected async Task<bool> GetItemMeasureUnitFromExcelAsync(Guid id, bool hasBox)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.FirstPurchaseInvoices.GetItemMeasureUnitsByItemIdAsync(id);

                if (!response.IsValid)
                {
                    return false;
                }
                ItemMeasureUnitModel itemMeasureUnitRows;

                if (hasBox)
                {
                    itemMeasureUnitRows = response.Model.Where(i => i.Quantity > 1).FirstOrDefault();
                }
                else
                {
                    itemMeasureUnitRows = response.Model.Where(i => i.Quantity == 1).FirstOrDefault();
                }

                // An item lacking the wanted unit kind yields false, and the caller skips that
                // line.
                if (itemMeasureUnitRows == null)
                {
                    return false;
                }

                purchaseInvoiceDetailsFromExcelRow.MeasureUnit = new KeyValuePair()
                {
                    Key = itemMeasureUnitRows.MeasureUnit.Key,
                    Value = itemMeasureUnitRows.MeasureUnit.Value
                };
                return true;
            }
            catch (Exception Ex)
            {
                _services.LogError("PurchaseInvoice / GetItemMeasureUnitFromExcelAsync ", null, Ex);
                return false;
            }
        }
    }
}
