/*
 * Builds and saves purchase invoices from the form's state, and manages the invoice's detail rows.
 * Items are added one at a time through SafeAddItemToListAsync or several at once through
 * AddProductToList. Each added row is checked, added to PurchaseInvoiceDetailsRows, used to
 * recompute the totals, and then saved as an uncertified draft: CreateUncertifiedAsync runs while
 * Id is still default, and EditUncertifiedAsync runs afterwards. CreateAsync submits the finished
 * invoice through one of two paths, picked by IsNotFromNearFinash. The account lookups use request
 * counters so that a reply to an older request cannot overwrite a newer result.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using IxdaLor.ERP.Core;
    using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
    using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
    using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
    using IxdaLor.ERP.Core.Models.PurchaseInvoices;
    using IxdaLor.ERP.Core.Shared;
    using Resources = IxdaLor.ERP.Core.Resources;
    using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
    using TalroNex.MVVM.ViewModel;

    public partial class FormViewModel: NotifyPropertyChanged
    {
        /// <summary>
        /// Submits the invoice and, on success, prints the requested reports and resets the form.
        /// CanExcute stays false until the finally block runs, so every return path and every
        /// exception turns it back on.
        /// </summary>
        public async Task CreateAsync(Guid idempotentId)
        {
            if (!_erpServices.IsSessionOpen())
                return;

            // A call whose token differs from the current IdempotentId is ignored, so a repeated
            // or outdated command cannot submit the same invoice twice.
            if (idempotentId != IdempotentId)
                return;

            if (!EnsureInvoiceHeaderComplete())
                return;

            // The model starts as an empty instance so the catch block still logs a non-null model
            // when BuildInputModel or a guard throws.
            InputModel model = new InputModel();
            try
            {
                CanExcute = false;

                // A form that already holds an Id must be cleared before a new invoice is created,
                // so the user only gets a message here.
                if (Id != default)
                {
                    _erpServices.DisplayMessage(Resources.Messages.ClearForm);
                    return;
                }

                // Exchange expenses are taken from the payment method, so the user must confirm
                // this first; declining cancels the save.
                if (TotelExchangeExpenses > 0 && !_erpServices.Confirm(Resources.Messages.ExpensesWillBeDeductedFromThePaymentMethod))
                    return;

                model = BuildInputModel(true);
                using var app = await _erpServices.InitializeAsync(false);
                Response response;

                // Certified path: SetCertifiedAsync when an uncertified invoice with an Id exists,
                // otherwise CreateCertifiedAsync. The else branch stores a port-procedure invoice
                // as uncertified.
                if (IsNotFromNearFinash)
                {
                    if (!Certified && Id != Guid.Empty)
                        response = await app.PurchaseInvoice.SetCertifiedAsync(model, Id);
                    else
                        response = await app.PurchaseInvoice.CreateCertifiedAsync(model);
                }
                else
                {
                    response = await app.PurchaseInvoice.CreatePortProcedureInvoiceUncertifiedAsync(model);
                }   

                // The response is shown whether it succeeded or failed; only a valid response goes
                // on to printing and clearing.
                _erpServices.DisplayMessage(response);
                if (!response.IsValid)
                    return;

                if (IsPrint)
                    new Wpf.View.PurchaseInvoices.Report.PurchasInvoiceReport(this).Show();

                // Barcode labels are printed only for rows the user selected that also have a
                // non-blank barcode.
                var barcodeDetails = PurchaseInvoiceDetailsRows
                    .Where(i => i.IsSelected && !string.IsNullOrWhiteSpace(i.Barcode))
                    .ToList();

                if (barcodeDetails.Count() > 0)
                    new Wpf.View.Item.Reports.BarcodeReport(barcodeDetails).Show();

                if (_fromIndex)
                    await _indexViewModel.LoadAsync();

                // Only in the port-procedure flow does the form ask its host to close, through the
                // CloseFrom handler when one is attached.
                if(!IsNotFromNearFinash && CloseFrom != null)
                {
                    CloseFrom(this, null);
                }

                await ClearAsync();
            }
            catch (Exception ex)
            {
                _erpServices.LogError($"PurchaseInvoices / CreatAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Saves the current rows as an uncertified draft and keeps the form open for more editing.
        /// AddItemToListAsync calls it the first time a row is added while Id is still default. A
        /// message is shown only when the save fails.
        /// </summary>
        public async Task CreateUncertifiedAsync()
        {
            if (!_erpServices.IsSessionOpen())
                return;

            if (!EnsureInvoiceHeaderComplete())
                return;

            InputModel model = new InputModel();
            try
            {
                CanExcute = false;

                if (Id != default)
                {
                    _erpServices.DisplayMessage(Resources.Messages.ClearForm);
                    return;
                }

                if (TotelExchangeExpenses > 0 && !_erpServices.Confirm(Resources.Messages.ExpensesWillBeDeductedFromThePaymentMethod))
                    return;

                model = BuildInputModel(false);
                using var app = await _erpServices.InitializeAsync(false);
                var response = await app.PurchaseInvoice.CreateUncertifiedAsync(model);

                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }

                // The grid is rebuilt from the server's reply (Item2) so the rows carry the ids
                // the server assigned. Id takes Item1, so later additions go through
                // EditUncertifiedAsync instead.
                PurchaseInvoiceDetailsRows = new();

                PurchaseInvoiceDetailsRows.Replace(response.Model.Item2.ToOutputExtendModel());

                Id = response.Model.Item1;
                // Once the draft exists, changing the inventory is locked.
                CanChangeInventory = false;
            }
            catch (Exception ex)
            {
                _erpServices.LogError($"PurchaseInvoices / CreatAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Looks up accounts matching AccountSeacrchValue. BeginRequest returns a version number,
        /// and IsCurrent rejects the reply if a newer search began while this one was waiting. That
        /// check comes before the validity check, so an outdated reply is dropped silently, even
        /// when it failed.
        /// </summary>
        private async Task FilterAccountAsync()
        {
            int version = AccountSearch.BeginRequest();
            try
            {
                using var app = await _erpServices.InitializeAsync(false);

                var response = await app.PurchaseInvoice.FilterAccountMAsync(AccountSeacrchValue);

                if (!AccountSearch.IsCurrent(version))
                    return;

                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }
                AccountRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
              _erpServices.LogError($"PurchaseInvoice / FilterAccountAsync ",null, ex);
            }
        }

        /// <summary>
        /// Loads the balance of the selected account into PreviousBalance. AcountSelectedRow must
        /// not be null; a null row throws inside the try, and the error is logged.
        /// </summary>
        private async Task GetAccountBalanceAsync()
        {
            try
            {
                using var app = await _erpServices.InitializeAsync(false);


                var response = await app.PurchaseInvoice.GetAccountBalanceAsync(AcountSelectedRow.Key);

                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }

                PreviousBalance = response.Model;
            }
            catch (Exception ex)
            {
                _erpServices.LogError($"PurchaseInvoice / FilterAccountAsync ", null, ex);
            }
        }

        /// <summary>
        /// Works out the account balance after this invoice. The amount sent is the unpaid
        /// remainder, TotalPurchaseNetLiby minus PaidValue. When the selected account is the one
        /// the invoice was first booked to, _originalReminder is also subtracted so that amount is
        /// not counted twice.
        /// </summary>
        private async Task GetNextAccountBalanceAsync()
        {
            bool currentAccountIsOriginal = AcountSelectedRow != null
                && AcountSelectedRow.Key == _originalReminderAccountId;

            // Example: net 1000 and paid 400 on the original account with _originalReminder 600
            // give 1000 - 400 - 600 = 0, so no call is made. On any other account the remainder is
            // 600.
            decimal reminder = TotalPurchaseNetLiby - PaidValue
                - (currentAccountIsOriginal ? _originalReminder : 0m);

            // The counter goes up before any early return, so a reply still pending from an
            // earlier call becomes outdated even when this call never contacts the server.
            int request = ++_nextBalanceRequest;

            // With no account, no remainder, or a classification other than Movable, the balance
            // does not change, so NextBalance is copied from previousBalance.
            if (AcountSelectedRow == null || reminder == 0 || Classification != InvoiceClassification.Movable)
            {
                NextBalance = previousBalance;
                return;
            }

            try
            {
                using var app = await _erpServices.InitializeAsync(false);

                // The remainder is sent with AccountNature.Creditor.
                var response = await app.PurchaseInvoice.GetNextAccountBalanceAsync(AcountSelectedRow.Key, reminder, AccountNature.Creditor);

                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }

                // The staleness check comes after the validity check. An error from an outdated
                // request is still shown, but only the newest successful reply sets NextBalance.
                if (request != _nextBalanceRequest)
                    return;

                NextBalance = response.Model;
            }
            catch (Exception ex)
            {
                _erpServices.LogError($"PurchaseInvoice / GetNextAccountBalanceAsync ", null, ex);
            }
        }

        /// <summary>
        /// Fills Number with the value the server returns from GetLastInvoiceNumberAsync; on
        /// failure Number keeps its value.
        /// </summary>
        private async Task GetLastInvoiceNumberAsync()
        {
            try
            {
                using var app = await _erpServices.InitializeAsync(false);

                var response = await app.PurchaseInvoice.GetLastInvoiceNumberAsync();

                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }

                Number = response.Model;
            }
            catch (Exception ex)
            {
                _erpServices.LogError($"PurchaseInvoice / GetLastInvoiceNumberAsync ", null, ex);
            }
        }

        /// <summary>
        /// Checks the entry fields, builds one detail row from them, and either replaces a matching
        /// row or adds it through SafeExcuteAsync. The checks run in order, and the first one that
        /// fails shows its message and stops the method.
        /// </summary>
        public async Task SafeAddItemToListAsync()
        {
            CurrntQuantityOfBox = 0;

            if (CurrencieSelectedRow == null)
            {
                _erpServices.DisplayMessage(Resources.Messages.SelectCurrencies);
                return;
            }

            if (PaidValue > TotalPurchaseNetLiby)
            {
                _erpServices.DisplayMessage(Resources.Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return;
            }

            if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0) )
            {
                _erpServices.DisplayMessage(Resources.Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return;
            }

            // Limits the length of the total as text after rounding to 3 decimals, counting the
            // decimal separator and any sign. For example, 123456789012.3456 becomes
            // 123456789012.346, which is 16 characters, so it is rejected.
            if (decimal.Round(TotelPurchasePriceee , 3).ToString().Length > 15) 
            {
                _erpServices.DisplayMessage(Resources.Messages.TotalPurshaseShouldLessThan15);
                return;
            }
            if (ItemSelectedRow == null)
            {
                _erpServices.DisplayMessage(Resources.Messages.SelectItem + "-1");
                return;
            }
            if (MeasureUnitSelectedRow == null)
            {
                _erpServices.DisplayMessage(Resources.Messages.SelectMeasurUnit);
                return;
            }

            // This message is only a warning: the row is still built and added afterwards.
            if (alertInPurchase)
            {
                _erpServices.DisplayMessage(Localization.TranslationSource.Instance["SelectedItemMeasureUnitMessage"] + "  '" + MeasureUnitSelectedRow.MeasureUnit.Value + "'");
                
            }
            // ExpiryDate is left null for the second and fourth invoice view types. Month, Year
            // and Day are still taken from the form's ExpiryDate, and each is 0 when that is null.
            var NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow
            {
                Expenses = this.Expenses,
                Item = ItemSelectedRow.Item
              , MeasureUnit = MeasureUnitSelectedRow.MeasureUnit,
                Barcode = MeasureUnitSelectedRow.Barcode,
                MeasureUnitSalsePrice = MeasureUnitSelectedRow.SalsePrice,
                ExpiryDate = (IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView || IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView)
                                                    ? null : ExpiryDate,
                Price = Price,
                Quantity = Quantity,
                TotallItemPrice = Price * Quantity,
                Reduction = Reduction,
                TotelSingelReduction = TotelPurchaseReduction,
                PiceSalePrice = PiceSalePrice,
                BoxSalePrice = BoxSalePrice,
                SecondBoxSalePrice = SecondBoxSalePrice,
                SecondPiceSalePrice = SecondPiceSalePrice,
                ThirdBoxSalePrice = ThirdBoxSalePrice,
                ThirdPiceSalePrice = ThirdPiceSalePrice,
                Month = ExpiryDate == null ? 0 : ExpiryDate.Value.Month,
                Year = ExpiryDate == null ? 0 : ExpiryDate.Value.Year,
                Day = ExpiryDate == null ? 0 : ExpiryDate.Value.Day,
                TimeAdd = DateTime.Now,
                IsSizing = ItemSelectedRow.IsSizing,
                QuantityOfBox =
                    ItemSelectedRow.ItemMeasureUnit
                                 .Where(i => i.Quantity > 1)
                                 .Select(i => i.Quantity)
                                 .FirstOrDefault(),
                IsTwoMeasureUnit = (MeasureUnitSelectedRow.QuantityOfBox > 1),
                LockerId = LockerSelectedRow?.Key ?? new Guid(),
                MeasureUnits = MeasureUnitRows.ToList(),
            };

            if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
            {
                _erpServices.DisplayMessage(_validation.Response);
                return;
            }

            // A row that IsSameDetailRow reports as matching is replaced instead of added a second
            // time; no serial numbers are filled on that path.
            if (PurchaseInvoiceDetailsRows.Any(p => IsSameDetailRow(p, NewPurchaseInvoiceDetailsRow)))
            {
                ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
                return;
            }
            await _erpServices.SafeExcuteAsync<PurchaseInvoiceDetailsRow>(AddItemToListAsync, NewPurchaseInvoiceDetailsRow);
            await FillSerialNumberAsync();
        }

        /// <summary>
        /// Adds one detail row for each item in ItemSelectedRows, using the shared entry fields for
        /// price, quantity, measure unit and expiry. Any failed check, failed validation or
        /// replacement returns from the whole method, so the items after it in the selection are
        /// not processed.
        /// </summary>
        public async Task AddProductToList()
        {
            foreach (var ItemRow in ItemSelectedRows)
            {
                CurrntQuantityOfBox = 0;

              

                if (CurrencieSelectedRow == null)
                {
                    _erpServices.DisplayMessage(Resources.Messages.SelectCurrencies);
                    return;
                }

                // Unlike the single-item path, this also requires the total reduction to be no
                // more than the purchase price minus the purchase reduction.
                if (TotelReduction > TotelPurchasePrice - TotelPurchaseReduction)
                {
                    _erpServices.DisplayMessage(Resources.Messages.TotelReductionMustBelessThanTotelPrice);
                    return;
                }

                if (PaidValue > TotalPurchaseNetLiby)
                {
                    _erpServices.DisplayMessage(Resources.Messages.TotelPaidValueMustBelessThanItemTotelNet);
                    return;
                }

                if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
                {
                    _erpServices.DisplayMessage(Resources.Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                    return;
                }

                if (decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
                {
                    _erpServices.DisplayMessage(Resources.Messages.TotalPurshaseShouldLessThan15);
                    return;
                }
                if (ItemRow == null)
                {
                    _erpServices.DisplayMessage(Resources.Messages.SelectItem + "-1");
                    return;
                }
                if (MeasureUnitSelectedRow == null)
                {
                    _erpServices.DisplayMessage(Resources.Messages.SelectMeasurUnit);
                    return;
                }

                if (alertInPurchase)
                {
                    _erpServices.DisplayMessage(Localization.TranslationSource.Instance["SelectedItemMeasureUnitMessage"] + "  '" + MeasureUnitSelectedRow.MeasureUnit.Value + "'");

                }
                var NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow
                {
                    Expenses = this.Expenses,
                    Item = ItemRow.Item
                 , MeasureUnit = MeasureUnitSelectedRow.MeasureUnit,
                    Barcode = MeasureUnitSelectedRow.Barcode,
                    MeasureUnitSalsePrice = MeasureUnitSelectedRow.SalsePrice,
                    ExpiryDate = (IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView || IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView)
                                                        ? null : ExpiryDate,
                    Price = Price,
                    Quantity = Quantity,
                    TotallItemPrice = Price * Quantity,
                    Reduction = Reduction,
                    TotelSingelReduction = TotelPurchaseReduction,
                    PiceSalePrice = PiceSalePrice,
                    BoxSalePrice = BoxSalePrice,
                    SecondBoxSalePrice = SecondBoxSalePrice,
                    SecondPiceSalePrice = SecondPiceSalePrice,
                    ThirdBoxSalePrice = ThirdBoxSalePrice,
                    ThirdPiceSalePrice = ThirdPiceSalePrice,
                    Month = ExpiryDate == null ? 0 : ExpiryDate.Value.Month,
                    Year = ExpiryDate == null ? 0 : ExpiryDate.Value.Year,
                    Day = ExpiryDate == null ? 0 : ExpiryDate.Value.Day,
                    TimeAdd = DateTime.Now,
                    IsSizing = ItemRow.IsSizing,
                    QuantityOfBox =
                    ItemRow.ItemMeasureUnit
                                 .Where(i => i.Quantity > 1)
                                 .Select(i => i.Quantity)
                                 .FirstOrDefault(),
                    IsTwoMeasureUnit = (MeasureUnitSelectedRow.QuantityOfBox > 1),
                    LockerId = LockerSelectedRow?.Key ?? new Guid(),
                    MeasureUnits = MeasureUnitRows.ToList(),
                };

                if (!await _validation.IsCorrectAsync(NewPurchaseInvoiceDetailsRow))
                {
                    _erpServices.DisplayMessage(_validation.Response);
                    return;
                }

                if (PurchaseInvoiceDetailsRows.Any(p => IsSameDetailRow(p, NewPurchaseInvoiceDetailsRow)))
                {
                    ReplaceExisestItemAsync(NewPurchaseInvoiceDetailsRow);
                    return;
                }
                // Each row goes through AddProductToListAsync, which keeps the entry fields, so
                // the next selected item reuses the same price, quantity and unit.
                await _erpServices.SafeExcuteAsync<PurchaseInvoiceDetailsRow>(AddProductToListAsync, NewPurchaseInvoiceDetailsRow);
                await FillSerialNumberAsync();
            }
        }

        /// <summary>
        /// Adds a checked row to the grid, recomputes the totals, registers the row, clears the
        /// entry fields and saves the invoice as a draft.
        /// </summary>
        public async Task AddItemToListAsync(PurchaseInvoiceDetailsRow newPurchaseInvoiceDetailsRow)
        {
            var NewPurchaseInvoiceDetailsRow = newPurchaseInvoiceDetailsRow;

            // Blocks a double add: a row with the same item and measure unit added less than 2
            // seconds earlier makes this call do nothing. For example, rows added 1.3 s apart keep
            // only the first.
            if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key 
                                                 && p.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key
                                                 && (NewPurchaseInvoiceDetailsRow.TimeAdd - p.TimeAdd).TotalSeconds < 2)) 
            {
                return;
            }

            // Runs before the new row joins the list and before the recalculation chain below.
            RemoveReductionAndExpenses();
            // A row removed earlier and now added again, matching on item, measure unit and detail
            // id, is taken off PurchaseInvoiceRemoveddetails.
            var existingRow = PurchaseInvoiceRemoveddetails
                                     .Where(i => i.Item.Key == NewPurchaseInvoiceDetailsRow.Item.Key
                                              && i.MeasureUnit.Key == NewPurchaseInvoiceDetailsRow.MeasureUnit.Key
                                              && i.PurchaseInvoiceDetailsId == NewPurchaseInvoiceDetailsRow.PurchaseInvoiceDetailsId)
                                     .FirstOrDefault();
            PurchaseInvoiceRemoveddetails.Remove(existingRow);
            PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
            // The totals are recomputed in a fixed order, each step working from the amounts set
            // by the steps before it.
            TotelPriceCalculation();
            TotelPriceWithExpensesCalculation();
            NewExchangeRateCalculation();
            TotelItemReductionCalculation();
            Calculation();
            TotelCalculation();
            // If TryAddDetailThroughBusinessAsync rejects the row, the method stops here: the row
            // stays in the grid, but the fields are not cleared and nothing is saved.
            if (!await TryAddDetailThroughBusinessAsync(NewPurchaseInvoiceDetailsRow))
                return;
            await ClearNewPurchaseInvoiceDetailsAsync();
            SetSelectedRow();
            await FillSerialNumberAsync();
            // Certified invoices are not saved from here. An uncertified invoice is created on its
            // first row and edited on every row after that.
            if (Id == default && !Certified)
            {
                await CreateUncertifiedAsync();
            }
            else if (Id != default(Guid) && !Certified)
            {
                await EditUncertifiedAsync();
            }
        }

        /// <summary>
        /// Same as AddItemToListAsync, but it does not call ClearNewPurchaseInvoiceDetailsAsync, so
        /// AddProductToList can reuse the entry fields for the next selected item.
        /// </summary>
        public async Task AddProductToListAsync(PurchaseInvoiceDetailsRow newPurchaseInvoiceDetailsRow)
        {
            // The same 2-second guard against adding the same item and measure unit twice.
            var newPurchaseInvoiceDetails = newPurchaseInvoiceDetailsRow; if (PurchaseInvoiceDetailsRows.Any(p => p.Item.Key == newPurchaseInvoiceDetails.Item.Key
                                                 && p.MeasureUnit.Key == newPurchaseInvoiceDetails.MeasureUnit.Key
                                                 && (newPurchaseInvoiceDetails.TimeAdd - p.TimeAdd).TotalSeconds < 2))
            {
                return;
            }

            RemoveReductionAndExpenses();

            var existingRow = PurchaseInvoiceRemoveddetails
                          .Where(i => i.Item.Key == newPurchaseInvoiceDetails.Item.Key
                                   && i.MeasureUnit.Key == newPurchaseInvoiceDetails.MeasureUnit.Key
                                   && i.PurchaseInvoiceDetailsId == newPurchaseInvoiceDetails.PurchaseInvoiceDetailsId)
                          .FirstOrDefault();
            PurchaseInvoiceRemoveddetails.Remove(existingRow);
            PurchaseInvoiceDetailsRows.Add(newPurchaseInvoiceDetails);
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == newPurchaseInvoiceDetails);
            TotelPriceCalculation();
            TotelPriceWithExpensesCalculation();
            NewExchangeRateCalculation();
            TotelItemReductionCalculation();
            Calculation();
            TotelCalculation();
            // If the business check fails, the row stays in the grid and the draft is not saved.
            if (!await TryAddDetailThroughBusinessAsync(newPurchaseInvoiceDetails))
                return;
            SetSelectedRow();
            await FillSerialNumberAsync();
            // The same draft save as the single-item path: create the invoice while Id is default,
            // otherwise edit it, and only while it is uncertified.
            if (Id == default && !Certified)
            {
                await CreateUncertifiedAsync();
            }
            else if (Id != default(Guid) && !Certified)
            {
                await EditUncertifiedAsync();
            }
        }
    }
}
