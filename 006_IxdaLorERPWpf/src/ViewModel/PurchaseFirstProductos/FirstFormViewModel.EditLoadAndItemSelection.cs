/*
 * Loads a saved first-purchase invoice into the form for editing and refreshes measure units when
 * the selected item changes. GetEditExtendPurchaseWithDetailsById sets erditLoded, awaits
 * LoadAsync to fill the lookup lists, and then fetches the invoice through a service session. It
 * makes sure the invoice's account, inventory and payment method exist in their row lists before
 * selecting them, then copies the header totals and detail rows and locks supplier, classification
 * and expense editing. OnSelectedItemChange finds the selected item in ItemRows, swaps
 * MeasureUnitRows for that item's units, and picks a default unit and tab order depending on how
 * many units it has.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : NotifyPropertyChanged
    {
        public async Task GetEditExtendPurchaseWithDetailsById(Guid id)
        {
            try
            {
                // Raised before LoadAsync and lowered only at the end of the successful path, so
                // it covers the whole reload of lists and fields.
                erditLoded = true;
                await LoadAsync();
                Response<Core.Models.PurchaseInvoices.CustemExtendOutputModel> response;
                using (var _app = await _services.InitializeAsync(false))
                    response = await _app.FirstPurchaseInvoices.GetExtendPurchaseWithDetailsById(id);
                // On an invalid response the service shows the message and no form field is
                // touched.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The remaining balance only counts for certified invoices: a total of 500 with
                // 200 paid gives 300, while an uncertified invoice gives 0.
                _originalReminder =
                    response.Model.IsCertified
                        ? response.Model.TotalPurchaseLiby - response.Model.PaidValue
                        : 0.00m;

                _originalReminderAccountId = response.Model.TargetAccount.Key;

                // The invoice's account may be absent from the loaded list, so it is added first;
                // otherwise the lookup below would select null.
                if (AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault() == null) {
                    AccountRows.Add(response.Model.TargetAccount);
                }
                AcountSelectedRow = AccountRows.Where(i => i.Key == response.Model.TargetAccount.Key).FirstOrDefault();
                AccountSeacrchValue = response.Model.TargetAccount.Value;

                // The currency is rebuilt from the invoice's own currency fields rather than
                // picked from a list, so the stored exchange rate is kept.
                CurrencieSelectedRow = new Core.Models.Currencies.OutputModel
                {
                    Code = response.Model.Currency.Code,
                    ExchangeRate = response.Model.Currency.ExchangeRate,
                    Id = response.Model.Currency.Id,
                    IsEditable = response.Model.Currency.IsEditable,
                    Name = response.Model.Currency.Name
                };

                if (InventoryRows.Where(i => i.Key == response.Model.Inventory.Key).FirstOrDefault() == null){
                    InventoryRows.Add(response.Model.Inventory);
                }
                
                InventorySelectedRow = InventoryRows.Where(i => i.Key == response.Model.Inventory.Key).FirstOrDefault();
                if (PaymentMethodsRows.Where(i => i.Id == response.Model.PaymentAccount.Id).FirstOrDefault() == null)
                {
                    PaymentMethodsRows.Add(response.Model.PaymentAccount.ToCustomGrid());
                }

                PaymentMethodSelectedRow = PaymentMethodsRows.Where(p => p.Id == response.Model.PaymentAccount.Id).FirstOrDefault();


                Number = response.Model.Number;
                Classification = response.Model.Classification;
                Type = response.Model.Type;
                // The form date is set to today's date, not taken from the response.
                Date = DateTime.Now.Date;
                SupplierInvoiceDate = response.Model.SupplierInvoiceDate;
                ImagePath = response.Model.ImagePath;
                SupplierInvoiceNumber = response.Model.SupplierInvoiceNumber;
                Note = response.Model.Note;
                TotelPurchasePrice = response.Model.TotelPrice;
                PaidValue = Decimal.Round(response.Model.PaidValue,3);
                TotelPurchaseExpenses = response.Model.TotelExpenses;
                NewExchangeRate = response.Model.NewExchangeRate;
                TotelPurchasePriceee = response.Model.Total;

                TotelExpenses = TotelExchangeExpenses = Decimal.Round(response.Model.TotelExchangeExpenses,3);
                Id = response.Model.Id;
                // Sums the per-line reductions from the detail rows.
                Decimal discount = response.Model.PurchaseInvoicedetails.Sum(p => p.Reduction);

                // Keeps only the invoice-level part of the reduction: a total reduction of 50 with
                // line reductions of 20 gives 30.
                TotelReduction = response.Model.TotelReduction - discount;
                // The net uses the full reduction, so a price of 1000 with a reduction of 50 gives
                // 950.
                TotelPurchaseNet = response.Model.TotelPrice - response.Model.TotelReduction;
                TotalPurchaseNetLiby = Decimal.Round(response.Model.TotalPurchaseLiby,3);
                Certified = response.Model.IsCertified;
                TotelPurchaseReduction = response.Model.TotelReduction;
                // Replaces the detail grid contents with the invoice's lines converted to extended
                // output rows.
                PurchaseInvoiceDetailsRows.Replace(response.Model.PurchaseInvoicedetails.ToOutputExtendModel());
                SetSelectedRow();

                // Once an invoice is loaded for editing, expenses, supplier and classification can
                // no longer be changed.
                CanAddExpenses = false;
                CanChangeSupplier = false;
                CanChangeClassification = false;

                erditLoded = false;
            }
            catch (Exception ex)
            {
                // Errors are logged with the current item selection as context and are not
                // rethrown.
                _services.LogError("PurchaseInvoice / FormViewModel / GetEditExtendPurchaseWithDetailsById ", this.ItemSelectedRow, ex);
            }
        }
        /// <summary>
        /// Creation depends only on the current user holding the PurchaseAdd permission.
        /// </summary>
        protected Boolean CanCreate()
           => _currentUser.HasPermission(Core.EnumPermission.PurchaseAdd);

        private async Task OnSelectedItemChange()
        {
            if (ItemSelectedRow != null)
            {
                var selectedItem = ItemRows
                .Where(i => i.Item.Key == ItemSelectedRow.Item.Key)
                .FirstOrDefault();
                // If the selected item is not found in ItemRows, this stays null and the measure
                // unit list is left unchanged.
                var measureUnitRows = selectedItem
                    ?.ItemMeasureUnit.Select(x => x.MeasureUnit).ToList();

                if (measureUnitRows != null)
                {
                    MeasureUnitRows.Replace(measureUnitRows);
                
                    // With several units, the first unit whose Quantity exceeds 1 becomes the
                    // default, otherwise the first unit; for units of quantity 1 and 12, the 12
                    // unit is chosen.
                    if (ItemRows.Where(i => i.Item.Key == ItemSelectedRow.Item.Key).FirstOrDefault().ItemMeasureUnit.Count > 1)
                    {
                        MeasureUnitSelectedRow = (ItemRows.Where(i => i.Item.Key == ItemSelectedRow.Item.Key)
                            .FirstOrDefault().ItemMeasureUnit.Where(i=>i.Quantity>1).FirstOrDefault() ?? selectedItem.ItemMeasureUnit.First()).MeasureUnit;
                        // Marks the item as having two measure units, and the tab order is
                        // switched to match.
                        IsTwoMeasureUnit = true;
                        OrderTabIndex(true);
                    }
                    else
                    {
                        // With a single unit, that unit is selected and the single-unit tab order
                        // is used.
                        MeasureUnitSelectedRow = ItemRows.Where(i => i.Item.Key == ItemSelectedRow.Item.Key)
                            .FirstOrDefault().ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                        IsTwoMeasureUnit =false;
                        OrderTabIndex(false);
                    }
                }



                await Task.CompletedTask; // في حال لم تحتوِ على أي await فعلي
            }
        }


    }

}
