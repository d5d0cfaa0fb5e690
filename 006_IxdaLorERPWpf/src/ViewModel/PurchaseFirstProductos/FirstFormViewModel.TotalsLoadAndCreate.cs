/*
 * Keeps a first-purchase invoice form's row totals and invoice totals in step, and talks to the
 * application services to load lookups and save the invoice. The invoice-level reduction and the
 * exchange expenses are spread over the rows by each row's share of TotelPurchasePrice. Each pass
 * also recomputes the row's converted price from NewExchangeRate and the selected currency's rate.
 * TotelCalculation then adds the row values up into invoice totals and, for some new invoices,
 * into the paid value. LoadAsync fills the lookup grids and the default selections that the
 * calculations and CreateAsync later read, and SafeSaveAsync sends a save through an idempotency
 * key to either create or edit.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Reports;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TalroNex.MVVM.ViewModel;
using PurchaseInvoiceDetailsRow = IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.PurchaseInvoiceDetailsRow;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Gives each row its share of TotelReduction in TotelSingelReduction. Example: a row
        /// priced 10 with quantity 3 totals 30; with TotelPurchasePrice 120 and TotelReduction 12
        /// its share is 30/120*12 = 3.
        /// </summary>
        public void TotelReductionCalculation()
        {
            if (PurchaseInvoiceDetailsRows.Count > 0)
            {
                // A zero invoice total can't be a divisor, so this branch divides by one: the
                // share becomes the row total times TotelReduction, and the row's own Reduction is
                // added on top.
                if (TotelPurchasePrice == decimal.Zero)
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.TotelSingelReduction = ((item.TotallItemPrice / decimal.One) * TotelReduction) + item.Reduction;

                        // Converted unit price is the price at NewExchangeRate minus the row
                        // reduction at the currency's rate spread per unit. Example: price 10,
                        // rate 5, reduction 6, currency rate 5, quantity 3 gives 50 - 30/3 = 40.
                        // Quantity must be nonzero and CurrencieSelectedRow non-null.
                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        // Same figures for the whole row: 10*3*5 - 6*5 = 120, which equals the
                        // unit value 40 times quantity 3.
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
                else
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.TotelSingelReduction = (item.TotallItemPrice / TotelPurchasePrice) * TotelReduction;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
            }
        }

        /// <summary>
        /// Spreads TotelExchangeExpenses over the rows into Expenses using the same share rule.
        /// Example: a row total of 30 out of 120 with expenses of 20 gets 5.
        /// </summary>
        public void TotelExpensesCalculation()
        {
            if (PurchaseInvoiceDetailsRows.Count > 0)
            {
                // With a zero invoice total the divisor is one, so Expenses becomes the row total
                // times the whole expense amount.
                if (TotelPurchasePrice == decimal.Zero)
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.Expenses = (item.TotallItemPrice / decimal.One) * TotelExchangeExpenses;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
                else
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.Expenses = (item.TotallItemPrice / TotelPurchasePrice) * TotelExchangeExpenses;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);

                    }
                }
            }
        }

        /// <summary>
        /// Subtracts the share that TotelReductionCalculation added. It only returns
        /// TotelSingelReduction to the value without the share if TotelReduction and
        /// TotelPurchasePrice still hold the values used when the share was added.
        /// </summary>
        public void RemoveTotelReductionCalculation()
        {
            if (PurchaseInvoiceDetailsRows.Count > 0)
            {
                if (TotelPurchasePrice == decimal.Zero)
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        // In the zero-total case the subtraction leaves the row's own Reduction,
                        // which the adding pass had included.
                        item.TotelSingelReduction -= (item.TotallItemPrice / decimal.One) * TotelReduction;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
                else
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.TotelSingelReduction -= (item.TotallItemPrice / TotelPurchasePrice) * TotelReduction;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
            }
        }
        /// <summary>
        /// Assigns Expenses from the current TotelExchangeExpenses with the same formula as
        /// TotelExpensesCalculation rather than subtracting. The result therefore depends on the
        /// value TotelExchangeExpenses holds when this is called.
        /// </summary>
        public void RemoveTotelExpensesCalculation()
        {
            if (PurchaseInvoiceDetailsRows.Count > 0)
            {
                if (TotelPurchasePrice == decimal.Zero)
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.Expenses = (item.TotallItemPrice / decimal.One) * TotelExchangeExpenses;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);
                    }
                }
                else
                {
                    foreach (var item in PurchaseInvoiceDetailsRows)
                    {
                        item.TotallItemPrice = item.Price * item.Quantity;
                        item.Expenses = (item.TotallItemPrice / TotelPurchasePrice) * TotelExchangeExpenses;

                        item.PriceLiby = (item.Price * NewExchangeRate) - ((item.Reduction * CurrencieSelectedRow.ExchangeRate) / item.Quantity);
                        item.TotallItemPriceLiby = (item.Price * item.Quantity * NewExchangeRate) - (item.Reduction * CurrencieSelectedRow.ExchangeRate);

                    }
                }
            }
        }
        /// <summary>
        /// Reduction is applied before expenses. The two write separate fields, and each rewrites
        /// the converted prices from the same inputs.
        /// </summary>
        protected void Calculation()
        {
            TotelReductionCalculation();
            TotelExpensesCalculation();
        }
        protected void TotelItemReductionCalculation()
        {
            // Accumulates rather than assigns, so each call adds the current Reduction again.
            TotelItemReduction += Reduction;
        }

        protected void RemoveReductionAndExpenses()
        {
            RemoveTotelExpensesCalculation();
            RemoveTotelReductionCalculation();
        }
        /// <summary>
        /// Adds up the values the row passes produced, so it must run after them to see current
        /// figures.
        /// </summary>
        public void TotelCalculation()
        {
            // The invoice reduction is the sum of the row reductions plus the invoice-level
            // reduction. CreateAsync's reduction check relies on this total including
            // TotelReduction.
            TotelPurchaseReduction = PurchaseInvoiceDetailsRows.Sum(i => i.Reduction) + TotelReduction;
            TotelPurchaseExpenses = PurchaseInvoiceDetailsRows.Sum(i => i.Expenses);
            // Example: converted row totals of 120 and 80 with expenses of 20 give 200 - 20 = 180.
            TotalPurchaseNetLiby = PurchaseInvoiceDetailsRows.Sum(i => i.TotallItemPriceLiby) - TotelPurchaseExpenses;
            // PaidValue is filled in automatically only when erditLoded is false, the invoice is
            // cash and payment isn't delayed. It is the same net figure rounded to three decimals.
            if (!erditLoded && Classification == InvoiceClassification.Cash && Type != PaymentType.Delayed)
                PaidValue = decimal.Round(PurchaseInvoiceDetailsRows.Sum(i => i.TotallItemPriceLiby) - TotelPurchaseExpenses, 3);
            TotelPurchaseNet = TotelPurchasePrice - TotelPurchaseReduction;

            // A copy kept for CreateAsync's length check on the total.
            TotelPurchasePriceee = TotelPurchasePrice;
        }

        private void ConvertTotelExchangeExpenses()
        {
            TotelExpenses = TotelExchangeExpenses;
        }

        public async Task LoadAsync()
        {
            // The locker filter runs before the session check, so it runs even when no session is
            // open.
            await FilterLockerAsync();
            if (!_services.IsSessionOpen())
                return;

            try
            {
                using var app = await _services.InitializeAsync();
                var responseData = await app.FirstPurchaseInvoices.PreloadAsync();
                if (!responseData.IsValid)
                {
                    _services.DisplayMessage(responseData);
                    return;
                }

                // Replace swaps the grid contents with the preloaded lists. The selections below
                // are then taken from the new contents.
                PaymentMethodsRows.Replace(responseData.Model.PaymentMethods.ToCustomGrids());

                InventoryRows.Replace(responseData.Model.Inventorys);

                ExpenseCurrencieRows.Replace(responseData.Model.Currencies);

                AccountRows.Replace(responseData.Model.Accounts);

                // Defaults to the first account and first payment method. CreateAsync reads both
                // without null checks, so empty lists leave them null.
                AcountSelectedRow = AccountRows.FirstOrDefault();
                PaymentMethodSelectedRow = PaymentMethodsRows.FirstOrDefault();
                Number = responseData.Model.LastInvoiceNumber;

                // Both currency selections look for one fixed name. If no currency has it they
                // stay null, and CreateAsync then stops with the select-currency message.
                CurrencieSelectedRow = ExpenseCurrencieRows.Where(i => i.Name == "دينار").FirstOrDefault();
                ExpenseCurrencieSelectedRow = ExpenseCurrencieRows.Where(i => i.Name == "دينار").FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so callers awaiting this always complete
                // normally.
                _services.LogError($"PurchaseInvoice / LoadAsync ", null, ex);
            }

        }

        /// <summary>
        /// Refreshes the expense list; an invalid response is shown to the user and leaves
        /// ExpenseRows unchanged.
        /// </summary>
        public async Task GetExpensesAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var responseData = await app.PurchaseExpense.GetExpensesAsync();
                if (!responseData.IsValid)
                {
                    _services.DisplayMessage(responseData);
                    return;
                }
                ExpenseRows.Replace(responseData.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoice / GetExpensesByClassification ", null, ex);
            }
        }

        /// <summary>
        /// Chooses the action from Id and Certified: an empty Id creates, a certified one edits, an
        /// uncertified one takes the uncertified edit path. The current IdempotentId goes to
        /// SafeExcuteAsync as the key.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            var key = IdempotentId;
            if (Id == default)
            {
                await _services.SafeExcuteAsync(CreateAsync, key);
            }
            else if (Id != default && Certified)
            {
                await _services.SafeExcuteAsync(EditAsync, key);
            }
            else if (Id != default && !Certified)
            {
                await _services.SafeExcuteAsync(EditSaveUnCertifiedAsync, key);
            }
        }

        public async Task CreateAsync(Guid idempotentId)
        {
            if (!_services.IsSessionOpen())
                return;

            // A key that no longer matches IdempotentId means a stale request, so it returns
            // without saving.
            if (idempotentId != IdempotentId)
                return;

            var model = new InputModel();
            try
            {
                // Disables the command during the save. The finally block turns it back on after
                // every path inside the try, including the early validation returns.
                CanExcute = false;
                if (Id != default)
                {
                    _services.DisplayMessage(Messages.ClearForm);
                    return;
                }

                if (CurrencieSelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectCurrencies);
                    return;
                }

                if (InventorySelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectInventory);
                    return;
                }

                // Example: price 100 with row reductions of 10 and TotelReduction 40 gives 40
                // against 100-50 = 50, which passes. TotelReduction 50 gives 50 against 100-60 =
                // 40, which fails.
                if (TotelReduction > TotelPurchasePrice - TotelPurchaseReduction)
                {
                    _services.DisplayMessage(Messages.TotelReductionMustBelessThanTotelPrice);
                    return;
                }

                if (PurchaseInvoiceDetailsRows.Count < 1)
                {
                    _services.DisplayMessage(Messages.TheInvoiceWasEmpty);
                    return;
                }

                if (PaidValue > TotalPurchaseNetLiby)
                {
                    _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotelNet);
                    return;
                }

                // A delayed payment may not be fully paid at creation.
                if (PaidValue == TotalPurchaseNetLiby && Type == PaymentType.Delayed)
                {
                    _services.DisplayMessage(Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                    return;
                }

                if (PurchaseInvoiceDetailsRows.Any(p => p.Net < 0))
                {
                    _services.DisplayMessage(Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                    return;
                }

                // Length counts the printed characters, including the decimal point and any sign.
                // For example, 1234567890123.45 has 16 characters and is rejected.
                if (decimal.Round(TotelPurchasePriceee, 3).ToString().Length > 15)
                {
                    _services.DisplayMessage(Messages.TotalPurshaseShouldLessThan15);
                    return;
                }

                // If the user declines the confirmation, the method returns without saving.
                if (TotelExchangeExpenses > 0 && !_services.Confirm(Messages.ExpensesWillBeDeductedFromThePaymentMethod))
                    return;

                // AcountSelectedRow and PaymentMethodSelectedRow are read without null checks. If
                // either is null, the exception goes to the catch below and is logged.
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
                // Multiplying by 1.0m keeps the value but gives it at least one decimal place of
                // scale, so 5 becomes 5.0.
                model.PaidValue = PaidValue * 1.0m;
                model.TotelNet = TotelPurchaseNet;
                model.TotelExpenses = TotelPurchaseExpenses;
                model.TotalPurchaseLiby = TotalPurchaseNetLiby;
                model.NewExchangeRate = NewExchangeRate;
                // Every invoice saved through this method is sent as certified.
                model.Certified = true;
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                model.PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces();
                model.PurchaseExpenses = PurchaseExpenseGridRows.ToModels();

                // Keeps the chosen calendar day but stamps it with the current time of day to the
                // second. A form day with the clock at 14:05:09 is saved at that time on that day.
                var t = DateTime.Now;
                var curretTime = new TimeSpan(t.Hour, t.Minute, t.Second);
                var mergedDateTime = new DateTime(Date.Year, Date.Month, Date.Day,
                            curretTime.Hours, curretTime.Minutes, curretTime.Seconds);
                model.Date = mergedDateTime;
                Response responseData;
                using var app = await _services.InitializeAsync();
                // Forms not opened from the near-finish flow save a certified invoice. The other
                // flow saves an uncertified port-procedure invoice and closes the form afterwards.
                if (IsNotFromNearFinash)
                {
                    if (!Certified && Id != Guid.Empty)
                    {
                        responseData = await app.FirstPurchaseInvoices.SetCertifiedAsync(model, Id);
                    }
                    else
                    {
                        responseData = await app.FirstPurchaseInvoices.CreateCertifiedAsync(model);
                    }

                }
                else
                {
                    responseData = await app.FirstPurchaseInvoices.CreatePortProcedureInvoiceUncertifiedAsync(model);
                }

                // The response message is shown whether the save succeeded or failed.
                _services.DisplayMessage(responseData);

                if (!responseData.IsValid)
                    return;

                // Selected rows that have a barcode get a barcode report after a successful save.
                var invoidces = PurchaseInvoiceDetailsRows.Where(i => i.IsSelected == true && !string.IsNullOrWhiteSpace(i.Barcode)).ToList();

                if (invoidces.Count() > 0)
                {
                    var report = new BarcodeReport(invoidces);
                    report.Show();
                }

                // Refreshes the invoice index only when the form was opened from it.
                if (_fromIndex)
                    await _indexViewModel.LoadAsync();

                if (!(IsNotFromNearFinash) && CloseFrom != null)
                    CloseFrom(this, null);

                // Clearing happens only after a successful save, so a failed save keeps the user's
                // entries.
                await ClearAsync();

            }
            catch (Exception ex)
            {
                // The partly built model is logged with the error to help rebuild what was being
                // saved.
                _services.LogError($"PurchaseInvoices / CreatAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
    }
}
