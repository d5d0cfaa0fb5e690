/*
 * Manages the purchase form's working state: resetting it, adding items picked from a near-finish
 * grid, generating an unused barcode, numbering rows and submitting edits of an existing invoice.
 * ClearAsync resets totals, selections and rows, issues a fresh IdempotentId and refetches the
 * next invoice number. EditAsync and EditSaveUnCertifiedAsync accept only the current
 * IdempotentId, run the same ordered checks, build an EditModel from the form and, on a valid
 * result, reload the index, clear the form and raise CloseFrom. EditUncertifiedAsync skips the
 * token check, sends Certified false and rebuilds the detail rows from the service result instead
 * of closing.
 */
using MahApps.Metro.Controls;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.View;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using IxdaLor.ERP.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
public partial class FirstFormViewModel : NotifyPropertyChanged
{
    #region Methods

    /// <summary>
    /// Puts the form back to a blank new-invoice state; every edit method calls it after a
    /// successful save.
    /// </summary>
    public virtual async Task ClearAsync()
    {
        // A fresh token means any IdempotentId captured before this reset no longer matches, so
        // EditAsync and EditSaveUnCertifiedAsync called with the old token return without doing
        // anything.
        IdempotentId = Guid.NewGuid();

        _originalReminder = 0.00m;
        _originalReminderAccountId = Guid.Empty;
        await ClearNewPurchaseInvoiceDetailsAsync();


        Id = default;
        // A cleared form always starts as certified.
        Certified = true;
        PurchaseInvoiceDetailsRows.Clear();
        PurchaseExpenseGridRows.Clear();
        AcountSelectedRow = null;
        InventorySelectedRow = null;
        PaymentMethodSelectedRow = null;


        Number = 0;
        // Both dates get the full current local time, not just today's date.
        Date = DateTime.Now;
        SupplierInvoiceDate = DateTime.Now;
        ImagePath = null;
        Note = null;
        SupplierInvoiceNumber = null;



        TotelReduction = 0.00m;
        TotelPurchasePrice = 0.00m;
        TotelPurchaseNet = 0.00m;
        TotelPurchaseExpenses = 0.00m;
        TotelPurchaseReduction = 0.00m;
        PaidValue = 0.00m;

        Expenses = 0.00m;
        TotelPriceWithExpenses = 0.00m;
        TotalPurchaseNetLiby = 0.00m;
        TotelExpenses = 0.00m;
        TotelExchangeExpenses = 0.00m;
        PiceSalePrice = 0.00m;
        BoxSalePrice = 0.00m;

        alertInPurchase = false;

        // Runs after Number is set to 0 above, so the fetched value overwrites that zero.
        await GetLastInvoiceNumberAsync();


        // Errors are cleared last, after every field has been reset and the number fetched.
        _services.ClearErrors();
    }


    /// <summary>
    /// Adds several near-finish rows, marking the invoice as a consumption invoice first.
    /// _loadingItemPrices stays true for the whole loop and the finally block resets it even if an
    /// add throws. Before each add, ExpiryDate, Price and Quantity (always 1) are copied onto the
    /// form. If the user declines a replacement for one row, the loop still goes on to the next
    /// row. SetSelectedRow runs only when no exception escapes the loop.
    /// </summary>
    public async Task AddItemToListFromItemNearFinishGridAsync(List<ItemNearFinishGridRow> itemNearFinishGridRows)
    {
        IsNotFromNearFinash = false;
        Classification = IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.InvoiceClassification.ConsumptionInvoice;
        _loadingItemPrices = true;
        try
        {
        foreach (var itemNearFinishGridRow in itemNearFinishGridRows)
        {
            ExpiryDate = itemNearFinishGridRow.ExpiryDate;
            Price = itemNearFinishGridRow.PicePrice;
            Quantity = 1m;
            
            await AddItemToListFromItemNearFinishGridAsync(itemNearFinishGridRow);
        }
        }
        finally
        {
            _loadingItemPrices = false;
        }
        SetSelectedRow();
    }

