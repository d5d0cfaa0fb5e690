using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    public partial class SecondFormViewModel : NotifyPropertyChanged, IMultiPaymentSource
    {
        #region Split Detail

        /// <summary>
        /// Splits a portion of the selected detail row into a new separate row with
        /// a different price. The original row keeps the remaining quantity, and the
        /// proportional discount is distributed.
        /// </summary>
        private async Task SplitSelectedDetailAsync()
        {
            var detailRow = SelectedSalesDetail;
            if (detailRow == null)
            {
                _services.DisplayMessage(Messages.SelectRowToSplit);
                return;
            }

            // The split quantity must lie strictly between zero and the row quantity, so both rows
            // keep a positive quantity.
            if (SplitQuantity <= 0 || SplitQuantity >= detailRow.Quantity)
            {
                _services.DisplayMessage(Messages.SplitQuantityMustBeLessThanRow);
                return;
            }

            if (SplitPrice <= 0)
            {
                _services.DisplayMessage(Messages.SplitPriceMustBeGreaterThanZero);
                return;
            }

            // Splitting at the same price would only give two rows that differ in nothing but
            // quantity.
            if (SplitPrice == detailRow.Price)
            {
                _services.DisplayMessage(Messages.SplitPriceMustDifferFromRow);
                return;
            }

            // Calculate split reduction: proportionally distribute row reduction
            var splitReduction = detailRow.Quantity != 0
                ? decimal.Round(detailRow.Reduction * (SplitQuantity / detailRow.Quantity), 3)
                : 0m;

            // Move the batch picks covering the split quantity to the new row.
            var splitRow = new InputDetailGridRow
            {
                Item = detailRow.Item,
                MeasureUnit = detailRow.MeasureUnit,
                MeasureUnites = detailRow.MeasureUnites,
                MeasureUnitPiceQuantity = detailRow.MeasureUnitPiceQuantity,
                QuantityMeasureUnit = detailRow.QuantityMeasureUnit,
                IsAlertInSale = detailRow.IsAlertInSale,
                Quantity = SplitQuantity,
                Price = SplitPrice,
                Reduction = splitReduction,
                BatchPicks = PeelBatchPicks(detailRow, SplitQuantity)
            };

            // Update the original row
            detailRow.Reduction -= splitReduction;
            // Quantity is lowered only after the split reduction was taken from the full quantity.
            // For example, a row with quantity 10 and reduction 9, split by 4, gives the new row 9
            // × 0.4 = 3.6 and leaves 5.4 on the original row.
            detailRow.Quantity -= SplitQuantity;
            // Row totals must be refreshed before the invoice total, because the invoice total
            // sums the rows' TotalPrice.
            CalculateRowTotalPrice(detailRow);
            CalculateRowTotalPrice(splitRow);

            // Insert split row right below the original
            SalesDetailRows.Insert(SalesDetailRows.IndexOf(detailRow) + 1, splitRow);

            // TotalValue has to be current before the invoice discount is spread, since each row's
            // share is TotalPrice / TotalValue.
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(detailRow);
            CalculateRowNetValue(splitRow);
            CalculateInvoiceNetValue();

            // The rows are renumbered because the split row was inserted in the middle of the
            // list.
            await FillSerialNumberAsync();

            SelectedSalesDetail = splitRow;
            SuccessSplitDetail.Invoke();
        }

        /// <summary>
        /// Moves the batch picks that cover the split quantity, taken from the end of the
        /// row's picks, to the split row; the original row keeps the rest. Returns the picks
        /// for the split row, or null when the row has no picks or its picks don't cover the
        /// split quantity (in which case the row's picks are cleared).
        /// </summary>
        private static IReadOnlyList<Core.Models.SalesInvoice.BatchPick> PeelBatchPicks(
            InputDetailGridRow row, decimal splitQuantity)
        {
            // A row without picks is left as it is and the split row gets no picks.
            if (row.BatchPicks == null || row.BatchPicks.Count == 0)
            {
                return null;
            }

            var remainingPicks = new List<Core.Models.SalesInvoice.BatchPick>();
            var splitPicks = new List<Core.Models.SalesInvoice.BatchPick>();
            // This is the split quantity still to be covered, counted down as picks are taken.
            var remaining = splitQuantity;

            // Walk the picks from the end so the original row keeps the leading picks
            // and the split row takes the tail.
            foreach (var pick in row.BatchPicks.Reverse())
            {
                // Once the split is covered, the remaining leading picks stay with the original
                // row. Inserting at index 0 while walking in reverse keeps their original order.
                if (remaining <= 0)
                {
                    remainingPicks.Insert(0, pick);
                    continue;
                }

                // For example, picks [A 5, B 3] split by 4 take B 3 and then A 1. The split row
                // gets [A 1, B 3] and the original row keeps [A 4].
                var take = Math.Min(pick.Quantity, remaining);
                remaining -= take;
                splitPicks.Insert(0, new Core.Models.SalesInvoice.BatchPick(pick.InventoryDetailId, take));

                // A pick that is only partly taken is divided between both rows under the same
                // InventoryDetailId.
                if (pick.Quantity > take)
                {
                    remainingPicks.Insert(0, new Core.Models.SalesInvoice.BatchPick(pick.InventoryDetailId, pick.Quantity - take));
                }
            }

            // Any shortfall drops the row's picks entirely and returns null rather than an empty
            // list.
            if (remaining > 0)
            {
                // The picks don't cover the split quantity; clear them rather than
                // splitting an incomplete set.
                row.BatchPicks = null;
                return null;
            }

            row.BatchPicks = remainingPicks;
            return splitPicks;
        }

        #endregion Split Detail

        #region Salse Detail Helper Methods

        /// <summary>
        /// Checks if a row with the same Item and MeasureUnit already exists.
        /// </summary>
        protected virtual bool IsDetailRowExist(InputDetailGridRow salesDetailRow)
            => FindExistingDetailRow(salesDetailRow) != null;

        /// <summary>
        /// Finds an existing row matching the same Item and MeasureUnit.
        /// </summary>
        protected virtual InputDetailGridRow FindExistingDetailRow(InputDetailGridRow salesDetailRow)
            => SalesDetailRows.FirstOrDefault(sd =>
                sd.Item.Key == salesDetailRow.Item.Key
                && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key);

        /// <summary>
        /// Calculates TotalPrice, NetValue, and NetValueWithoutInvoiceReduction for a row.
        /// </summary>
        protected void CalculateRowTotalPrice(InputDetailGridRow salesDetailRow)
        {
            // TotalPrice comes before the net values because both are derived from it.
            salesDetailRow.TotalPrice = salesDetailRow.Quantity * salesDetailRow.Price;
            CalculateRowNetValue(salesDetailRow);
        }

        /// <summary>
        /// Calculates NetValue and NetValueWithoutInvoiceReduction for a row.
        /// </summary>
        protected void CalculateRowNetValue(InputDetailGridRow salesDetailRow)
        {
            // NetValue subtracts both the row reduction and the row's share of the invoice
            // discount. NetValueWithoutInvoiceReduction subtracts only the row reduction.
            salesDetailRow.NetValue = salesDetailRow.TotalPrice - salesDetailRow.Reduction - salesDetailRow.InvoicePercentageReduction;
            salesDetailRow.NetValueWithoutInvoiceReduction = salesDetailRow.TotalPrice - salesDetailRow.Reduction;
        }

        /// <summary>
        /// Recalculates InvoicePercentageReduction and NetValue on each row based on current TotalValue and InvoiceReduction.
        /// </summary>
        protected void DistributionInvoiceDiscountOnSalesDetailRows()
        {
            foreach (var salesDetailRow in SalesDetailRows)
            {
                salesDetailRow.InvoicePercentageReduction = CalculateItemPercentageFromInvoiceTotalValue(salesDetailRow.TotalPrice);
                CalculateRowNetValue(salesDetailRow);
            }
        }
        /// <summary>
        /// This returns the row's proportional share of InvoiceReduction. For example, TotalValue
        /// 200, a row TotalPrice of 50 and InvoiceReduction 10 give 50 / 200 × 10 = 2.5. The shares
        /// are not rounded, so they add up to InvoiceReduction.
        /// </summary>
        private decimal CalculateItemPercentageFromInvoiceTotalValue(decimal value)
        {
            // When TotalValue is zero, as with no rows or all-zero prices, no share is given,
            // which also avoids a division by zero.
            if (TotalValue > 0)
                return value / TotalValue * InvoiceReduction;

            return 0;
        }

        /// <summary>
        /// Sums TotalPrice across all rows into TotalValue.
        /// </summary>
        protected void CalculateInvoiceTotalValue()
        {
            // Quantity totals are refreshed with every TotalValue recalculation.
            TotalValue = SalesDetailRows.Sum(s => s.TotalPrice);
            CalculateInvoiceQuantityTotals();
        }

        private void CalculateInvoiceQuantityTotals()
        {
            // Rows are counted only when their MeasureUnitName equals one of these exact names;
            // rows in any other unit are left out of both counts.
            TotalPiecesCount = SalesDetailRows.Where(s => s.MeasureUnitName == "قطعة").Sum(s => s.Quantity);
            TotalBoxesCount = SalesDetailRows.Where(s => s.MeasureUnitName == "صندوق").Sum(s => s.Quantity);
        }
        /// <summary>
        /// Sums Reduction across all rows plus InvoiceReduction into TotalReduction.
        /// </summary>
        private void CalculateInvoiceReduction()
        {
            // TotalReduction is the sum of the row reductions plus the invoice-level reduction.
            // The spread shares are not added again.
            TotalReduction = SalesDetailRows.Sum(s => s.Reduction);
            TotalReduction += InvoiceReduction;
        }

        /// <summary>
        /// Sums NetValue across all rows into NetValue.
        /// </summary>
        protected void CalculateInvoiceNetValue()
        {
            NetValue = SalesDetailRows.Sum(s => s.NetValue);
        }

        /// <summary>
        /// Recalculates all invoice totals after the invoice-level reduction (InvoiceReduction) changes.
        /// </summary>
        private void OnInvoiceReductionChange()
        {
            // Row shares must be recomputed before the row NetValues are summed.
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }

        #endregion Salse Detail Methods

        #region Input Details (New Quantity, Price, Reduction, Total Value)

        /// <summary>
        /// Applies async quantity validation and updates the selected row.
        /// Returns false if no row is selected or the new quantity is not positive.
        /// </summary>
        public async Task<bool> OnNewQuantityChange()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return false;
            }
            if (NewQuantity <= 0)
            {
                _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
                return false;
            }

            ItemUnitsModel itemMeasures = SelectedSalesDetail.MeasureUnites.Where(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();

            // The required quantity is expressed in piece units. For example, 3 units of a unit
            // holding 12 pieces need 36 pieces.
            decimal requiredQuantity = NewQuantity * itemMeasures.PiceQuantity;

            // The selected row's own quantity is excluded because it is being replaced by
            // NewQuantity. Only the other rows of the same item reduce availability.
            decimal alreadyTotalquantity = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
            decimal totalQuantity = _selectedInvDetailAvailableQuantity;
            totalQuantity -= alreadyTotalquantity;

            // When stock is short, the row is left unchanged and NewQuantity falls back to the
            // row's quantity. The method still returns true.
            if (!await CheckRequiredQuantityIsAvailableOnNewQuantityChange(requiredQuantity, totalQuantity))
            {
                CheckCanChangeInventory();
                NewQuantity = SelectedSalesDetail != null ? SelectedSalesDetail.Quantity : 1;
                return true;
            }

            SelectedSalesDetail.Quantity = NewQuantity;

            CalculateRowTotalPrice(SelectedSalesDetail);
            CalculateInvoiceTotalValue();
            // The discount is redistributed because the changed row's TotalPrice shifted every
            // row's share.
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceNetValue();
            CheckCanChangeInventory();
            return true;
        }

        /// <summary>
        /// Applies the new price to the selected row and recalculates.
        /// </summary>
        public void OnNewPriceChange()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            // A price of zero is allowed here, unlike the split price, which must be greater than
            // zero.
            if (NewPrice < 0)
            {
                _services.DisplayMessage(Messages.PriceShouldBeZeroOrMore);
                return;
            }

            SelectedSalesDetail.Price = NewPrice;
            CalculateRowTotalPrice(SelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceNetValue();
        }

        /// <summary>
        /// Applies the new reduction to the selected row and recalculates.
        /// </summary>
        public void OnNewReductionChange()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            if (NewReduction < 0)
            {
                _services.DisplayMessage(Messages.DiscountShouldBeZeroOrMore);
                return;
            }
            SelectedSalesDetail.Reduction = NewReduction;
            // A row reduction does not change TotalPrice or TotalValue, so the invoice discount
            // shares stay as they are.
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }
        public void OnTotalValueChange()
        {
        }

        #endregion Input Details

        #region Sales Detail Row Management

        /// <summary>
        /// Converts the selected sales detail row to a different measure unit (e.g., piece → box).
        /// </summary>
        public void ChangeSelectedSalesDetailMeasureUnite()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            // This needs at least two units. The row switches to the first unit that differs from
            // its current one.
            if (SelectedSalesDetail.MeasureUnites.Count() > 1)
            {
                ItemUnitsModel itemMeasures = SelectedSalesDetail.MeasureUnites.Where(m => m.Id != SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();

                // The row keeps its numeric quantity and is rechecked in piece units of the target
                // unit.
                decimal requiredQuantity = SelectedSalesDetail.Quantity * itemMeasures.PiceQuantity;
                decimal alreadyTotalquantity = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
                decimal totalQuantity = _selectedInvDetailAvailableQuantity;
                totalQuantity -= alreadyTotalquantity;

                if (!CheckRequiredQuantityIsAvailable(requiredQuantity, totalQuantity, Messages.RequiredQuantityGreatherThanAvailable, SelectedSalesDetail.Item.Value))
                    return;

                SelectedSalesDetail.MeasureUnit = new Core.Shared.KeyValuePair()
                {
                    Key = itemMeasures.Id,
                    Value = itemMeasures.Name
                };

                SelectedSalesDetail.QuantityMeasureUnit = itemMeasures.PiceQuantity;

                // The row takes the target unit's sale price through CommissionHelper, rounded to 3
                // decimals. OnNewPriceChange below applies it and recalculates all totals.
                NewPrice = Math.Round(Helpers.CommissionHelper.CalculateSalePrice(SelectedTargetAccount, itemMeasures.Price, itemMeasures), 3);

                if (itemMeasures.PiceQuantity > 1)
                {
                    // A unit holding more than one piece only takes whole counts, so 2.5 becomes
                    // 2.
                    SelectedSalesDetail.Quantity = Math.Floor(SelectedSalesDetail.Quantity);
                    NewQuantity = SelectedSalesDetail.Quantity;
                }

                SetVisibiltyEditQuantity();
                OnNewPriceChange();
            }
        }

        /// <summary>
        /// Removes the selected sales detail row and adjusts the selection and totals.
        /// </summary>
        public async Task RemoveSalesDetailRowAsync()
        {
            if (SelectedSalesDetail == null)
            {
                OnRemoveSalesDetailRowComplete();
                return;
            }

            // The index is taken before removal so that the previous row can be selected
            // afterwards.
            var salesItemIndex = SalesDetailRows.IndexOf(SelectedSalesDetail);

            // The removed row is recorded in _removedInvoiceDetails; ClearEditeLists empties that
            // list.
            _removedInvoiceDetails.Add(SelectedSalesDetail.ToEditModel());

            SalesDetailRows.Remove(SelectedSalesDetail);
            if (salesItemIndex != 0)
            {
                SelectedSalesDetail = SalesDetailRows[salesItemIndex - 1];
            }
            else
            {
                // Removing the first row selects the new first row, or null when the list is now
                // empty.
                SelectedSalesDetail = SalesDetailRows.FirstOrDefault();
            }
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
            OnRemoveSalesDetailRowComplete();
            CheckCanChangeInventory();
            await FillSerialNumberAsync();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Adds a new sales detail row for a selected item.
        /// </summary>
        public async Task AddSalesDetailRowAsync(InputDetailGridRow newSelectedSalesDetail)
        {
            // Attach batch picks from the selected inventory to the new row.
            await BatchSelectionDialog.TryAttachBatchPicksAsync(
                _services, SelectedInventory.Id, newSelectedSalesDetail, newSelectedSalesDetail.Quantity, null);

            // Batch picks are attached for the row's quantity before the row joins the list and
            // the totals.
            SalesDetailRows.Add(newSelectedSalesDetail);
            // Calculate row totals
            CalculateRowTotalPrice(newSelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(newSelectedSalesDetail);
            CalculateInvoiceNetValue();
            SelectedSalesDetail = newSelectedSalesDetail;

            await FillSerialNumberAsync();

            await AutoDraftAsync();
        }

        /// <summary>
        /// Adds a quantity to an existing sales detail row (item already exists with same measure unit).
        /// </summary>
        public async Task AddExistSalesDetailRowAsync(InputDetailGridRow salesDetailRow)
        {
            // A row with the same Item and MeasureUnit is expected to exist; a null result would
            // throw on the next line.
            var existEditModel = FindExistingDetailRow(salesDetailRow);

            // The existing row keeps its own price and reduction; only the quantity grows.
            existEditModel.Quantity += salesDetailRow.Quantity;
            CalculateRowTotalPrice(existEditModel);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(existEditModel);
            CalculateInvoiceNetValue();
            SelectedSalesDetail = existEditModel;

            await AutoDraftAsync();
        }


        /// <summary>
        /// Moves focus to the previous or next sales detail row.
        /// </summary>
        public void ChangeSelectedSalesItem(bool moveUp)
        {
            if (SelectedSalesDetail != null)
            {
                int salesItemIndex = SalesDetailRows.IndexOf(SelectedSalesDetail);

                if (moveUp)
                {
                    // At the first row, moving up leaves the selection unchanged.
                    if (salesItemIndex != 0)
                    {
                        SelectedSalesDetail = SalesDetailRows[salesItemIndex - 1];
                    }
                }
                else
                {
                    int lastIndex = SalesDetailRows.Count - 1;

                    // At the last row, moving down leaves the selection unchanged.
                    if (salesItemIndex != lastIndex)
                    {
                        SelectedSalesDetail = SalesDetailRows[salesItemIndex + 1];
                    }
                }
                OnSearchSelectedItemChange?.Invoke(this, null);
            }
            OnSelectAndFoucsItemCmb();
        }

        /// <summary>
        /// Moves focus to the previous or next item row.
        /// </summary>
        public void ChangeSelectedItem(bool moveUp)
        {
            if (SelectedItem != null)
            {
                int salesItemIndex = ItemRows.IndexOf(SelectedItem);

                if (moveUp)
                {
                    if (salesItemIndex != 0)
                    {
                        SelectedItem = ItemRows[salesItemIndex - 1];
                    }
                }
                else
                {
                    int lastIndex = ItemRows.Count - 1;

                    if (salesItemIndex != lastIndex)
                    {
                        SelectedItem = ItemRows[salesItemIndex + 1];
                    }
                }
                OnSearchSelectedItemChange?.Invoke(this, null);
            }
            OnSelectAndFoucsItemCmb();
        }

        #endregion Sales Detail Row Management

        #region Cleanup & Helpers

        /// <summary>
        /// Sets PaidValue and IsPaidValueEnable based on payment type selection.
        /// </summary>
        private void HandelPaidValue()
        {
            // For credit sales the paid value is entered by hand, starting at 0. Any other type
            // pays the full NetValue.
            if (SelectedType == PaymentType.Delayed)
            {
                IsPaidValueEnable = true;
                PaidValue = 0;
            }
            else
            {
                IsPaidValueEnable = false;
                PaidValue = NetValue;
            }
        }

        /// <summary>
        /// Asynchronously clears item rows, barcode, and search state.
        /// </summary>
        private async Task ClearItemRowsAsync()
        {
            ItemBarcode = string.Empty;
            ItemRows.Clear();
            NewPrice = 0;
            SelectedItem = null;
            IsListBoxVisible = false;
            SearchItemName = string.Empty;
            CanDisplayItems = false;
            InsertQuantity = 1;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Clears selected item measure units and resets insert quantity.
        /// </summary>
        private void ClearItemMeasureUnitAndQuantity()
        {
            ItemMeasureUnits.Clear();
            InsertQuantity = 1;
        }

        /// <summary>
        /// Clears all sales invoice data to start a new invoice.
        /// </summary>
        private async Task ClearAsync()
        {
            // Each new invoice gets a fresh idempotency id.
            IdempotentId = Guid.NewGuid();

            _originalReminder = 0;
            _originalReminderAccountId = Guid.Empty;
            Date = DateTime.Now;
            Note = string.Empty;
            InvoiceReduction = 0;
            ItemBarcode = null;
            SalesDetailRows.Clear();
            // This runs after the rows are cleared, so a new invoice can pick its inventory again.
            CheckCanChangeInventory();
            TotalValue = 0;
            TotalReduction = 0;
            NetValue = 0;
            TotalPiecesCount = 0;
            TotalBoxesCount = 0;
            ClearEditeLists();
            MultiPayments.Clear();
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        #endregion Cleanup & Helpers

        #region Disput
        /// <summary>
        /// Resets item quantity fields to their default values.
        /// </summary>
        private async Task ClearItemQuantity()
        {
            _searchItemAvailableQuantity = 0;
            _selectedInvDetailAvailableQuantity = 0;
            PiceAvailableQuantity = 0;
            BoxAvailableQuantity = 0;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Clears the list of invoice details slated for deletion.
        /// </summary>
        private void ClearEditeLists()
        {
            _removedInvoiceDetails.Clear();
        }


        /// <summary>
        /// Determines if the inventory can be changed based on edit/new mode and row count.
        /// </summary>
        private void CheckCanChangeInventory()
        {
            // An edited or already saved invoice never changes inventory. A new one can change it
            // only while it has no rows.
            if (IsEditProcess || _salesInvoceId != Guid.Empty)
            {
                CanChangeInventory = false;
                return;
            }

            if (SalesDetailRows.Count == 0)
            {
                CanChangeInventory = true;
                return;
            }

            CanChangeInventory = false;
        }

        /// <summary>
        /// Gets total quantity (in piece units) of an item already present in sales detail rows.
        /// </summary>
        private decimal TryGetExistItemQuantity(Guid itemId)
        {
            decimal totalQuantity = 0;

            foreach (var item in SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList())
            {
                // If the row's unit is not found, PiceQuantity is 0 and the row adds nothing to
                // the total.
                decimal measureUnitQuantity = item.MeasureUnites.Where(mu => mu.Id == item.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                decimal currentQuantity = item.Quantity * measureUnitQuantity;

                totalQuantity += currentQuantity;
            }
            return totalQuantity;
        }


        /// <summary>
        /// Gets total quantity excluding the currently selected row's quantity (used during quantity updates).
        /// </summary>
        private decimal TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(Guid itemId)
        {
            decimal measureUnitQuantitySelectedRow = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
            decimal selctedRowQuantity = SelectedSalesDetail.Quantity * measureUnitQuantitySelectedRow;

            decimal totalQuantity = 0;

            foreach (var item in SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList())
            {
                decimal measureUnitQuantity = item.MeasureUnites.Where(mu => mu.Id == item.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
                decimal currentQuantity = item.Quantity * measureUnitQuantity;

                totalQuantity += currentQuantity;
            }
            // The selected row's piece quantity is taken off, leaving only the other rows of the
            // item.
            return totalQuantity - selctedRowQuantity;
        }

        /// <summary>
        /// Displays an error message and focuses the item selector if availability is insufficient.
        /// </summary>
        private bool CheckRequiredQuantityIsAvailable(decimal requiredQuantity, decimal availableQuantity, string message, string productName)
        {
            if (availableQuantity < requiredQuantity)
            {
                _services.DisplayMessage(string.Format(message, productName));
                OnSelectAndFoucsItemCmb();
                return false;
            }
            return true;
        }

        /// <summary>
        /// If availability is insufficient and not in edit mode, fetches same-group items and focuses the item selector.
        /// </summary>
        private async Task<bool> CheckRequiredQuantityIsAvailableOnNewQuantityChange(decimal requiredQuantity, decimal availableQuantity)
        {
            // In edit mode, quantity changes skip the availability check.
            if (availableQuantity >= requiredQuantity || IsEditProcess)
                return true;

            await GetAllItemsInGroupOnChangeQuantityAsync();
            OnSelectAndFoucsItemCmb();
            return false;
        }

        /// <summary>
        /// Triggers notify-row color display if the selected row has IsAlertInSale enabled.
        /// </summary>
        private void DisplayNotifyRow()
        {
            if (SelectedSalesDetail != null && SelectedSalesDetail.IsAlertInSale)
            {
                SelectedSalesDetail.SetNotifyRowColor();
            }
            OnSelectAndFoucsItemCmb();
        }


        #endregion Disput
    }
}
