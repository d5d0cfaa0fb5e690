/*
 * Builds an uncertified first-purchase invoice from the form's state and submits it, and adds
 * items to the invoice's detail grid. CreateUncertifiedAsync runs a chain of guard checks, copies
 * the form's selections and totals into an InputModel, and sends it through an app context from
 * _services.InitializeAsync. It then reloads the detail rows and Id from the response. The
 * account, balance and invoice-number helpers each open their own context, call one
 * FirstPurchaseInvoices query and write the result into a bound property, showing the response
 * instead when it is invalid. SafeAddItemToListAsync and AddProductToList repeat the same header
 * checks, build a PurchaseInvoiceDetailsRow from the current selections, validate it, and then
 * either replace a matching row or add it and refresh serial numbers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using MediatR;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Extentions.Currencies;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums;
using System.Windows.Controls;
using Microsoft.Win32;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;

public partial class FirstFormViewModel : NotifyPropertyChanged
{


    /// <summary>
    /// Saves the current form as a new uncertified invoice. Each failed guard shows one message and
    /// returns without calling the server.
    /// </summary>
    public async Task CreateUncertifiedAsync()
    {
        // Without an open session the method returns before touching CanExcute, and the user gets
        // no message.
        if (!_services.IsSessionOpen())
        {
            return;
        }

        // The model is created outside the try so that the catch block can pass it to LogError,
        // even if it is only partly filled.
        var model = new InputModel();

        try
        {
            // CanExcute stays false for the whole run. The finally block sets it back to true on
            // every exit, including the early returns below.
            CanExcute = false;
            // A non-default Id means the form already shows a saved invoice. The form must be
            // cleared before creating another, and the Id set after a successful save leads here
            // on a second attempt.
            if (Id != default){ _services.DisplayMessage(Messages.ClearForm); return; }

            if (CurrencieSelectedRow == null){ _services.DisplayMessage(Messages.SelectCurrencies);  return;
            }


            if (InventorySelectedRow == null) {  _services.DisplayMessage(Messages.SelectInventory);  return;
            }

            // The invoice-level reduction must fit within the price left after item reductions.
            // For example, a price of 100 with item reductions of 10 leaves 90, so a reduction of
            // 95 is rejected.
            if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction)) 
                {  _services.DisplayMessage(Messages.TotelReductionMustBelessThanTotelPrice);  return;
            }

            if (PurchaseInvoiceDetailsRows.Count < 1) 
                {  _services.DisplayMessage(Messages.TheInvoiceWasEmpty);   return;
            }
            // The paid amount may equal the net total but not exceed it.
            if (PaidValue > TotalPurchaseNetLiby) 
                { _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotelNet);  return;
            }

            // A fully paid invoice cannot be marked as Delayed payment. Any partial payment with
            // Delayed passes.
            if (PaidValue == TotalPurchaseNetLiby && Type == Core.Models.Enums.PurchaseInvoice.PaymentType.Delayed)
                { _services.DisplayMessage(Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed); return;
            }

            if (PurchaseInvoiceDetailsRows.Any(p=>p.Net < 0))
                { _services.DisplayMessage(Messages.AllOfItemValueMustBeEqulOrMoreThanZero); return;
            }

            // Checks the length of the rounded total as text, which counts the decimal point and
            // any sign. For example, 123456789012.345 is 16 characters and is rejected.
            if (decimal.Round(TotelPurchasePriceee,3).ToString().Length > 15)
                { _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);  return;
            }

            // When exchange expenses are positive, the user must confirm. Declining returns
            // silently with no message.
            if(TotelExchangeExpenses > 0 && !_services.Confirm(Messages.ExpensesWillBeDeductedFromThePaymentMethod)) { return; }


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
            model.PaidValue = PaidValue* 1.0m;
            model.TotelNet = TotelPurchaseNet;
            model.TotelExpenses = TotelPurchaseExpenses;
            model.TotalPurchaseLiby = TotalPurchaseNetLiby;
            model.NewExchangeRate = NewExchangeRate;
            // Classification, Type and the payment fields are copied as they are, and the server
            // receives Certified set to false.
            model.Certified = false;//الفاتوره المشتري بدون تصديق
            model.SessionId = IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.ActiveSessionId; 
            model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();
            model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();
            // Keeps the invoice's chosen calendar day but stamps it with the current hour, minute
            // and second, dropping milliseconds. This replaces the Date assigned a few lines
            // above. A date picked as midnight becomes, for example, 14:05:30 of that same day.
            var now = DateTime.Now.TimeOfDay;
            var newDateTimeWithCurrentTime = new DateTime(Date.Year, Date.Month, Date.Day, now.Hours, now.Minutes, now.Seconds);
            model.Date = newDateTimeWithCurrentTime;


            // The app context is disposed when the method leaves this scope, after the response
            // has been read.
            using var app = await _services.InitializeAsync(false);

            var response = await app.FirstPurchaseInvoices.CreateUncertifiedAsync(model);

            // A new collection replaces the bound one before it is filled, so the grid drops the
            // rows typed in the form. It shows the rows returned as Item2 of the response.
            PurchaseInvoiceDetailsRows = new ObservableCollection<PurchaseInvoiceDetailsRow>();
            PurchaseInvoiceDetailsRows.Replace(response.Model.Item2.ToOutputExtendModel());
            // Item1 is the id of the saved invoice. Storing it is what makes the Id guard at the
            // top block a repeat save.
            Id = response.Model.Item1;
            return;
        }
        catch (Exception e) { _services.LogError("PurchaseInvoices / CreatAsync ", model, e); }
        finally { CanExcute = true; }
    }

    #region FilterAccount

    /// <summary>
    /// Queries accounts matching AccountSeacrchValue and refills AccountRows in place. On an
    /// invalid response the list keeps its previous contents.
    /// </summary>
    async Task FilterAccountAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);

            var response = await app.FirstPurchaseInvoices.FilterAccountMAsync(AccountSeacrchValue);

            if (!response.IsValid) { _services.DisplayMessage(response); return; }

            AccountRows.Replace(response.Model);
        }
        catch (Exception e) 
        { 
            _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, e); 
        }

    }
    #endregion FilterAccount

    #region GetAccountBalance

    /// <summary>
    /// Loads the balance of the selected supplier account into PreviousBalance. An invalid response
    /// leaves the old value in place.
    /// </summary>
    async Task GetAccountBalanceAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.FirstPurchaseInvoices.GetAccountBalanceAsync(AcountSelectedRow.Key);
            if (response.IsValid == false)
            {
                _services.DisplayMessage(response);
                return;
            }
            PreviousBalance = response.Model;
            return;
        }
        catch (Exception e) { _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, e); }
    }
    #endregion GetAccountBalance

    #region GetNextAccountBalance

    /// <summary>
    /// Works out the account balance that would follow this invoice and stores it in NextBalance.
    /// </summary>
    async Task GetNextAccountBalanceAsync()
    {


        // The reminder is the unpaid part of the invoice. When the selected account is the one the
        // invoice was loaded with, the amount already posted to it is subtracted. For example, a
        // net of 500, 200 paid and an original reminder of 100 gives 200 for that account, or 300
        // for any other account.
        var isSelectedReminderAccount = AcountSelectedRow != null && AcountSelectedRow.Key == _originalReminderAccountId;
        var reminder = TotalPurchaseNetLiby - PaidValue - (isSelectedReminderAccount ? _originalReminder : 0);
        // The counter is bumped before any return. This makes any earlier request still in flight
        // stale, even when this call takes the early exit below.
        var request = ++_nextBalanceRequest;

        // With no account, nothing left unpaid, or a classification other than Credit, the balance
        // does not change. NextBalance then copies the previousBalance field without a server
        // call.
        if (AcountSelectedRow == null || reminder == 0 || Classification != Core.Models.Enums.PurchaseInvoice.InvoiceClassification.Credit)
        {
            NextBalance = previousBalance;
            return;
        }

        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.FirstPurchaseInvoices.GetNextAccountBalanceAsync(AcountSelectedRow.Key, reminder);

            // Validity is checked before staleness, so an invalid response from an older request
            // is still shown to the user.
            if (response.IsValid == false) { _services.DisplayMessage(response); return; }

            // Only the newest request may write NextBalance. This keeps out-of-order replies from
            // overwriting a fresher value.
            if (request != _nextBalanceRequest) return;

            NextBalance = response.Model;
            return;
        }
        catch (Exception e) { _services.LogError("PurchaseInvoice / GetNextAccountBalanceAsync ", null, e); }

    }

    #endregion GetNextAccountBalance

    #region Get Last Invoice Number


    /// <summary>
    /// Fetches the last invoice number from the server and writes it into Number. An invalid
    /// response shows its message and leaves Number unchanged.
    /// </summary>
    async Task GetLastInvoiceNumberAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.FirstPurchaseInvoices.GetLastInvoiceNumberAsync();
            if (response.IsValid == false)
            {
                _services.DisplayMessage(response);
                return;
            }
            Number = response.Model;
            return;
        }
        catch (Exception e) { _services.LogError("PurchaseInvoice / GetLastInvoiceNumberAsync ", null, e); }
    }
    #endregion Get Last Invoice Number

    #region SafeAddItemToListAsync


    /// <summary>
    /// Adds the currently selected item and measure unit to the detail grid. It first checks the
    /// invoice header totals, then the item selection, and then validates the row.
    /// </summary>
    public async Task SafeAddItemToListAsync()
    {
       // The box quantity is reset first, so it is cleared even when a guard below returns early.
       CurrntQuantityOfBox = 0;
        if(AcountSelectedRow == null) 
            {
             _services.DisplayMessage(Messages.SelecteSupplierAccounts); 
            return;
        }
        if(CurrencieSelectedRow == null){
             _services.DisplayMessage(Messages.SelectCurrencies);
            return;
        }
        if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction)) 
        {
             _services.DisplayMessage(Messages.TotelReductionMustBelessThanTotelPrice);
            return;
        }
        if (PaidValue > TotalPurchaseNetLiby) 
        {
             _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotelNet);
            return;
        }
        if (PurchaseInvoiceDetailsRows.Any(p=>p.Net < 0))
        {
            _services.DisplayMessage(Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
            return;
        }

        if (decimal.Round(TotelPurchasePriceee,3).ToString().Length > 15)
        {
            _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
            return;
        }
                 

        if (ItemSelectedRow == null)
        {
             _services.DisplayMessage(Messages.SelectItem + "-1");
            return;
        }
        if (MeasureUnitSelectedRow == null)
             {
              _services.DisplayMessage(Messages.SelectMeasurUnit); 
             return; 
        }
        // This alert only informs the user of the selected measure unit. Execution continues and
        // the item is still added.
        if (alertInPurchase)
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectedItemMeasureUnitPrefix"] + "  '" + MeasureUnitSelectedRow.MeasureUnit.Value + "'");

        }

        // Price, quantity, reductions and sale prices come from the form's entry fields. For the
        // second and fourth view types the row gets no expiry date, but Month, Year and Day are
        // still read from the form's ExpiryDate. QuantityOfBox takes the first unit quantity above
        // 1, so units of 1 and 12 give 12, and 0 when no unit qualifies. LockerId falls back to
        // the default when no locker is chosen.
        var NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow()
        {
              Item = ItemSelectedRow.Item,
            MeasureUnit = MeasureUnitSelectedRow.MeasureUnit,
            Barcode = MeasureUnitSelectedRow.Barcode,
            ExpiryDate = (IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.SecondPurchaseInvoiceView || IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.FourdPurchaseInvoiceView) ? null : ExpiryDate,
            Price = Price,
            MeasureUnitSalsePrice = MeasureUnitSelectedRow.SalsePrice,
            Quantity = Quantity,
            Reduction = Reduction,
            Expenses = Expenses,
            TotelSingelReduction = TotelPurchaseReduction,
            PiceSalePrice = PiceSalePrice,
            BoxSalePrice = BoxSalePrice,
            Month = ExpiryDate.Value.Month,
            Year = ExpiryDate.Value.Year,
            Day = ExpiryDate.Value.Day,
            TimeAdd = DateTime.Now,
            QuantityOfBox = ItemSelectedRow.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault(),
            IsTwoMeasureUnit = MeasureUnitSelectedRow.QuantityOfBox > 1,
            IsSizing = ItemSelectedRow.IsSizing,
            LockerId = LockerSelectedRow?.Key ?? default,
        };

        // The validator decides row-level correctness. On failure its Response holds the message
        // to show.
        if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
        {
            _services.DisplayMessage( _validation.Response);
            return;
        }



        // Rows count as the same entry when item key, measure unit key and expiry date all match.
        // A match replaces the existing row without asking, and nothing new is added.
        if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key  &&
                                                p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key &&
                                                p.ExpiryDate == NewPurchaseInvoiceDetailsRow.ExpiryDate))
        {
            ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
            return;
        }


        // This version asks before replacing. Declining calls SetSelectedRow to restore the grid
        // selection and leaves the list unchanged.
        if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                 p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key &&
                                                 p.ExpiryDate == NewPurchaseInvoiceDetailsRow.ExpiryDate))
        {
            if (!_services.Confirm(Messages.ReplaceItemInList)) 
                {
                     SetSelectedRow();
                    return;
                }
            

            ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
            return;
        }

        // New rows go through SafeExcuteAsync into AddItemToListAsync. Serial numbers are then
        // recomputed so that the numbering covers the new row.
        await _services.SafeExcuteAsync(AddItemToListAsync, NewPurchaseInvoiceDetailsRow);
        await FillSerialNumberAsync();

    }



    #endregion SafeAddItemToListAsync 


    #region AddProductToList
    /// <summary>
    /// Adds every item in ItemSelectedRows, one at a time, using the same measure unit, price,
    /// quantity and expiry date for all of them. Any failed check returns from the whole method, so
    /// items already added stay in the list and the rest are skipped.
    /// </summary>
    public async Task AddProductToList()
    {
        foreach (var item in ItemSelectedRows)
        {
            CurrntQuantityOfBox = 0;
            if (AcountSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelecteSupplierAccounts);
                return;
            }
            if (CurrencieSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectCurrencies);
                return;
            }
            if (TotelReduction > (TotelPurchasePrice - TotelPurchaseReduction))
            {
                _services.DisplayMessage(Messages.TotelReductionMustBelessThanTotelPrice);
                return;
            }
            if (PaidValue > TotalPurchaseNetLiby)
            {
                _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return;
            }
            if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
            {
                _services.DisplayMessage(Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return;
            }

            if (decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
            {
                _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
                return;
            }


            // Each item in the multi-selection is checked for null on its own, in place of
            // ItemSelectedRow.
            if (item == null)
            {
                _services.DisplayMessage(Messages.SelectItem + "-1");
                return;
            }
            if (MeasureUnitSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectMeasurUnit);
                return;
            }
            if (alertInPurchase)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectedItemMeasureUnitPrefix"] + "  '" + MeasureUnitSelectedRow.MeasureUnit.Value + "'");

            }

            // The row takes its item, box quantity and sizing flag from the loop item. Every other
            // field comes from the shared form inputs, exactly as in the single-item path.
            var NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow()
            {
                Item = item.Item,
                MeasureUnit = MeasureUnitSelectedRow.MeasureUnit,
                Barcode = MeasureUnitSelectedRow.Barcode,
                ExpiryDate = (IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.SecondPurchaseInvoiceView || IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.FourdPurchaseInvoiceView) ? null : ExpiryDate,
                Price = Price,
                MeasureUnitSalsePrice = MeasureUnitSelectedRow.SalsePrice,
                Quantity = Quantity,
                Reduction = Reduction,
                Expenses = Expenses,
                TotelSingelReduction = TotelPurchaseReduction,
                PiceSalePrice = PiceSalePrice,
                BoxSalePrice = BoxSalePrice,
                Month = ExpiryDate.Value.Month,
                Year = ExpiryDate.Value.Year,
                Day = ExpiryDate.Value.Day,
                TimeAdd = DateTime.Now,
                QuantityOfBox = item.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault(),
                IsTwoMeasureUnit = MeasureUnitSelectedRow.QuantityOfBox > 1,
                IsSizing = item.IsSizing,
                LockerId = LockerSelectedRow?.Key ?? default,
            };

            if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
            {
                _services.DisplayMessage(_validation.Response);
                return;
            }


            // A matching existing row is replaced, and then the return ends the loop, so no later
            // selected items are processed.
            if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                    p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key &&
                                                    p.ExpiryDate == NewPurchaseInvoiceDetailsRow.ExpiryDate))
            {
                ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
                return;
            }


            if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key &&
                                                     p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key &&
                                                     p.ExpiryDate == NewPurchaseInvoiceDetailsRow.ExpiryDate))
            {
                if (!_services.Confirm(Messages.ReplaceItemInList))
                {
                    SetSelectedRow();
                    return;
                }


                ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
                return;
            }

            // Each new row is added through AddProductToListAsync, and serial numbers are
            // refreshed after every item, not once at the end.
            await _services.SafeExcuteAsync(AddProductToListAsync, NewPurchaseInvoiceDetailsRow);
            await FillSerialNumberAsync();
        }
    }
    #endregion // AddProductToList
}
