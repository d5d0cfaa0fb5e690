/*
 * Supports editing a purchase invoice on the form: adding a detail row from the near-finish item
 * grid, numbering the rows, finding an unused item barcode, saving edits in three ways, and
 * loading an existing invoice into the form. EditAsync and EditSaveUnCertifiedAsync follow the
 * same flow. They first check the idempotent id and set CanExcute to false. They then validate the
 * form, build an EditModel and call the service through an ERPApp from
 * _erpServices.InitializeAsync. Finally they reload the index and clear and close the form. Every
 * change to the rows is followed by the same chain of total recalculations.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EditModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.EditModel;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public partial class FormViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// Builds a one-quantity row from the grid row and takes the sale prices from the form's
        /// current price fields. It also reads MeasureUnitSelectedRow and MeasureUnitRows. A row
        /// matching an existing one by IsSameDetailRow replaces that row only if the user confirms,
        /// so the list never holds two such rows.
        /// </summary>
        public async Task AddItemToListFromItemNearFinishGridAsync(ItemNearFinishGridRow itemNearFinishGridRow)
        {
            // Price, PriceLiby, TotallItemPrice and TotallItemPriceLiby all start at PicePrice
            // because quantity is one and nothing is deducted. For example, a PicePrice of 12.5
            // sets all four to 12.5.
            PurchaseInvoiceDetailsRow NewPurchaseInvoiceDetailsRow = new PurchaseInvoiceDetailsRow
            {
                Expenses = decimal.Zero,
                Item = itemNearFinishGridRow.Item,
                MeasureUnit = itemNearFinishGridRow.MeasureUnit,
                ExpiryDate = itemNearFinishGridRow.ExpiryDate,
                Price = itemNearFinishGridRow.PicePrice,
                Quantity = decimal.One,
                Reduction = decimal.Zero,
                TotelSingelReduction = decimal.Zero,
                PiceSalePrice = this.PiceSalePrice,
                BoxSalePrice = this.BoxSalePrice,
                SecondBoxSalePrice = this.SecondBoxSalePrice,
                SecondPiceSalePrice = SecondPiceSalePrice,
                ThirdBoxSalePrice = this.ThirdBoxSalePrice,
                ThirdPiceSalePrice = this.ThirdPiceSalePrice,
                PriceLiby = itemNearFinishGridRow.PicePrice,
                TotallItemPriceLiby = itemNearFinishGridRow.PicePrice,
                TotallItemPrice = itemNearFinishGridRow.PicePrice,
                IsTwoMeasureUnit = MeasureUnitSelectedRow.QuantityOfBox > 1,
                MeasureUnits = MeasureUnitRows.ToList()
            };
            // 2️⃣ Search for an existing purchase invoice detail that represents the same item, measure unit, and expriy date
            foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
            {
                // Only the first matching row is handled, since both outcomes of the match return
                // from the method.
                if (IsSameDetailRow(purchaseInvoiceDetailsRow, NewPurchaseInvoiceDetailsRow))
                {
                    // If the user declines, the method returns with the list, the selection and
                    // the totals left as they were.
                    if (!_erpServices.Confirm(Messages.ReplaceItemInList))
                        return;
                    // Removing and re-adding puts the new row at the end of the collection.
                    // Returning right after this stops the foreach from moving on over the changed
                    // collection.
                    PurchaseInvoiceDetailsRows.Remove(purchaseInvoiceDetailsRow);
                    // Update existing detail
                    PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);

                    // Set selected row
                    PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
                    // In this branch, reductions and expenses are cleared after the row is
                    // swapped. Totals are then rebuilt from the price through to the grand total.
                    RemoveReductionAndExpenses();
                    TotelPriceCalculation();
                    TotelPriceWithExpensesCalculation();
                    TotelItemReductionCalculation();
                    NewExchangeRateCalculation();
                    Calculation();
                    TotelCalculation();
                    // Resets the entry area so the next item starts from empty fields.
                    await ClearNewPurchaseInvoiceDetailsAsync();
                    return;
                }
            }
            // 3️⃣ If nothing was found, add the new detail row
            RemoveReductionAndExpenses();
            // When there is no match, reductions and expenses are cleared before the row is added,
            // and the same recalculation chain follows.
            PurchaseInvoiceDetailsRows.Add(NewPurchaseInvoiceDetailsRow);
            // Set selected row to the one being added
            PurchaseInvoiceSelectedRow = PurchaseInvoiceDetailsRows.FirstOrDefault(p => p == NewPurchaseInvoiceDetailsRow);
            // Perform recalculations
            TotelPriceCalculation();
            TotelPriceWithExpensesCalculation();
            NewExchangeRateCalculation();
            TotelItemReductionCalculation();
            Calculation();
            TotelCalculation();

            // Clear input area for next entry
            await ClearNewPurchaseInvoiceDetailsAsync();
        }
        #region FillSerialNumberAsync
        /// <summary>
        /// Numbers the rows from 1 in the current collection order, so three rows get 1, 2 and 3.
        /// An empty collection leaves nothing changed.
        /// </summary>
        public async Task FillSerialNumberAsync()
        {
            int count = 1;
            foreach (PurchaseInvoiceDetailsRow detailRow in PurchaseInvoiceDetailsRows)
            {
                detailRow.SerialNumber = count++;
            }
            // No asynchronous work is done; the completed task only lets callers await the method.
            await Task.CompletedTask; // keep async pattern
        }
        #endregion

        /// <summary>
        /// Looks for a random barcode that no item uses yet. Each candidate is checked through its
        /// own ERPApp. The first unused one becomes ItemBarcode, and OnCmbItem_KeyDown(false) is
        /// then called.
        /// </summary>
        public async Task GenerateBarcodeCommandAsync()
        {
            try
            {
                GenerateBarcode = true;
                const int maxAttempts = 1000;



                // Count runs from 1 while below 1000, so at most 999 candidates are tried.
                for (int Count = 1; Count < maxAttempts; Count++)
                {
                    string barcode = _erpServices.GenerateUniqueRandomNumbers();
                    using (ERPApp app = await _erpServices.InitializeAsync())
                    {
                        Response<bool> IsBarcodeExist = await app.Item.IsBarcodeExistAsync(barcode);
                        // A failed lookup stops the search at once and shows the service's
                        // response rather than trying another number.
                        if (!IsBarcodeExist.IsValid)
                        {
                            _erpServices.DisplayMessage(IsBarcodeExist);

                            return;

                        }
                        if (!IsBarcodeExist.Model)
                        {
                            this.ItemBarcode = barcode;
                            OnCmbItem_KeyDown(false);
                            return;
                        }
                    }
                }

                // Reached only when every candidate was already taken. The user is asked to retry,
                // and the barcode field is emptied.
                _erpServices.DisplayMessage(Messages.PleaseTryAgainOrChangeNumberOfBarcode);
                this.ItemBarcode = "";
            }
            catch (Exception ex)
            {
                // Any exception is logged with no model attached, and no message is shown to the
                // user.
                _erpServices.LogError($"PurchaseInvoice / GenerateBarcodeCommandAsync ", null, ex);

            }

        }

        #region EditAsync
        /// <summary>
        /// Saves changes to the invoice with Update. A call whose id differs from IdempotentId is
        /// ignored. Header checks are left to EnsureInvoiceHeaderComplete, and the model comes from
        /// BuildEditModel(true).
        /// </summary>
        public async Task EditAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId)
                return;
            // The model is created before the try so the catch block can always log it, even when
            // the failure comes before BuildEditModel.
            EditModel model = new EditModel();

            try
            {
                // CanExcute stays false while the save runs and is set back in finally, including
                // after the early returns below.
                CanExcute = false;
                if (Id == default)
                {
                    _erpServices.DisplayMessage(Messages.SelectPurchaseInvoice);
                    return;
                }
                if (!EnsureInvoiceHeaderComplete())
                    return;

                // Confirmation is asked only when there are exchange expenses; declining cancels
                // the save.
                if (TotelExchangeExpenses > decimal.Zero)
                    if (!_erpServices.Confirm(Messages.ExpensesWillBeDeductedFromThePaymentMethod)) return;
                model = BuildEditModel(true);

                using (ERPApp app = await _erpServices.InitializeAsync())
                {
                    Response response = await app.PurchaseInvoice.Update(Id, model);
                    _erpServices.DisplayMessage(response);
                    // On an invalid response the form stays open with its data, after the message
                    // has been shown.
                    if (!response.IsValid)
                        return;
                    // The report is built from this view model before ClearAsync resets it.
                    if (IsPrint)
                    {
                        new PurchasInvoiceReport(this).Show();
                    }
                    // Reloads the invoice list, then resets the form, then raises CloseFrom if
                    // anything has subscribed to it.
                    await _indexViewModel.LoadAsync();
                    await ClearAsync();
                    if (CloseFrom != null)
                    {
                        CloseFrom(this, null);
                    }
                }
            }
            catch (Exception ex)
            {

                _erpServices.LogError($"PurchaseInvoices / EditAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// Same flow as EditAsync, with the same guards and model, but sends the model to
        /// EditSaveUnCertifiedAsync on the service.
        /// </summary>
        public async Task EditSaveUnCertifiedAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId)
                return;
            EditModel model = new EditModel();

            try
            {
                CanExcute = false;
                if (Id == default)
                {
                    _erpServices.DisplayMessage(Messages.SelectPurchaseInvoice);
                    return;
                }
                if (!EnsureInvoiceHeaderComplete())
                    return;

                if (TotelExchangeExpenses > decimal.Zero)
                    if (!_erpServices.Confirm(Messages.ExpensesWillBeDeductedFromThePaymentMethod)) return;
                model = BuildEditModel(true);

                using (ERPApp app = await _erpServices.InitializeAsync())
                {
                    Response response = await app.PurchaseInvoice.EditSaveUnCertifiedAsync(Id, model);
                    _erpServices.DisplayMessage(response);
                    if (!response.IsValid)
                        return;
                    if (IsPrint)
                    {
                        new PurchasInvoiceReport(this).Show();
                    }
                    await _indexViewModel.LoadAsync();
                    await ClearAsync();
                    if (CloseFrom != null)
                    {
                        CloseFrom(this, null);
                    }
                }

            }
            catch (Exception ex)
            {

                _erpServices.LogError($"PurchaseInvoices / EditSaveUnCertifiedAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }

        }
        /// <summary>
        /// Saves the invoice as uncertified, with no idempotent-id guard. It validates each field
        /// inline, fills the EditModel by hand with Certified set to false, and rebuilds the detail
        /// rows from the rows the service returns. The form is not cleared or closed.
        /// </summary>
        public async Task EditUncertifiedAsync()
        {
            EditModel model = new EditModel();

            try
            {
                CanExcute = false;
                if (Id == default)
                {
                    _erpServices.DisplayMessage(Messages.SelectPurchaseInvoice);
                    return;
                }
                if (AcountSelectedRow == null)
                {
                    _erpServices.DisplayMessage(Messages.SelecteSupplierAccounts);
                    return;
                }
                if (CurrencieSelectedRow == null)
                {
                    _erpServices.DisplayMessage(Messages.SelectCurrencies);
                    return;
                }
                if (InventorySelectedRow == null)
                {
                    _erpServices.DisplayMessage(Messages.SelectInventory);
                    return;
                }
                if (PaymentMethodSelectedRow == null)
                {
                    _erpServices.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }
                // The invoice-level reduction may not exceed the total price less the item
                // reductions. With a price of 100 and item reductions of 20, a reduction of 85 is
                // rejected and 80 is accepted.
                if (TotelReduction > TotelPurchasePrice - TotelPurchaseReduction)
                {
                    _erpServices.DisplayMessage(Messages.TotelReductionMustBelessThanTotelPrice);
                    return;
                }
                if (PurchaseInvoiceDetailsRows.Count < 1)
                {
                    _erpServices.DisplayMessage(Messages.TheInvoiceWasEmpty);
                    return;
                }
                if (PaidValue > TotalPurchaseNetLiby)
                {
                    _erpServices.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotelNet);
                    return;
                }
                // A fully paid invoice cannot be marked Delayed. For example, with a net of 50 and
                // 50 paid, a Delayed type stops the save.
                if (PaidValue > decimal.Zero && PaidValue == TotalPurchaseNetLiby && Type == PaymentType.Delayed)
                {
                    _erpServices.DisplayMessage(Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                    return;
                }
                if (PurchaseInvoiceDetailsRows.Any(p => p.Net < decimal.Zero))
                {
                    _erpServices.DisplayMessage(Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                    return;
                }
                // Rejects totals whose text, after rounding to 3 places, is over 15 characters.
                // For example, 1234567890123.456 has 17 characters and is refused.
                if (decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
                {
                    _erpServices.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
                    return;
                }
                #region EditModel
                if (TotelExchangeExpenses > decimal.Zero)
                    if (!_erpServices.Confirm(Messages.ExpensesWillBeDeductedFromThePaymentMethod)) return;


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
                model.TotalPrice = this.TotelPurchasePrice;
                model.TotelReduction = TotelPurchaseReduction;
                // Multiplying a decimal by 1.0M keeps its value but adds one decimal place to its
                // scale, so 5 becomes 5.0.
                model.PaidValue = PaidValue * 1.0M;
                model.TotelNet = TotelPurchaseNet;
                model.TotelExpenses = TotelPurchaseExpenses;
                model.TotalPurchaseLiby = TotalPurchaseNetLiby;
                model.NewExchangeRate = NewExchangeRate;
                model.Certified = false;
                model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();
                model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();
                model.PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces();
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                
                DateTime now = DateTime.Now;
                // Keeps the calendar day chosen on the form and takes the current time of day. The
                // chosen day at 14:05:09 now is saved as that day at 14:05:09.
                DateTime combined = new DateTime(Date.Year, Date.Month, Date.Day, now.Hour, now.Minute, now.Second);
                model.Date = combined;
                #endregion
                Response<(Guid, List<IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.CustemExtendOutputModel>)> response;
                using (ERPApp app = await _erpServices.InitializeAsync())
                {

                    response = await app.PurchaseInvoice.EditUnCertifiedAsync(Id, model);
                    // The rows are replaced with a fresh collection filled from the detail rows
                    // returned by the service.
                    this.PurchaseInvoiceDetailsRows = new();
                    this.PurchaseInvoiceDetailsRows.Replace(response.Model.Item2.ToOutputExtendModel());
                }
            }
            catch (Exception ex)
            {

                _erpServices.LogError($"PurchaseInvoices / EditUncertifiedAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        #endregion
        #region GetEditExtendPurchaseWithDetailsById
        /// <summary>
        /// Loads an invoice for editing. erditLoded is true while the fields are being set.
        /// LoadAsync runs first so that the lookup lists exist before the invoice's account,
        /// inventory and payment method are selected from them.
        /// </summary>
        public async Task GetEditExtendPurchaseWithDetailsById(Guid id)
        {
            Response<IxdaLor.ERP.Core.Models.PurchaseInvoices.CustemExtendOutputModel> response;
            try
            {
                erditLoded = true;
                await LoadAsync();
                using (ERPApp app = await _erpServices.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.GetExtendPurchaseWithDetailsById(id);
                }
                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;
                }
                // Only a certified invoice carries an unpaid remainder. For example, a total of
                // 300 with 120 paid gives 180, and an uncertified invoice gives 0.
                _originalReminder = response.Model.IsCertified ? (response.Model.TotalPurchaseLiby - response.Model.PaidValue) : 0.00M;
                _originalReminderAccountId = response.Model.TargetAccount.Key;
                // The invoice's account is added to the list when it is missing, so the selection
                // just below can find it.
                if (AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault() == null)
                {
                    AccountRows.Add(response.Model.TargetAccount);
                }
                AcountSelectedRow = AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault();
                AccountSeacrchValue = response.Model.TargetAccount.Value;
                // The currency is a new object copied from the response rather than an entry
                // looked up in a list.
                CurrencieSelectedRow = new OutputModel
                {
                    Code = response.Model.Currency.Code,
                    ExchangeRate = response.Model.Currency.ExchangeRate,
                    Id = response.Model.Currency.Id,
                    IsEditable = response.Model.Currency.IsEditable,
                    Name = response.Model.Currency.Name
                };
                // As with the account, the inventory and the payment method are added when missing
                // so they can be selected.
                if (!InventoryRows.Any(i => i.Key == response.Model.Inventory.Key))
                {
                    InventoryRows.Add(response.Model.Inventory);
                }
                InventorySelectedRow = InventoryRows.FirstOrDefault(i => i.Key == response.Model.Inventory.Key);
                if (PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault() == null)
                {
                    PaymentMethodsRows.Add(response.Model.PaymentAccount.ToCustomGrid());
                }
                PaymentMethodSelectedRow = PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault();
                Number = response.Model.Number;
                Classification = response.Model.Classification;
                Type = response.Model.Type;
                // The form date is set to today rather than to the invoice's stored date.
                Date = DateTime.Now.Date;
                SupplierInvoiceDate = response.Model.SupplierInvoiceDate;
                ImagePath = response.Model.ImagePath;
                SupplierInvoiceNumber = response.Model.SupplierInvoiceNumber;
                Note = response.Model.Note;
                TotelExpenses = response.Model.TotelExpenses;
                PaidValue = decimal.Round(response.Model.PaidValue, 3);
                TotelPurchaseExpenses = response.Model.TotelExpenses;
                NewExchangeRate = response.Model.NewExchangeRate;
                TotelPurchasePriceee = response.Model.Total;
                // TotelExpenses is set twice: first to the stored expenses, then to the rounded
                // exchange expenses, which it keeps.
                TotelExpenses = TotelExchangeExpenses = decimal.Round(response.Model.TotelExchangeExpenses, 3);
                Id = response.Model.Id;
                decimal totalItemReduction = response.Model.PurchaseInvoicedetails.Sum(p => p.Reduction);
                // Only the invoice-level part of the reduction is kept here. For example, a total
                // reduction of 50 with item reductions summing to 30 gives 20.
                TotelReduction = response.Model.TotelReduction - totalItemReduction;
                TotalPurchaseNetLiby = decimal.Round(response.Model.TotalPurchaseLiby, 3);
                Certified = response.Model.IsCertified;
                // After loading, the inventory, expenses and classification are locked against
                // change.
                this.CanChangeInventory = false;
                TotelPurchaseReduction = response.Model.TotelReduction;
                this.PurchaseInvoiceDetailsRows.Replace(response.Model.PurchaseInvoicedetails.ToOutputExtendModel());
                this.PurchaseExpenseGridRows.Replace(response.Model.PurchaseExpenses.ToOutputExtendModel());
                SetSelectedRow();
                CanAddExpenses = false;
                CanChangeClassification = false;
                erditLoded = false;
            }
            catch (Exception ex)
            {

                _erpServices.LogError($"PurchaseInvoice / FormViewModel / GetEditExtendPurchaseWithDetailsById ", ItemSelectedRow, ex);
            }

        }
        #endregion
        /// <summary>
        /// Returns true only if the current user holds the purchase invoice edit permission.
        /// </summary>
        protected bool CanCreate()
        {
           return _currentUser.HasPermission(EnumPermission.Edite_Purchase_Invoice);
        }

    }
}