    /// <summary>
    /// Builds one detail row with quantity 1, no reduction or expenses, and every price and total
    /// equal to the grid row's PicePrice. It then either replaces a matching row or appends it,
    /// reruns the total calculations and clears the entry fields.
    /// </summary>
    public async Task AddItemToListFromItemNearFinishGridAsync(ItemNearFinishGridRow itemNearFinishGridRow)
    {

        // The sale prices come from the form's current PiceSalePrice and BoxSalePrice, not from
        // the grid row. IsTwoMeasureUnit reads MeasureUnitSelectedRow, the form's selection:
        // QuantityOfBox 12 gives true, 1 gives false.
        var NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow()
        {
            Expenses = 0m,
            Item = itemNearFinishGridRow.Item,
            MeasureUnit = itemNearFinishGridRow.MeasureUnit,
            ExpiryDate = itemNearFinishGridRow.ExpiryDate,
            Price = itemNearFinishGridRow.PicePrice,
            Quantity = 1,
            Reduction = 0m,
            TotelSingelReduction = 0m,
            PiceSalePrice = PiceSalePrice,
            BoxSalePrice = BoxSalePrice,
            PriceLiby = (itemNearFinishGridRow.PicePrice),
            TotallItemPriceLiby = (itemNearFinishGridRow.PicePrice),
            TotallItemPrice = itemNearFinishGridRow.PicePrice,
            IsTwoMeasureUnit = MeasureUnitSelectedRow.QuantityOfBox > 1

        };






        // A row counts as a duplicate when item key, measure-unit key and expiry day all match;
        // the time of day is ignored, and two rows with null expiry dates also match.
        foreach (var row in PurchaseInvoiceDetailsRows)
        {
            if (row.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key
                && row.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key
                && row.ExpiryDate?.Date == NewPurchaseInvoiceDetailsRow.ExpiryDate?.Date)
            {

                // If the user declines, the list and totals are left untouched and the entry
                // fields are not cleared.
                if (!_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ReplaceItemInList)) return;
                // Takes the old row's amount off the running total before the row is removed;
                // price 5 and quantity 4 subtract 20.
                TotelPurchasePrice -= (row.Price * row.Quantity);
                // The collection is changed inside the foreach, so the method must leave the loop
                // right after these steps, because moving an enumerator over a changed collection
                // throws.
                PurchaseInvoiceDetailsRows.Remove(row);
                // The replacement goes to the end of the list, not to the old row's position, and
                // becomes the selected row.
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
        // When there is no duplicate, the new row is appended with no confirmation.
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
    /// Looks for a random barcode that no item uses yet, with at most 999 tries. Count starts at 1
    /// and the check stops at 1000. An unused code goes into ItemBarcode and is followed by
    /// OnCmbItem_KeyDown(false). An invalid lookup result shows its message and stops. Any
    /// exception is logged and not rethrown. GenerateBarcode is set true here and is not reset in
    /// this method.
    /// </summary>
    public async Task GenerateBarcodeCommandAsync()
    {
        try {
        GenerateBarcode = true;
        int Count = 1;

        while (true)
        {
            // After 999 failed tries the field is emptied and the user is asked to retry.
            if (Count >= 1000)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.PleaseTryAgainOrChangeNumberOfBarcode);
                ItemBarcode = "";
                return;
            }

            var barcode = _services.GenerateUniqueRandomNumbers();

            // Each try opens and disposes its own app instance, so one lookup per iteration.
            using (var app = await _services.InitializeAsync())
            {
                var resultCheck = await app.Item.IsBarcodeExistAsync(barcode);
                if (!resultCheck.IsValid)
                {
                    _services.DisplayMessage(resultCheck);
                    return;
                }
                if (!resultCheck.Model)
                {
                    ItemBarcode = barcode;
                    OnCmbItem_KeyDown(false);
                    return;
                }
            }
            Count++;
        }
        }
        catch(Exception ex) { _services.LogError("PurchaseInvoice / GenerateBarcodeCommandAsync ", null, ex); }
    }
    /// <summary>
    /// Numbers rows 1..n in their current collection order, so three rows get 1, 2 and 3. The work
    /// is synchronous; the completed task only fits the async signature.
    /// </summary>
    public async Task FillSerialNumberAsync()
    {
        int i = 1;
        foreach (PurchaseInvoiceDetailsRow row in PurchaseInvoiceDetailsRows)
        {
            row.SerialNumber = i++;
        }
        await Task.CompletedTask;

    }


