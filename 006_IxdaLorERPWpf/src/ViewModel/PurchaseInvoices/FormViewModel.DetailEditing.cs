/*
 * Edits the purchase invoice's detail grid and expense list, and loads an item by id into the
 * entry fields. Detail rows can be added, split, replaced, removed or edited in
 * PurchaseInvoiceDetailsRows. Most of these changes then run a chain of recalculation methods over
 * that collection: price totals, expenses, exchange rate, reductions and grand totals. Rows taken
 * out of the grid may be kept in PurchaseInvoiceRemoveddetails. On a saved, certified invoice, a
 * newly added row is also sent to the service, and it is removed from the grid again if the
 * service rejects it. The item lookups fill CurrentItem, ItemSelectedRow and MeasureUnitRows, then
 * await _priceLoadInFlight before reporting success.
 */
using System.Collections.Generic;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

public partial class FormViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// A result of true means the row stays in the grid. False means the rollback has already
    /// removed it, so the row must be in PurchaseInvoiceDetailsRows before this is called.
    /// </summary>
    private async Task<bool> TryAddDetailThroughBusinessAsync(PurchaseInvoiceDetailsRow row)
    {
        // The service is only called for a row with no detail id on a saved, certified invoice. In
        // every other case the row is accepted as it is.
        if (Id == default || !Certified || row.PurchaseInvoiceDetailsId != Guid.Empty)
            return true;

        try
        {
            using var cxsApp = await _erpServices.InitializeAsync();
            // The response Model is the new detail id. Storing it on the row makes any later call
            // for the same row return early at the guard.
            var Responce = await cxsApp.PurchaseInvoice.AddDetailLineForCertifiedInvoiceAsync(Id, row.ToModelInvoce());
            if (!Responce.IsValid)
            {
                _erpServices.DisplayMessage(Responce);
                // A rejected add is undone in the grid, so the view never shows a line the service
                // refused.
                await RollbackAddedDetailUiStateAsync(row);
                return false;
            }

            row.PurchaseInvoiceDetailsId = Responce.Model;
            return true;
        }
        catch (Exception e)
        {
            _erpServices.LogError("PurchaseInvoice / AddDetailLineForCertifiedInvoiceAsync ", row, e);
            // A failure is treated like a rejection: it is logged and the row is rolled back.
            await RollbackAddedDetailUiStateAsync(row);
            return false;
        }
    }

    /// <summary>
    /// Removes the row, selects the last remaining row, and reruns the full recalculation chain.
    /// SetSelectedRow then reselects the last row and raises OnItemAdded, and the serial numbers
    /// are refreshed.
    /// </summary>
    private async Task RollbackAddedDetailUiStateAsync(PurchaseInvoiceDetailsRow row)
    {
        PurchaseInvoiceDetailsRows.Remove(row);
        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();

        TotelPriceCalculation();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        TotelItemReductionCalculation();
        Calculation();
        TotelCalculation();
        SetSelectedRow();
        await FillSerialNumberAsync();
    }

    public RelayCommand SplitDetailCommand { get; }

    public decimal SplitQuantity
    {
        get { return _splitQuantity; }
        set { _splitQuantity = value; OnPropertyChange(this, "SplitQuantity"); }
    }

    public decimal SplitPrice
    {
        get { return _splitPrice; }
        set { _splitPrice = value; OnPropertyChange(this, "SplitPrice"); }
    }

    /// <summary>
    /// Runs before the split input is shown and returns false when no row is selected. Quantity
    /// starts at zero and the price at the row's price, so the split is rejected until the user
    /// enters a quantity and changes the price.
    /// </summary>
    public bool PrepareSplit()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectRowToSplit);
            return false;
        }

        SplitQuantity = decimal.Zero;
        SplitPrice = PurchaseInvoiceSelectedRow.Price;
        return true;
    }

    /// <summary>
    /// Moves part of the selected row's quantity into a new row with a different price. Any failed
    /// check shows a message and leaves the grid unchanged.
    /// </summary>
    private async Task SplitSelectedDetailAsync()
    {
        await Task.CompletedTask;
        var row = PurchaseInvoiceSelectedRow;
        if (row == null)
        {
            _erpServices.DisplayMessage(Messages.SelectRowToSplit);
            return;
        }

        // The split quantity must lie strictly between zero and the row's quantity, so both rows
        // keep a positive quantity. For example, a row of 10 accepts a split of 1 up to 9.99.
        if (SplitQuantity <= decimal.Zero || SplitQuantity >= row.Quantity)
        {
            _erpServices.DisplayMessage(Messages.SplitQuantityMustBeLessThanRow);
            return;
        }

        if (SplitPrice <= decimal.Zero)
        {
            _erpServices.DisplayMessage(Messages.SplitPriceMustBeGreaterThanZero);
            return;
        }

        if (SplitPrice == row.Price)
        {
            _erpServices.DisplayMessage(Messages.SplitPriceMustDifferFromRow);
            return;
        }

        // Reduction and expenses are shared out by quantity. Splitting 4 out of 10 with reduction
        // 25 and expenses 12 gives a ratio of 0.4, so the new row takes 10.000 and 4.800. The
        // original keeps 15 and 7.2. Only the split part is rounded and the rest is found by
        // subtraction, so the two rows always add up to the old amounts.
        var ratio = SplitQuantity / row.Quantity;
        var splitReduction = decimal.Round(row.Reduction * ratio, 3);
        var splitExpenses = decimal.Round(row.Expenses * ratio, 3);

        // The new row copies item, units, expiry, locker, barcode and the sale prices. It takes
        // the split price as both Price and PriceLiby, and it starts with no single-item
        // reduction.
        var newRow = new PurchaseInvoiceDetailsRow
        {
            Item = row.Item,
            MeasureUnit = row.MeasureUnit,
            MeasureUnits = row.MeasureUnits,
            IsTwoMeasureUnit = row.IsTwoMeasureUnit,
            QuantityOfBox = row.QuantityOfBox,
            ExpiryDate = row.ExpiryDate,
            LockerId = row.LockerId,
            Barcode = row.Barcode,
            Quantity = SplitQuantity,
            Price = SplitPrice,
            PriceLiby = SplitPrice,
            Expenses = splitExpenses,
            Reduction = splitReduction,
            TotelSingelReduction = decimal.Zero,
            PiceSalePrice = row.PiceSalePrice,
            BoxSalePrice = row.BoxSalePrice,
            SecondPiceSalePrice = row.SecondPiceSalePrice,
            SecondBoxSalePrice = row.SecondBoxSalePrice,
            ThirdPiceSalePrice = row.ThirdPiceSalePrice,
            ThirdBoxSalePrice = row.ThirdBoxSalePrice,
            TotallItemPrice = SplitQuantity * SplitPrice,
            TotallItemPriceLiby = SplitQuantity * SplitPrice,
            TimeAdd = DateTime.Now
        };

        row.Reduction -= splitReduction;
        row.Expenses -= splitExpenses;
        row.Quantity -= SplitQuantity;
        // The original row's totals are rebuilt from its reduced quantity and its unchanged
        // prices.
        row.TotallItemPrice = row.Quantity * row.Price;
        row.TotallItemPriceLiby = row.Quantity * row.PriceLiby;

        // The new row goes right after the original so the two pieces stay next to each other.
        PurchaseInvoiceDetailsRows.Insert(PurchaseInvoiceDetailsRows.IndexOf(row) + 1, newRow);

        RemoveReductionAndExpenses();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        Calculation();
        TotelCalculation();
        // The new row is selected, then subscribers are told the split succeeded.
        PurchaseInvoiceSelectedRow = newRow;
        SuccessSplitDetail.Invoke();
    }

    /// <summary>
    /// Two rows match when item key and measure unit key are equal and the expiry dates fall on the
    /// same calendar day. Times of day are ignored, two missing expiries match, and one missing
    /// with one set do not. The method is virtual, so a derived form can change the rule.
    /// </summary>
    protected virtual bool IsSameDetailRow(PurchaseInvoiceDetailsRow existing, PurchaseInvoiceDetailsRow candidate)
    {
        if (existing.Item.Key != candidate.Item.Key || existing.MeasureUnit.Key != candidate.MeasureUnit.Key)
        {
            return false;
        }

        var existingExpiry = existing.ExpiryDate?.Date;
        var candidateExpiry = candidate.ExpiryDate?.Date;
        return existingExpiry.HasValue == candidateExpiry.HasValue
            && (!existingExpiry.HasValue || existingExpiry.Value == candidateExpiry!.Value);
    }

    /// <summary>
    /// Adds a row in place of any matching row. If a match is in the grid but not yet in the
    /// removed list, that match moves to the removed list. If a match is already in the removed
    /// list, the grid copy is simply dropped. The new row is always added at the end, followed by
    /// the full recalculation and clearing of the entry fields.
    /// </summary>
    private async void ReplaceExisestItemAsync(PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow)
    {
        await Task.CompletedTask;
        var existItem = PurchaseInvoiceDetailsRows.FirstOrDefault(i => IsSameDetailRow(i, NewPurchaseInvoiceDetailsRow));
        var removedSameItem = PurchaseInvoiceRemoveddetails.FirstOrDefault(i => IsSameDetailRow(i, NewPurchaseInvoiceDetailsRow));
        if (existItem != null && removedSameItem == null)
        {
            PurchaseInvoiceDetailsRows.Remove(existItem);
            PurchaseInvoiceRemoveddetails.Add(existItem);
        }
        else if (removedSameItem != null)
        {
            PurchaseInvoiceDetailsRows.Remove(existItem);
        }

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
        SetSelectedRow();
        await FillSerialNumberAsync();
    }

    /// <summary>
    /// Selects the last row, or null when the grid is empty, and raises OnItemAdded with no event
    /// data so the view can react after a list change.
    /// </summary>
    public void SetSelectedRow()
    {
        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();
        OnItemAdded(this, null);
    }

    /// <summary>
    /// Removes the selected row after the user confirms it. If the user declines, the last row is
    /// reselected instead.
    /// </summary>
    public async Task RemoveItemFromListAsync()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (!_erpServices.Confirm(Messages.RemoveItemInList))
        {
            SetSelectedRow();
            return;
        }

        // Only rows that already carry a detail id go to the removed list. New, unsaved rows are
        // just dropped.
        if (PurchaseInvoiceSelectedRow.PurchaseInvoiceDetailsId != Guid.Empty)
            PurchaseInvoiceRemoveddetails.Add(PurchaseInvoiceSelectedRow);

        PurchaseInvoiceDetailsRows.Remove(PurchaseInvoiceSelectedRow);
        // An empty grid leaves the selection alone here; SetSelectedRow below sets it to null
        // anyway.
        if (PurchaseInvoiceDetailsRows.Count > 0)
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();

        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        RemoveReductionAndExpenses();
        Calculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
        SetSelectedRow();
        await FillSerialNumberAsync();
    }

    /// <summary>
    /// The row's value comes off TotelExchangeExpenses before the row is removed, so the total
    /// keeps matching the remaining expense rows.
    /// </summary>
    public async Task RemoveExpense()
    {
        if (PurchaseExpenseSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectExpense);
            return;
        }

        if (!_erpServices.Confirm(Messages.RemoveExpenseList))
            return;

        TotelExchangeExpenses -= PurchaseExpenseSelectedRow.Value;
        PurchaseExpenseGridRows.Remove(PurchaseExpenseSelectedRow);
        await ClearNewPurchaseExpenseAsync();
    }

    /// <summary>
    /// Copies the form's ExpiryDate onto the selected row. No recalculation is run.
    /// </summary>
    public async Task ChangeExpiryDateAsync()
    {
        if (PurchaseInvoiceSelectedRow == null)
            return;

        PurchaseInvoiceSelectedRow.ExpiryDate = ExpiryDate;
        await Task.CompletedTask;
    }

    /// <summary>
    /// Copies the piece and box sale prices from the edit fields onto the selected row.
    /// </summary>
    public async Task ChangePiceEditAsync()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectItem);
            return;
        }

        PurchaseInvoiceSelectedRow.PiceSalePrice = PiceSaleEditPrice;
        PurchaseInvoiceSelectedRow.BoxSalePrice = BoxSaleEditPrice;
        await Task.CompletedTask;
    }

    public async Task ChangeMeasureUnitEdit()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectItem);
            return;
        }

        // The unit and box price change only when a unit is picked in the edit list. Otherwise the
        // row is left as it is.
        if (MeasureUnitEditSelectedRow != null)
        {
            PurchaseInvoiceSelectedRow.MeasureUnit = MeasureUnitEditSelectedRow.MeasureUnit;
            PurchaseInvoiceSelectedRow.BoxSalePrice = BoxSaleEditPrice;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Zero is allowed as a price but a negative one is not. IsEditPrice tells the view whether the
    /// edit was applied.
    /// </summary>
    public async Task ChangeItemPrice()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (EditPrice < decimal.Zero)
        {
            _erpServices.DisplayMessage(Messages.EditPriceMostBeMoreThanZero);
            IsEditPrice = false;
            return;
        }

        PurchaseInvoiceSelectedRow.Price = EditPrice;

        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        RemoveReductionAndExpenses();
        Calculation();
        TotelCalculation();
        IsEditPrice = true;
    }

    /// <summary>
    /// The quantity must be above zero. IsEditQuantity reports the outcome the same way as in the
    /// price edit.
    /// </summary>
    public async Task ChangeItemQuantity()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (EditQuantity <= decimal.Zero)
        {
            _erpServices.DisplayMessage(Messages.EditQuantityMostBeMoreThanZero);
            IsEditQuantity = false;
            return;
        }

        PurchaseInvoiceSelectedRow.Quantity = EditQuantity;

        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        RemoveReductionAndExpenses();
        Calculation();
        TotelCalculation();
        IsEditQuantity = true;
    }

    public async Task AddExpenseToList()
    {
        if (ExpenseCurrencieSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectCurrencies);
            return;
        }

        if (ExpenseSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectExpense);
            return;
        }

        // The entered value is turned into the base currency by multiplying by the chosen
        // currency's rate. For example, 100 at a rate of 4.5 is stored as 450.
        PurchaseExpenseGridRow NewPurchaseExpenseGridRow = new()
        {
            Value = Value * ExpenseCurrencieSelectedRow.ExchangeRate,
            Expense = ExpenseSelectedRow
        };

        if (!await _validation.IsCorrectAsync(NewPurchaseExpenseGridRow))
        {
            _erpServices.DisplayMessage(_validation.Response);
            return;
        }

        // Only one row is kept per expense key. A duplicate asks to replace the old row, and
        // declining leaves the list and total unchanged.
        foreach (var existItem in PurchaseExpenseGridRows)
        {
            if (existItem.Expense.Key == NewPurchaseExpenseGridRow.Expense.Key)
            {
                if (!_erpServices.Confirm(Messages.ReplaceExpenseInList))
                    return;

                TotelExchangeExpenses -= existItem.Value;
                PurchaseExpenseGridRows.Remove(existItem);

                PurchaseExpenseGridRows.Add(NewPurchaseExpenseGridRow);
                TotelExchangeExpenses += NewPurchaseExpenseGridRow.Value;
                await ClearNewPurchaseExpenseAsync();

                // Returning right after changing the collection keeps the foreach from moving on
                // over a modified collection.
                return;
            }
        }

        PurchaseExpenseGridRows.Add(NewPurchaseExpenseGridRow);
        TotelExchangeExpenses += NewPurchaseExpenseGridRow.Value;
        await ClearNewPurchaseExpenseAsync();
    }

    /// <summary>
    /// Stores NotSetNewPrice first. When GenerateBarcode is set, the lookup is skipped once and the
    /// flag is cleared.
    /// </summary>
    public async Task<bool> GetItemByIdAsync(bool notSetNewPrice)
    {
        NotSetNewPrice = notSetNewPrice;
        if (GenerateBarcode == true)
        {
            GenerateBarcode = false;
            return true;
        }

        try
        {
            Response<IEnumerable<MeasureUnitWQuntityModelCostom>> ModelResponce;
            using (var App = await _erpServices.InitializeAsync())
            {
                ModelResponce = await App.PurchaseInvoice.GetItemByIdAsync(ItemId);
            }

            // An invalid response or no matches gives false and leaves the entry fields as they
            // were.
            if (!ModelResponce.IsValid)
                return false;

            if (ModelResponce.Model.Count() < 1)
                return false;

            if (ModelResponce.Model.Count() == 1)
            {
                CurrentItem = ModelResponce.Model.FirstOrDefault().Item.Value;
                ItemSelectedRow = ModelResponce.Model.FirstOrDefault();
                MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit.Select(i => i.MeasureUnit));
                if (MeasureUnitRows.Count() > 1)
                {
                    // With several units, the first unit with a per-unit Quantity above 1 is
                    // chosen, and it is null if none has one. The tab order is set to match one or
                    // two units.
                    MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.MeasureUnit).FirstOrDefault();
                    IsTwoMeasureUnit = true;
                    OrderTabIndex(true);
                }
                else
                {
                    MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                    IsTwoMeasureUnit = false;
                    OrderTabIndex(false);
                }

                // Waits for the pending task in _priceLoadInFlight, so the caller sees loaded
                // prices when true comes back.
                await _priceLoadInFlight;
                return true;
            }
            else if (ModelResponce.Model.Count() > 1)
            {
                ItemSearch.Invalidate();
                ItemRows.Replace(ModelResponce.Model);
                OpenItemsSameBarcodeView.Invoke(this, ItemsSameBarcodeExtention.ConverMeasureUnitWQuntityModelCostomToKeyValuePair(ModelResponce.Model));
                return true;
            }

            return true;
        }
        catch (Exception e)
        {
            _erpServices.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, e);
            return false;
        }
    }

    /// <summary>
    /// Works the same way as GetItemByIdAsync but uses the product lookup. With several matches it
    /// keeps all of them in ItemSelectedRows and loads the first, instead of opening a picker.
    /// </summary>
    public async Task<bool> GetProductByIdAsync(bool notSetNewPrice)
    {
        NotSetNewPrice = notSetNewPrice;
        if (GenerateBarcode == true)
        {
            GenerateBarcode = false;
            return true;
        }

        try
        {
            Response<IEnumerable<MeasureUnitWQuntityModelCostom>> ModelResponce;
            using (var App = await _erpServices.InitializeAsync())
            {
                ModelResponce = await App.PurchaseInvoice.GetProductByIdAsync(ItemId);
            }

            if (!ModelResponce.IsValid)
                return false;

            if (ModelResponce.Model.Count() < 1)
                return false;

            // The first match supplies CurrentItem, ItemSelectedRow and the unit list used below.
            CurrentItem = ModelResponce.Model.FirstOrDefault().Item.Value;
            ItemSelectedRows = ModelResponce.Model.ToList();
            ItemSelectedRow = ModelResponce.Model.FirstOrDefault();
            MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit.Select(i => i.MeasureUnit));
            if (MeasureUnitRows.Count() > 1)
            {
                MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.MeasureUnit).FirstOrDefault();
                IsTwoMeasureUnit = true;
                OrderTabIndex(true);
            }
            else
            {
                MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                IsTwoMeasureUnit = false;
                OrderTabIndex(false);
            }

            await _priceLoadInFlight;
            return true;
        }
        catch (Exception e)
        {
            _erpServices.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, e);
            return false;
        }
    }

}
