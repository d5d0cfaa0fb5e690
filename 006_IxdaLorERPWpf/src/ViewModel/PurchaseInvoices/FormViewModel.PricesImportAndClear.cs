/*
 * Handles the item-entry and reset side of the purchase-invoice form: loading an item's prices and
 * stock, reopening a saved invoice, importing detail lines from an Excel sheet, and clearing the
 * form. Imported and near-finish rows reuse the same form fields a user edits. Price, Quantity and
 * ExpiryDate are set first, then a row is built from them and the entry fields are reset. The
 * Excel lookups fill the shared purchaseInvoiceDetailsFromExcelRow field with Item and MeasureUnit
 * before each add. _loadingItemPrices is raised around each batch load and lowered in finally
 * blocks, so it drops even when a call throws.
 */
using MediatR;
using OfficeOpenXml;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure.Services;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using TalroNex.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public partial class FormViewModel : NotifyPropertyChanged
    {
        #region methods

        /// <summary>
        /// Loads the selected item's sale prices, pack size and stock, and optionally its locker.
        /// Unless NotSetNewPrice is set, it also fills quantities and the last purchase price, then
        /// applies the default margin.
        /// </summary>
        public async Task GetPriceByMeasureUnitIdAndItemId()
        {
            if (ItemSelectedRow is null) return;
            using (ERPApp app = await _erpServices.InitializeAsync(isDisplayModal: false))
            {
                // Checked again after the await because the selection can be cleared, for example
                // by ClearNewPurchaseInvoiceDetailsAsync, while the app is initializing.
                if (ItemSelectedRow is null) return;

                // Raised for the whole fetch and lowered in finally, so an invalid response or
                // exception never leaves it set.
                _loadingItemPrices = true;
                try
                {
                    var response = await app.PurchaseInvoice.GetPricesMeasureUnitsByItemId(ItemSelectedRow.Item.Key);
                    if (!response.IsValid)
                    {
                        _erpServices.DisplayMessage(response);
                        // Returning here skips ApplyDefaultMarginIfNoSalePrice and leaves
                        // NotSetNewPrice unchanged for the next load.
                        return;
                    }

                    QuantityOfPice = response.Model.QuantityOfPice;

                    // Only the Additional view type shows a locker. With a locker id its name is
                    // looked up and selected; without one the selection becomes an empty row.
                    // Other view types set the locker fields to null.
                    if (ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.Additional)
                    {
                        if (response.Model.LockerId.HasValue)
                        {
                            var lockerResponse = await app.Locker.FindAsync(response.Model.LockerId.Value);
                            LockerSelectedRow = new() { Key = lockerResponse.Model.Id, Value = lockerResponse.Model.Name };
                            LockerSeacrchValue = lockerResponse.Model.Name;
                        }
                        else
                        {
                            LockerSelectedRow = new();
                            LockerSeacrchValue = string.Empty;
                        }
                        if (!response.IsValid)
                        {
                            _erpServices.DisplayMessage(response);
                            return;
                        }
                        this.BoxSalePrice = response.Model.BoxSalePrice;
                        this.PiceSalePrice = response.Model.PiceSalePrice;
                        this.SecondBoxSalePrice = response.Model.SecondBoxSalePrice;
                        this.SecondPiceSalePrice = response.Model.SecondPiceSalePrice;
                        this.ThirdBoxSalePrice = response.Model.ThirdBoxSalePrice;
                        this.ThirdPiceSalePrice = response.Model.ThirdPiceSalePrice;
                    }
                    else
                    {
                        this.PiceSalePrice = response.Model.PiceSalePrice;

                        this.BoxSalePrice = response.Model.BoxSalePrice;
                        this.SecondBoxSalePrice = response.Model.SecondBoxSalePrice;
                        this.SecondPiceSalePrice = response.Model.SecondPiceSalePrice;
                        this.ThirdBoxSalePrice = response.Model.ThirdBoxSalePrice;
                        this.ThirdPiceSalePrice = response.Model.ThirdPiceSalePrice;
                        LockerSelectedRow = null;
                        LockerSeacrchValue = null;
                    }
                    // NotSetNewPrice suppresses this block for one load only, since it is reset to
                    // false at the end of the method.
                    if (!NotSetNewPrice)
                    {
                        if (!IsTwoMeasureUnit)
                        {
                            // With a single unit the whole stock is shown as pieces. For example,
                            // an available quantity of 25 gives 0 boxes, 25 pieces and the last
                            // piece price rounded to 3 decimals (2.34567 becomes 2.346).
                            this.BoxQuantity = 0;
                            this.PiceQuantity = response.Model.AvailableQuantity.TrimDecimal();
                            this.Price = decimal.Round(response.Model.LastPurchasePicePrice, 3);
                        }
                        else
                        {
                            // Splits the stock into whole boxes and leftover pieces. With 25
                            // available and 12 per box, BoxQuantity is 2 (the cast truncates 2.08)
                            // and PiceQuantity is 25 % 12 = 1. A pack size of 1 or less gives 0
                            // boxes.
                            this.BoxQuantity = (int)(response.Model.QuantityOfPice > 1 ? response.Model.AvailableQuantity / response.Model.QuantityOfPice : decimal.Zero);
                            this.PiceQuantity = (response.Model.AvailableQuantity % response.Model.QuantityOfPice).TrimDecimal();
                            // The price follows the chosen unit: the box price when it holds more
                            // than one piece, otherwise the piece price.
                            if (this.MeasureUnitSelectedRow?.QuantityOfBox > 1)
                            {
                                this.Price = decimal.Round(response.Model.LastPurchaseBoxPrice, 3);
                            }
                            else
                            {
                                this.Price = decimal.Round(response.Model.LastPurchasePicePrice, 3);
                            }

                        }
                    }
                }
                finally
                {
                    _loadingItemPrices = false;
                }

                // Runs after the price is set, because the margin rule depends on Price being
                // positive.
                ApplyDefaultMarginIfNoSalePrice();
                this.NotSetNewPrice = false;
            }
        }

        /// <summary>
        /// Sets ProfitPercentage to the configured margin only when auto pricing is on, the margin
        /// and purchase price are positive, and no sale price exists yet. For example, with a
        /// margin of 20, a price of 10 and a box or piece sale price of 0, ProfitPercentage becomes
        /// 20.
        /// </summary>
        private void ApplyDefaultMarginIfNoSalePrice()
        {
            if (!ERPSettingProperty.AutoSalePricingEnabled) return;
            if (ERPSettingProperty.AutoSalePricingMarginPercent <= 0) return;
            if (Price <= 0) return;
            // The sale price checked matches the current unit: the box price when the unit holds
            // more than one piece, otherwise the piece price.
            var existingSalePrice = this.CurrntQuantityOfBox > 1 ? BoxSalePrice : PiceSalePrice;
            if (existingSalePrice > 0) return;
            this.ProfitPercentage = ERPSettingProperty.AutoSalePricingMarginPercent;
        }



        /// <summary>
        /// Reopens a saved invoice into the form. Lookups are loaded first, then the stored
        /// account, inventory, payment method, totals, detail rows and expense rows are copied in.
        /// Errors are logged and not rethrown.
        /// </summary>
        public async Task GetExtendPurchaseWithDetailsById(Guid id)
        {
            try
            {
                // Stays set while the form is filled. It is reset only on the success path at the
                // end.
                erditLoded = true;

                // Runs before matching because the account, inventory and payment lists must be
                // populated before the stored entries are looked up in them.
                await this.LoadAsync();

                Response<Core.Models.PurchaseInvoices.CustemExtendOutputModel> response;
                using (ERPApp app = await _erpServices.InitializeAsync(isDisplayModal: false))
                {
                    response = await app.PurchaseInvoice.GetExtendPurchaseWithDetailsById(id);
                }
                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }
                // Adds the stored account if the list lacks it, then selects the instance from the
                // list so the selection is a member of the bound collection. The same pattern
                // follows for inventory and payment method.
                if (AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault() is null)
                    AccountRows.Add(response.Model.TargetAccount);
                AcountSelectedRow = AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault()!;
                AccountSeacrchValue = response.Model.TargetAccount.Value;

                CurrencieSelectedRow = new()
                {
                    Code = response.Model.Currency.Code,
                    ExchangeRate = response.Model.Currency.ExchangeRate,
                    Id = response.Model.Currency.Id,
                    IsEditable = response.Model.Currency.IsEditable,
                    Name = response.Model.Currency.Name
                };
                if (!InventoryRows.Any(i => i.Key == response.Model.Inventory.Key))
                    InventoryRows.Add(response.Model.Inventory);
                this.InventorySelectedRow = InventoryRows.FirstOrDefault(i => i.Key == response.Model.Inventory.Key)!;

                if (PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault() is null)
                    PaymentMethodsRows.Add(response.Model.PaymentAccount.ToCustomGrid());
                PaymentMethodSelectedRow = PaymentMethodsRows.Where(p => p.Id == response.Model.PaymentAccount.Id).FirstOrDefault()!;
                // The inventory of a reopened invoice is locked in the form.
                CanChangeInventory = false;
                this.Classification = response.Model.Classification;
                this.Type = response.Model.Type;
                // The form date is set to today rather than the stored invoice date.
                this.Date = DateTime.Now.Date;
                this.SupplierInvoiceDate = response.Model.SupplierInvoiceDate;
                this.ImagePath = response.Model.ImagePath;
                this.SupplierInvoiceNumber = response.Model.SupplierInvoiceNumber;
                this.Note = response.Model.Note;
                this.PaidValue = decimal.Round(response.Model.PaidValue, 3);
                this.TotelPurchaseExpenses = response.Model.TotelExpenses;
                this.NewExchangeRate = response.Model.NewExchangeRate;
                this.TotelExpenses = this.TotelExchangeExpenses = response.Model.TotelExchangeExpenses;
                // Keeps only the invoice-level part of the reduction. A stored total reduction of
                // 50 with line reductions of 10 and 5 leaves TotelReduction at 35, while
                // TotelPurchaseReduction keeps the full 50.
                var totelOCuentItemReduction = response.Model.PurchaseInvoicedetails.Sum(p => p.Reduction);
                this.TotelReduction = response.Model.TotelReduction - totelOCuentItemReduction;
                this.TotalPurchaseNetLiby = response.Model.TotalPurchaseLiby;
                this.TotelPurchaseReduction = response.Model.TotelReduction;
                PurchaseInvoiceDetailsRows.Replace(response.Model.PurchaseInvoicedetails.ToOutputExtendModel());
                PurchaseExpenseGridRows.Replace(response.Model.PurchaseExpenses.ToOutputExtendModel());
                TotelPurchasePriceee = response.Model.Total;

                Certified = true;
                this.SetSelectedRow();
                erditLoded = false;
            }
            catch (Exception ex)
            {

                _erpServices.LogError("PurchaseInvoice / FormViewModel / GetExtendPurchaseWithDetailsById ", ItemSelectedRow, ex);
            }
        }

        /// <summary>
        /// Resets the item-entry fields after a line is added or the form is cleared. Quantity goes
        /// back to 1, not 0. The method has no asynchronous work and returns a completed task.
        /// </summary>
        public async Task ClearNewPurchaseInvoiceDetailsAsync()
        {
            this.Quantity = 1;
            this.Reduction = 0.000M;
            ItemSearch.Invalidate();
            Expenses = 0.000M;
            Price = 0.000M;
            this.ExpiryDate = DateTime.Now;
            ItemSeacrchValue = null;
            this.ItemBarcode = string.Empty;
            // ItemRows gets a new collection instance, while MeasureUnitRows is cleared in place.
            ItemRows = new ObservableCollection<MeasureUnitWQuntityModelCostom>();
            MeasureUnitRows.Clear();
            MeasureUnitSelectedRow = null;
            ItemSelectedRow = null;
            IsDropDownOpen = false;
            PiceSalePrice = 0.000M;
            BoxSalePrice = 0.000M;
            SecondBoxSalePrice = 0.000M;
            SecondPiceSalePrice = 0.000M;
            ThirdBoxSalePrice = 0.000M;
            ThirdPiceSalePrice = 0.000M;
            BoxQuantity = 0;
            PiceQuantity = 0M;
            Day = 0;
            Month = 0;
            Year = 0;
            await Task.CompletedTask;
        }

        public async Task ClearNewPurchaseExpenseAsync()
        {
            Value = 0.00M;
            ExpenseSelectedRow = null;
            ExpenseCurrencieSelectedRow = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Asks for a file, reads its worksheet and turns each sheet row into up to two detail
        /// lines: a box line when the box quantity is at least 1, then a piece line. A count
        /// message is shown at the end.
        /// </summary>
        protected async Task ImportInvoiceAsync()
        {
            string filePath = _erpServices.ShowEmportDiloge();
            ExcelWorksheet workSheet = _exportImportExecl.UploadExcel(filePath);
            if (workSheet is null) return;

            int totalRows = workSheet.Dimension.Rows;

            _loadingItemPrices = true;
            try
            {
                // Starts at row 1. Rows for which CreateImportModel returns null are skipped.
                for (int i = 1; i <= totalRows; i++)
                {
                    // A fresh holder for each sheet row. The lookups below write Item and
                    // MeasureUnit into it, and the piece lookup overwrites the values set by the
                    // box lookup.
                    purchaseInvoiceDetailsFromExcelRow = new PurchaseInvoiceDetailsRow();
                    ImportPurshaseInvoice importPurshaseInvoice = await _validation.CreateImportModel(workSheet, i);
                    if (importPurshaseInvoice is not null)
                    {
                        // The box line is added only if the barcode resolves to an item with a
                        // unit of more than one piece. The piece lookup then runs whatever the box
                        // result was.
                        if (importPurshaseInvoice.BoxQuantity >= 1)
                        {
                            var isItemFoundBox = await GetItemByBarCodeFromExcelAsync(importPurshaseInvoice.Barcode, true);
                            if (isItemFoundBox)
                            {
                                this.ExpiryDate = importPurshaseInvoice.ExpiryDate;
                                this.Price = importPurshaseInvoice.BoxPrice;
                                this.Quantity = importPurshaseInvoice.BoxQuantity;
                                await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow);
                            }
                        }


                        var isItemFoundPice = await GetItemByBarCodeFromExcelAsync(importPurshaseInvoice.Barcode, false);
                        if (isItemFoundPice)
                        {
                            this.ExpiryDate = importPurshaseInvoice.ExpiryDate;
                            this.Price = importPurshaseInvoice.PicePrice;
                            this.Quantity = importPurshaseInvoice.PiceQuantity;
                            await AddItemToListFromExcelAsync(purchaseInvoiceDetailsFromExcelRow);
                        }
                    }
                }
            }
            finally
            {
                _loadingItemPrices = false;
            }

            // Reports the total number of detail rows in the grid against the number of sheet
            // rows.
            _erpServices.DisplayMessage(string.Format(Core.Resources.Messages.VlidQuantityRow, PurchaseInvoiceDetailsRows.Count().ToString(), totalRows.ToString()));
        }

        /// <summary>
        /// Builds a detail row from the parameter's Item and MeasureUnit and the form's current
        /// values. If validation passes, it replaces a matching row (after confirmation) or appends
        /// the new one, then recalculates totals and clears the entry fields.
        /// </summary>
        protected async Task AddItemToListFromExcelAsync(PurchaseInvoiceDetailsRow importPurshaseInvoice)
        {
            // Sale prices and reduction come from the form fields, not from the sheet. During an
            // import they are whatever the last clear left, normally zero. The line total is Price
            // times Quantity, for example 4.5 × 10 = 45.
            PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow = new()
            {
                Expenses = Expenses,
                Item = importPurshaseInvoice.Item,
                MeasureUnit = importPurshaseInvoice.MeasureUnit,
                ExpiryDate = this.ExpiryDate,
                Price = this.Price,
                Quantity = this.Quantity,
                TotallItemPrice = this.Price * this.Quantity,
                Reduction = this.Reduction,
                TotelSingelReduction = TotelPurchaseReduction,
                PiceSalePrice = this.PiceSalePrice,
                BoxSalePrice = this.BoxSalePrice,
                SecondBoxSalePrice = this.SecondBoxSalePrice,
                SecondPiceSalePrice = this.SecondPiceSalePrice,
                ThirdPiceSalePrice = this.ThirdPiceSalePrice,
                ThirdBoxSalePrice = this.ThirdBoxSalePrice,
                IsTwoMeasureUnit = MeasureUnitSelectedRow?.QuantityOfBox > 1,
                MeasureUnits = MeasureUnitRows.ToList()
            };

            // A row that fails validation is dropped and the entry fields are left as they are.
            if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow)) return;

            // The loop modifies the collection only on a path that returns right away, so
            // enumeration does not continue after the change.
            foreach (PurchaseInvoiceDetailsRow row in PurchaseInvoiceDetailsRows)
            {
                if (IsSameDetailRow(row, NewPurchaseInvoiceDetailsRow))
                {
                    if (!_erpServices.Confirm(Messages.ReplaceItemInList))
                    {
                        // If the replacement is declined, the new row is discarded and the entry
                        // fields are not cleared.
                        return;
                    }
                    else
                    {
                        PurchaseInvoiceDetailsRows.Remove(row);
                        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);
                        // Selects the row that was just added, found by reference.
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

            // This path runs when no existing row matched: the row is appended and totals are
            // recalculated in the same sequence.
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
        }

        /// <summary>
        /// Resolves a barcode to an item and a matching unit. It returns false on an invalid
        /// response, a missing unit or any exception, and the exception is logged.
        /// </summary>
        protected async Task<bool> GetItemByBarCodeFromExcelAsync(string itemBarcode, bool hasBox)
        {
            try
            {
                Response<MeasureUnitWQuntityModel> response;
                using (ERPApp app = await _erpServices.InitializeAsync(isDisplayModal: false))
                {
                    response = await app.PurchaseInvoice.GetItemByBarCodeAsync(itemBarcode);
                }
                if (!response.IsValid)
                {
                    return false;
                }
                // The unit is stored into the shared holder before the item. The item is set only
                // when both lookups succeed.
                if (!await GetItemMeasureUnitFromExcelAsync(response.Model.Item.Key, hasBox))
                {
                    return false;
                }

                purchaseInvoiceDetailsFromExcelRow.Item = new KeyValuePair() { Key = response.Model.Item.Key, Value = response.Model.Item.Value };

                return true;
            }
            catch (Exception ex)
            {

                _erpServices.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeFromExcelAsync ", ItemBarcode, ex);
                return false;
            }
        }

        /// <summary>
        /// Picks the item's first box unit (Quantity &gt; 1) when hasBox is true, otherwise its
        /// first single-piece unit (Quantity == 1). With units of 1, 6 and 24 in that order, a box
        /// request gets 6 and a piece request gets 1. If no unit matches, it returns false.
        /// </summary>
        protected async Task<bool> GetItemMeasureUnitFromExcelAsync(Guid id, bool hasBox)
        {
            try
            {
                using (ERPApp app = await _erpServices.InitializeAsync(isDisplayModal: false))
                {
                    var response = await app.PurchaseInvoice.GetItemMeasureUnitsByItemIdAsync(id);
                    if (!response.IsValid)
                    {
                        return false;
                    }
                    ItemMeasureUnitModel? itemMeasureUnitModel = null;
                    if (hasBox)
                        itemMeasureUnitModel = response.Model.Where(i => i.Quantity > 1).FirstOrDefault();
                    else
                        itemMeasureUnitModel = response.Model.Where(i => i.Quantity == 1).FirstOrDefault();
                    if (itemMeasureUnitModel is null)
                    {
                        return false;
                    }
                    purchaseInvoiceDetailsFromExcelRow.MeasureUnit = new KeyValuePair() { Key = itemMeasureUnitModel.MeasureUnit.Key, Value = itemMeasureUnitModel.MeasureUnit.Value };

                    return true;
                }
            }
            catch (Exception ex)
            {

                _erpServices.LogError("PurchaseInvoice / GetItemMeasureUnitFromExcelAsync ", null, ex);

                return false;
            }
        }

        /// <summary>
        /// Resets the whole form for a new invoice, clearing the entry fields, grids, totals and
        /// sale prices, then fetches the next invoice number and clears validation errors.
        /// </summary>
        public virtual async Task ClearAsync()
        {
            // New document -> fresh idempotency key.
            IdempotentId = Guid.NewGuid();
            // The stored reminder amount and its account are reset together with the document key.
            _originalReminder = 0.00M;
            _originalReminderAccountId = Guid.Empty;
            AccountSearch.Invalidate();
            await ClearNewPurchaseInvoiceDetailsAsync();
            Id = new();
            Certified = false;
            this.CanChangeInventory = true;
            PurchaseInvoiceDetailsRows.Clear();
            PurchaseExpenseGridRows.Clear();
            PurchaseInvoiceRemoveddetails.Clear();
            AcountSelectedRow = null;
            // Defaults to the first inventory and payment method. Either selection is null when
            // its list is empty.
            this.InventorySelectedRow = InventoryRows.FirstOrDefault();
            PaymentMethodSelectedRow = PaymentMethodsRows.FirstOrDefault();
            CanAddExpenses = true;
            CanChangeClassification = true;
            Number = 0;
            Date = DateTime.Now;
            SupplierInvoiceDate = DateTime.Now;
            ImagePath = null;
            Note = null;
            SupplierInvoiceNumber = null;
            TotelReduction = 0.00M;
            TotelPurchaseExpenses = 0.00M;
            TotelPurchaseReduction = 0.00M;
            PaidValue = 0.00M;
            Expenses = 0.00M;
            TotelPriceWithExpenses = 0.00M;
            TotalPurchaseNetLiby = 0.00M;
            TotelExpenses = 0.00M;
            TotelExchangeExpenses = 0.00M;

            PiceSalePrice = 0.00M;
            BoxSalePrice = 0.00M;
            SecondBoxSalePrice = 0.00M;
            SecondPiceSalePrice = 0.00M;
            ThirdPiceSalePrice = 0.00M;
            ThirdBoxSalePrice = 0.00M;

            alertInPurchase = false;
            // Runs after the reset so the new number is not overwritten.
            await GetLastInvoiceNumberAsync();
            _erpServices.ClearErrors();
        }

        /// <summary>
        /// Adds near-finish items one by one at quantity 1 and their piece price, through the
        /// single-row overload, as a data-entry invoice.
        /// </summary>
        public async Task AddItemToListFromItemNearFinishGridAsync(List<ItemNearFinishGridRow> itemNearFinishGridRows)
        {
            // The flag and the classification are set before any row is added.
            IsNotFromNearFinash = false;
            Classification = InvoiceClassification.DataEntry;
            _loadingItemPrices = true;
            try
            {
                foreach (var row in itemNearFinishGridRows)
                {
                    this.ExpiryDate = row.ExpiryDate;
                    this.Price = row.PicePrice;
                    this.Quantity = 1;
                    await AddItemToListFromItemNearFinishGridAsync(row);
                }
            }
            finally
            {
                _loadingItemPrices = false;
            }
            // Runs once after the batch rather than after each row.
            this.SetSelectedRow();
        }
        #endregion
    }
}
