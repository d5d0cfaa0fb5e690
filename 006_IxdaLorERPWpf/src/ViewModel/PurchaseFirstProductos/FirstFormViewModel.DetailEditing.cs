/*
 * Keeps the purchase invoice's detail rows, expense rows and running totals consistent as the user
 * adds, replaces, edits and removes them. Each change first adjusts the collections, then reruns
 * the same chain of total, exchange-rate and reduction calculations, and then resets the entry
 * fields and selection. Detail rows that are taken off the grid can be kept in
 * PurchaseInvoiceRemoveddetails, and re-adding a matching row takes it back off that list. While
 * the invoice is not certified, adding a row also saves it as uncertified, creating it when Id is
 * empty and editing it otherwise. GetItemByIdAsync loads an item by ItemId and either selects it
 * with its measure units or asks the view to let the user pick among several matches.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;

public partial class FirstFormViewModel : NotifyPropertyChanged
{
    #region Properties


    #endregion Properties

    #region Methods

    /// <summary>
    /// Appends a row, recalculates every total, clears the entry fields and, for an uncertified
    /// invoice, saves it.
    /// </summary>
    public async Task AddItemToListAsync(PurchaseInvoiceDetailsRow newPurchaseInvoiceDetailsRow)
    {
        PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow = newPurchaseInvoiceDetailsRow;
        // Treats a second row with the same item and measure unit, added less than 2 seconds after
        // an existing one, as a repeated entry and ignores it. For example, rows stamped at 10.5 s
        // and 11.9 s differ by 1.4 s, so the second is dropped. A negative difference also passes
        // the test.
        if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key
                                                                 && (NewPurchaseInvoiceDetailsRow.TimeAdd - p.TimeAdd).TotalSeconds < 2))
        {
            return;
        }

        RemoveReductionAndExpenses();
        // If this row was removed earlier (same item, unit and details id), take it off the
        // removal list so it is not treated as deleted.
        var removedItemRow = PurchaseInvoiceRemoveddetails.Where(i => i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                            i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key && 
                                            i.PurchaseInvoiceDetailsId == NewPurchaseInvoiceDetailsRow.PurchaseInvoiceDetailsId).FirstOrDefault();
      PurchaseInvoiceRemoveddetails.Remove(removedItemRow);
        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);

        // SetSelectedRow below selects the last row again, which is this new row once it has been
        // appended.
        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

        TotelPriceCalculation();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        TotelItemReductionCalculation();
        Calculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
        SetSelectedRow();
        await FillSerialNumberAsync();

        // Certified invoices are not saved here. Otherwise a new invoice (empty Id) is created and
        // an existing one is edited.
        if (Id == Guid.Empty && !Certified)
        {
            await CreateUncertifiedAsync();
        }
        else if (Id != Guid.Empty && !Certified)
        {
            await EditUncertifiedAsync();
        }
    }

    /// <summary>
    /// Same steps as AddItemToListAsync, except that ClearNewPurchaseInvoiceDetailsAsync is not
    /// called, so the entry fields keep their values.
    /// </summary>
    public async Task AddProductToListAsync(PurchaseInvoiceDetailsRow newPurchaseInvoiceDetailsRow)
    {
        PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow = newPurchaseInvoiceDetailsRow;
        if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key
                                                                 && (NewPurchaseInvoiceDetailsRow.TimeAdd - p.TimeAdd).TotalSeconds < 2))
        {
            return;
        }

        RemoveReductionAndExpenses();
        var removedItemRow = PurchaseInvoiceRemoveddetails.Where(i => i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                    i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key &&
                                    i.PurchaseInvoiceDetailsId == NewPurchaseInvoiceDetailsRow.PurchaseInvoiceDetailsId).FirstOrDefault();
        PurchaseInvoiceRemoveddetails.Remove(removedItemRow);
        PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);

        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);

        TotelPriceCalculation();
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        TotelItemReductionCalculation();
        Calculation();
        TotelCalculation();
        SetSelectedRow();
        await FillSerialNumberAsync();
        if (Id == Guid.Empty && !Certified)
        {
          await  CreateUncertifiedAsync();
        }
        else if (Id != Guid.Empty && !Certified)
        {
            await EditUncertifiedAsync();
        }
    }

    /// <summary>
    /// Swaps the row for the same item and measure unit with the new one and reruns the
    /// calculations.
    /// </summary>
    private async void ReplaceExisestItemAsync(PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow)
    {
        await Task.CompletedTask;
        var old = PurchaseInvoiceDetailsRows.Where(i => i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                       i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key).FirstOrDefault();

        // Subtracts the old row's price times quantity, so the replaced row no longer counts
        // toward the purchase total.
        TotelPurchasePrice -= old.Price * old.Quantity;
        var removedItemRow = PurchaseInvoiceRemoveddetails.Where(i => i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                       i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key).FirstOrDefault();
        // The old row goes onto the removal list only if no row for this item and unit is already
        // there. If one is, the old row is simply dropped from the grid.
        if (old != null && removedItemRow == null)
        {
            PurchaseInvoiceDetailsRows.Remove(old);
            PurchaseInvoiceRemoveddetails.Add(old);
        }
        else if (removedItemRow != null)
        {
            PurchaseInvoiceDetailsRows.Remove(old);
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
    /// Selects the last row and raises OnItemAdded with null event data, so the view can react to
    /// the list change.
    /// </summary>
    public void SetSelectedRow()
    {
        PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();
        OnItemAdded.Invoke(this, null);
    }

    /// <summary>
    /// Deletes the selected detail row after the user confirms it, and keeps the totals in step.
    /// </summary>
    public async Task RemoveItemFromListAsync()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (!_services.Confirm(Messages.RemoveItemInList))
        {
            // Even when the user cancels, the selection is reset to the last row.
            SetSelectedRow();
            return;
        }

        // The total is lowered by this row's quantity times price. For example, 3 × 10 takes 30
        // off.
        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.Price;
        // Only rows that carry a details id go onto the removal list. Rows with an empty id are
        // just dropped from the grid.
        if (PurchaseInvoiceSelectedRow.PurchaseInvoiceDetailsId != Guid.Empty)
        {
            PurchaseInvoiceRemoveddetails.Add(PurchaseInvoiceSelectedRow);
        }
        PurchaseInvoiceDetailsRows.Remove(PurchaseInvoiceSelectedRow);
        if (PurchaseInvoiceDetailsRows.Count > 0)
        {
          PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.LastOrDefault();
        }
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
    /// Removes the selected expense after confirmation and lowers TotelExchangeExpenses by its
    /// value.
    /// </summary>
    public async Task RemoveExpense()
    {
        if (PurchaseExpenseSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectExpense);
            return;
        }
        if (!_services.Confirm(Messages.RemoveExpenseList))
        {
            return;
        }

        TotelExchangeExpenses -= PurchaseExpenseSelectedRow.Value;
        PurchaseExpenseGridRows.Remove(PurchaseExpenseSelectedRow);
        await ClearNewPurchaseExpenseAsync();
    }

    public async Task ChangeExpiryDateAsync()
    {

        // The Second and Fourd invoice view types store no expiry date (null). Every other view
        // type takes the current ExpiryDate.
        PurchaseInvoiceSelectedRow.ExpiryDate = ERPSettingProperty.PurchaseInvoiceViewType switch
        {
            (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView or (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView => null,
            _ => ExpiryDate,
        };

        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets a new price on the selected row and updates the total by the difference. Zero is
    /// accepted and negatives are rejected. For example, quantity 3 at price 10 removes 30, then
    /// price 12 adds 36, a net change of +6.
    /// </summary>
    public async Task ChangeItemPrice()
    {

        if (PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (EditPrice < 0)
        {
            _services.DisplayMessage(Messages.EditPriceMostBeMoreThanZero);
            // IsEditPrice is false after a rejected edit and true after a successful one.
            IsEditPrice = false;
            return;
        }
        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.Price;
        PurchaseInvoiceSelectedRow.Price = EditPrice;
        TotelPurchasePrice += PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.Price;
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        RemoveReductionAndExpenses();
        Calculation();
        TotelCalculation();
        await ClearNewPurchaseInvoiceDetailsAsync();
        IsEditPrice = true;
    }

    /// <summary>
    /// Same pattern for quantity, but zero is rejected too, so a quantity must be greater than 0.
    /// IsEditQuantity reports the outcome.
    /// </summary>
    public async Task ChangeItemQuantity()
    {

        if (PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }
        if (EditQuantity <= 0)
        {
            _services.DisplayMessage(Messages.EditQuantityMostBeMoreThanZero);
            IsEditQuantity = false;
            return;
        }
        TotelPurchasePrice -= PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.Price;
        PurchaseInvoiceSelectedRow.Quantity = EditQuantity;
        TotelPurchasePrice += PurchaseInvoiceSelectedRow.Quantity * PurchaseInvoiceSelectedRow.Price;
        TotelPriceWithExpensesCalculation();
        NewExchangeRateCalculation();
        RemoveReductionAndExpenses();
        Calculation();
        TotelCalculation();
        IsEditQuantity = true;
        await ClearNewPurchaseInvoiceDetailsAsync();
    }

    /// <summary>
    /// Adds an expense row, converting the entered Value into the invoice's terms with the chosen
    /// currency's exchange rate. For example, 50 at a rate of 1.5 is stored as 75.
    /// </summary>
    public async Task AddExpenseToList()
    {
        if (ExpenseCurrencieSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectCurrencies);
            return;
        }
        if (ExpenseSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectExpense);
            return;
        }
        PurchaseExpenseGridRow newItem = new()
        {
            Value = Value * ExpenseCurrencieSelectedRow.ExchangeRate,
            Expense = ExpenseSelectedRow,
        };

        if (!await _validation.IsCorrectAsync(newItem))
        {
            _services.DisplayMessage(_validation.Response);
            return;
        }
        // At most one row per expense key is kept. A matching row is replaced only after
        // confirmation, and declining leaves the list unchanged. The loop returns straight after
        // changing the collection, so enumeration never resumes over it.
        foreach (var PurchaseExpenseGridRow in PurchaseExpenseGridRows)
        {

            if (PurchaseExpenseGridRow.Expense.Key == newItem.Expense.Key)
            {
                if (!_services.Confirm(Messages.ReplaceExpenseInList))
                {
                    return;
                }
                TotelExchangeExpenses -= PurchaseExpenseGridRow.Value;
                PurchaseExpenseGridRows.Remove(PurchaseExpenseGridRow);
                PurchaseExpenseGridRows.Add(newItem);
                TotelExchangeExpenses += newItem.Value;
                await ClearNewPurchaseExpenseAsync();
                return;
            }
        }
        // No row had this expense key, so the new row is appended and its value is added to the
        // total.
        PurchaseExpenseGridRows.Add(newItem);
        TotelExchangeExpenses += newItem.Value;
        await ClearNewPurchaseExpenseAsync();
    }

    /// <summary>
    /// Returns false when the lookup fails, finds nothing or throws, and true otherwise.
    /// </summary>
    public async Task<bool> GetItemByIdAsync(bool notSetNewPrice)
    {
        NotSetNewPrice = notSetNewPrice;
        // GenerateBarcode is a one-shot flag. It is cleared and the lookup is skipped once.
        if (GenerateBarcode)
        {
            GenerateBarcode = false;
            return true;
        }
        try
        {
            ItemRows.Clear();
            Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
            // The app instance is only needed for the call and is disposed before the result is
            // handled.
            using (ERPApp app = await _services.InitializeAsync(false))
            {
                response = await app.FirstPurchaseInvoices.GetItemByIdAsync(ItemId);
            }

            if (!response.IsValid)
            {
                return false;
            }
            if (response.Model.Count() < 1)
            {
                return false;
            }
            if (response.Model.Count() == 1)
            {
                var item = response.Model.FirstOrDefault();
                CurrentItem = response.Model.FirstOrDefault().Item.Value;
                ItemSelectedRow = item;
                // With one match, the item's measure units fill MeasureUnitRows. If there are
                // several, the first unit whose quantity is above 1 is selected and the tab order
                // changes.
                MeasureUnitRows.Replace(item.ItemMeasureUnit.Select(i=> i.MeasureUnit));
                if (MeasureUnitRows.Count > 1)
                {
                    MeasureUnitSelectedRow = item.ItemMeasureUnit.Where(i=> i.Quantity> 1).Select(i => i.MeasureUnit).FirstOrDefault();
                    IsTwoMeasureUnit = true;
                    OrderTabIndex(true);
                }
                else
                {
                    MeasureUnitSelectedRow = item.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                    IsTwoMeasureUnit = false;
                    OrderTabIndex(false);
                }
                return true;
            }
            // With several matches, ItemRows holds them and OpenItemsSameBarcodeView receives them
            // as key/value pairs so the user can choose one.
            if (response.Model.Count() > 1)
            {
                ItemRows.Replace(response.Model);
                OpenItemsSameBarcodeView.Invoke(this, response.Model.ConverMeasureUnitWQuntityModelCostomToKeyValuePair());
                return true;
            }
            return true;
        }
        catch (Exception ex)
        {
            // The error is logged together with ItemBarcode, and false is returned.
            _services.LogError($"PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
            return false;
        }
    }
        #endregion Methods
    }