    /// <summary>
    /// Submits the loaded invoice as certified. A call whose token differs from IdempotentId
    /// returns before anything changes, so a second submit after the form was cleared does nothing.
    /// </summary>
    public async Task EditAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
        {
            return;
        }

        var model = new Core.Models.PurchaseInvoices.EditModel();

        try
        {
            // Disables commands while the edit runs; the finally block turns them back on on every
            // exit, including each early return below.
            CanExcute = false;

            if (Id == default)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectPurchaseInvoice);
                return;
            }
            if (CurrencieSelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectCurrencies);
                return;
            }
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectInventory);
                return;
            }


            // The invoice reduction cannot exceed the price left after item reductions: a price of
            // 100 with 10 of item reductions rejects a TotelReduction of 95.
            if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction))
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelReductionMustBelessThanTotelPrice);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Count < 1)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TheInvoiceWasEmpty);
                return;
            }

            // Paid value must not exceed the net total; equal is allowed except for the cash type,
            // which the next check rejects.
            if (PaidValue > TotalPurchaseNetLiby)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return;
            }

            if (PaidValue == TotalPurchaseNetLiby && Type == IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType.cash)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return;
            }

            // Rounds TotelPurchasePriceee to 3 decimals and counts the characters of its text,
            // including the separator and any sign, so 123456789012.345 (16 characters) is
            // rejected.
            if (Decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotalPurshaseShouldLessThan15);
                return;
            }

            // The user is asked to confirm only when exchange expenses are positive; declining
            // cancels the edit.
            if (TotelExchangeExpenses > 0 && !_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ExpensesWillBeDeductedFromThePaymentMethod))
            {
                return;
            }

            // AcountSelectedRow and PaymentMethodSelectedRow are dereferenced without a null
            // check, so both must already be selected.
            model.AccountId = AcountSelectedRow.Key;

            model.CurrencyId = CurrencieSelectedRow.Id;





            model.InventoryId = InventorySelectedRow.Key;

            model.UserId = _currentUser.Id;



            model.PaymentMethodId = PaymentMethodSelectedRow.Id;



            model.Number = Number;



            model.Classification = Classification;



            model.Type = Type;



            model.Date = Date;



            model.SupplierInvoiceDate = SupplierInvoiceDate;



            model.ImagePath = ImagePath;



            model.SupplierInvoiceNumber = SupplierInvoiceNumber;

            model.Note = Note;



            model.TotalPrice = TotelPurchasePrice;



            // The model's TotelReduction gets TotelPurchaseReduction, not the TotelReduction
            // compared above.
            model.TotelReduction = TotelPurchaseReduction;



            model.PaidValue = PaidValue * 1.0m;



            model.TotelNet = TotelPurchaseNet;



            model.TotelExpenses = TotelPurchaseExpenses;



            model.TotalPurchaseLiby = TotalPurchaseNetLiby;



            model.NewExchangeRate = NewExchangeRate;

            model.Certified = true;



            // Current rows and the rows removed during editing are both sent, converted by the
            // same extension.
            model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();



            model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();


            model.PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces();

            model.SessionId = ERPSettingProperty.ActiveSessionId;

            // Combines the day part of Date with the current clock time: a chosen day D at a clock
            // of 14:05:30 gives D at 14:05:30. This replaces the Date assigned to the model
            // earlier.
            var DateNow = System.DateTime.Now;
            var Time = new TimeSpan(DateNow.Hour, DateNow.Minute, DateNow.Second);
            var DateTime = new System.DateTime(Date.Year, Date.Month, Date.Day, DateNow.Hour, DateNow.Minute, DateNow.Second);

            model.Date = DateTime;

            // The app instance is disposed when the try block exits.
            using var app = await _services.InitializeAsync();

            var result = await app.FirstPurchaseInvoices.EditAsync(Id, model);

            // The result message is shown whether the edit succeeded or failed; on failure the
            // form keeps its data.
            _services.DisplayMessage(result);

            if (!result.IsValid) return;

            // The index is reloaded before ClearAsync issues a new token and resets the form.
            // CloseFrom is raised last, with this view model as sender and null event arguments.
            await _indexViewModel.LoadAsync();
            await ClearAsync();

            if (CloseFrom != null)
            {
                CloseFrom(this, null);
            }
        }
        catch (Exception ex) { _services.LogError("PurchaseInvoices / EditAsync ", model, ex); }
        finally
        {
            CanExcute = true;

        }
    }
    /// <summary>
    /// Runs the same checks and builds the same model as EditAsync, including Certified true and
    /// the same token rule. It differs only in calling the service's EditSaveUnCertifiedAsync.
    /// </summary>
    public async Task EditSaveUnCertifiedAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
        {
            return;
        }

        var model = new Core.Models.PurchaseInvoices.EditModel();

        try
        {


            CanExcute = false;

            if (Id == default)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectPurchaseInvoice);
                return;
            }
            if (CurrencieSelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectCurrencies);
                return;
            }
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectInventory);
                return;
            }


            if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction))
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelReductionMustBelessThanTotelPrice);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Count < 1)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TheInvoiceWasEmpty);
                return;
            }

            if (PaidValue > (TotalPurchaseNetLiby))
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return;
            }

            if (PaidValue == (TotalPurchaseNetLiby) && Type == IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType.cash)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return;
            }
            if (Decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotalPurshaseShouldLessThan15);
                return;
            }

            if (TotelExchangeExpenses > 0 && !_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ExpensesWillBeDeductedFromThePaymentMethod))
            {
                return;
            }

            model.AccountId = AcountSelectedRow.Key;

            model.CurrencyId = CurrencieSelectedRow.Id;





            model.InventoryId = InventorySelectedRow.Key;

            model.UserId = _currentUser.Id;



            model.PaymentMethodId = PaymentMethodSelectedRow.Id;



            model.Number = Number;



            model.Classification = Classification;



            model.Type = Type;



            model.Date = Date;



            model.SupplierInvoiceDate = SupplierInvoiceDate;



            model.ImagePath = ImagePath;



            model.SupplierInvoiceNumber = SupplierInvoiceNumber;

            model.Note = Note;



            model.TotalPrice = TotelPurchasePrice;



            model.TotelReduction = TotelPurchaseReduction;



            model.PaidValue = PaidValue * 1.0m;



            model.TotelNet = TotelPurchaseNet;



            model.TotelExpenses = TotelPurchaseExpenses;



            model.TotalPurchaseLiby = TotalPurchaseNetLiby;



            model.NewExchangeRate = NewExchangeRate;

            model.Certified = true;



            model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();



            model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();


            model.PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces();

            model.SessionId = ERPSettingProperty.ActiveSessionId;

            var DateNow = System.DateTime.Now;
            var Time = new TimeSpan(DateNow.Hour, DateNow.Minute, DateNow.Second);
            var DateTime = new System.DateTime(Date.Year, Date.Month, Date.Day, DateNow.Hour, DateNow.Minute, DateNow.Second);

            model.Date = DateTime;

            using var app = await _services.InitializeAsync();


            // On a valid result the flow matches EditAsync: reload the index, clear the form, then
            // raise CloseFrom.
            var result = await app.FirstPurchaseInvoices.EditSaveUnCertifiedAsync(Id, model);

            _services.DisplayMessage(result);

            if (!result.IsValid) return;

            await _indexViewModel.LoadAsync();
            await ClearAsync();

            if (CloseFrom != null)
            {
                CloseFrom(this, null);
            }
        }
        catch (Exception ex) { _services.LogError("PurchaseInvoices / EditSaveUnCertifiedAsync ", model, ex); }
        finally
        {
            CanExcute = true;

        }
    }
    /// <summary>
    /// Sends the same checks and model with Certified false, without an IdempotentId check. It does
    /// not show the result, reload the index, clear or close. It only rebuilds the detail rows from
    /// what the service returns.
    /// </summary>
    public async Task EditUncertifiedAsync()
    {
        var model = new Core.Models.PurchaseInvoices.EditModel();

        try
        {



            CanExcute = false;

            if (Id == default)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectPurchaseInvoice);
                return;
            }
            if (CurrencieSelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectCurrencies);
                return;
            }
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectInventory);
                return;
            }


            if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction))
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelReductionMustBelessThanTotelPrice);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Count < 1)
            {
                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TheInvoiceWasEmpty);
                return;
            }

            if (PaidValue > TotalPurchaseNetLiby)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return;
            }

            if (PaidValue == TotalPurchaseNetLiby && Type == IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType.cash)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return;
            }

            if (Decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
            {

                _services.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.TotalPurshaseShouldLessThan15);
                return;
            }

            if (TotelExchangeExpenses > 0 && !_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ExpensesWillBeDeductedFromThePaymentMethod))
            {
                return;
            }

            model.AccountId = AcountSelectedRow.Key;

            model.CurrencyId = CurrencieSelectedRow.Id;





            model.InventoryId = InventorySelectedRow.Key;

            model.UserId = _currentUser.Id;



            model.PaymentMethodId = PaymentMethodSelectedRow.Id;



            model.Number = Number;



            model.Classification = Classification;



            model.Type = Type;



            model.Date = Date;



            model.SupplierInvoiceDate = SupplierInvoiceDate;



            model.ImagePath = ImagePath;



            model.SupplierInvoiceNumber = SupplierInvoiceNumber;

            model.Note = Note;



            model.TotalPrice = TotelPurchasePrice;



            model.TotelReduction = TotelPurchaseReduction;



            model.PaidValue = PaidValue * 1.0m;



            model.TotelNet = TotelPurchaseNet;



            model.TotelExpenses = TotelPurchaseExpenses;



            model.TotalPurchaseLiby = TotalPurchaseNetLiby;



            model.NewExchangeRate = NewExchangeRate;

            model.Certified = false;



            model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();



            model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();


            model.PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces();

            model.SessionId = ERPSettingProperty.ActiveSessionId;

            var DateNow = System.DateTime.Now;
            var Time = new TimeSpan(DateNow.Hour, DateNow.Minute, DateNow.Second);
            var DateTime = new System.DateTime(Date.Year, Date.Month, Date.Day, DateNow.Hour, DateNow.Minute, DateNow.Second);

            model.Date = DateTime;

            using var app = await _services.InitializeAsync();


            var result = await app.FirstPurchaseInvoices.EditUnCertifiedAsync(Id, model);

            // The grid gets a new collection instance, which is then filled from the second
            // element of the result's model tuple.
            PurchaseInvoiceDetailsRows = new ObservableCollection<PurchaseInvoiceDetailsRow>();

            PurchaseInvoiceDetailsRows.Replace(result.Model.Item2.ToOutputExtendModel());


        }
        catch (Exception ex) { _services.LogError("PurchaseInvoices / EditUncertifiedAsync ", model, ex); }
        finally
        {
            // Commands are re-enabled here whether the call succeeded, returned early or threw.
            CanExcute = true;

        }
    }
    #endregion Methods
}
