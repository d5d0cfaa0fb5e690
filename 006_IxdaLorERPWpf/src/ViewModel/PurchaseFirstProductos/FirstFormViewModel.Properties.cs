/*
 * Holds the bindable state of a purchase invoice form view model and the chains of work its
 * setters start. Most setters store a field and raise OnPropertyChange, and some also notify
 * properties whose getters compute from other state, such as StrPriceLiby or the inverse
 * visibility flags. Item entry runs from SelectedProductSearch, which resets the item state,
 * through ItemSeacrchValue, which starts FilterItemAsync, to ItemSelectedRow and
 * MeasureUnitSelectedRow, which start OnSelectedItemChange and GetPriceByMeasureUnitIdAndItemId
 * without awaiting them. The TotelReduction and TotelExpenses setters rebuild the totals in a
 * fixed order, and PaidValue, TotalPurchaseNetLiby and PreviousBalance each start
 * GetNextAccountBalanceAsync. Layout values come from the PurchaseInvoiceViewType setting through
 * HidenBottenByPurchaseInvoiceViewType and OrderTabIndex.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Extension.TrimDecimalExtensions;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Assigning a new collection raises a change notification for this property. Adding or
        /// removing rows in the existing collection is reported by ObservableCollection itself, so
        /// the setter does not run for those changes.
        /// </summary>
        public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailsRows
        {
            get
            {
                return _purchaseInvoiceDetailsRows;
            }
            set
            {
                _purchaseInvoiceDetailsRows = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceDetailsRows));
            }
        }

        /// <summary>
        /// Selecting a row copies its price and quantity into the edit fields and shows the
        /// second-unit quantity editor only for two-unit items. Clearing the selection turns price
        /// editing off and leaves the edit fields unchanged.
        /// </summary>
        public PurchaseInvoiceDetailsRow PurchaseInvoiceSelectedRow
        {
            get
            {
                return _purchaseInvoiceSelectedRow;
            }
            set
            {
                // The field is stored and notified before the edit fields are filled, so the
                // getter that the following lines read already returns the new row.
                _purchaseInvoiceSelectedRow = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceSelectedRow));
                if (PurchaseInvoiceSelectedRow != null)
                {
                    CanChangePrice = true;
                    EditPrice = PurchaseInvoiceSelectedRow.Price;
                    // The raw row quantity is stored, but the EditQuantity getter trims its
                    // decimals on read, so the view can show a shorter number than the row holds.
                    EditQuantity = PurchaseInvoiceSelectedRow.Quantity;
                    // Setting the visibility flag also makes its setter notify
                    // IsNotTwoMeasureUnitForEditQuantityVisbilty, so both quantity editors switch
                    // together.
                    if (PurchaseInvoiceSelectedRow.IsTwoMeasureUnit)
                    {
                        IsTwoMeasureUnitForEditQuantityVisbilty = true;
                    }
                    else
                    {
                        IsTwoMeasureUnitForEditQuantityVisbilty = false;
                    }
                }
                else
                {
                    CanChangePrice = false; ;
                }
            }
        }

        /// <summary>
        /// The getter always derives its value from Price and CurrntQuantityOfBox. The bound view
        /// refreshes it through the change notifications that Price and CurrntQuantityOfBox raise.
        /// </summary>
        public string StrPriceLiby
        {
            get
            {

                // The piece price is shown only for items with two measure units and more than one
                // piece per box. For example, Price 12 with 5 pieces per box gives 2.400, rounded
                // to 3 decimals. Otherwise the result is empty.
                if (IsTwoMeasureUnit && CurrntQuantityOfBox > 1)
                {
                    // decimal.Round uses banker's rounding by default, so a midpoint goes to the
                    // even digit. For example, Price 0.05 with 4 pieces per box gives 0.0125,
                    // which rounds to 0.012. ToString uses the current culture, so the decimal
                    // separator follows the user's settings. The guard above makes the divisor at
                    // least 2.
                    return decimal.Round(Price / CurrntQuantityOfBox, 3).ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                _strPriceLiby = value;
                OnPropertyChange(this, nameof(StrPriceLiby));
            }
        }

        public string StrBoxPrice
        {
            get
            {
                return _strBoxPrice;
            }
            set
            {
                _strBoxPrice = value;
                OnPropertyChange(this, nameof(StrBoxPrice));
            }
        }

        public int CurrntQuantityOfBox
        {
            get
            {
                return _currntQuantityOfBox;
            }
            set
            {
                // StrPriceLiby and StrPiceOfBox are both computed from this value, so they are
                // notified here too.
                _currntQuantityOfBox = value;
                OnPropertyChange(this, nameof(CurrntQuantityOfBox));
                OnPropertyChange(this, nameof(StrPriceLiby));
                OnPropertyChange(this, nameof(StrPiceOfBox));

            }
        }

        /// <summary>
        /// The getter always returns the current box quantity as text.
        /// </summary>
        public string StrPiceOfBox
        {
            get
            {
                return CurrntQuantityOfBox.ToString();
            }
            set
            {
                _strPiceOfBox = value;
                OnPropertyChange(this, nameof(StrPiceOfBox));
            }
        }

        public bool IsTwoMeasureUnitForEditQuantityVisbilty
        {
            get
            {
                return _isTwoMeasureUnitForEditQuantityVisbilty;
            }
            set
            {
                _isTwoMeasureUnitForEditQuantityVisbilty = value;
                OnPropertyChange(this, nameof(IsTwoMeasureUnitForEditQuantityVisbilty));
                // IsNotTwoMeasureUnitForEditQuantityVisbilty computes its value from this flag, so
                // this extra notification is what makes a bound view re-read it.
                OnPropertyChange(this, nameof(IsNotTwoMeasureUnitForEditQuantityVisbilty));

            }
        }

        /// <summary>
        /// Always the inverse of IsTwoMeasureUnitForEditQuantityVisbilty. That setter raises the
        /// notification for both properties.
        /// </summary>
        public bool IsNotTwoMeasureUnitForEditQuantityVisbilty
        {
            get
            {
                return !IsTwoMeasureUnitForEditQuantityVisbilty;
            }
            set
            {
                _isNotTwoMeasureUnitForEditQuantityVisbilty = value;
                OnPropertyChange(this, nameof(IsNotTwoMeasureUnitForEditQuantityVisbilty));

            }
        }

        /// <summary>
        /// This total and the next two are stored in fields named _itemTotel…, not after the
        /// properties. Code that writes those fields directly skips the change notification.
        /// </summary>
        public decimal TotelPurchaseReduction
        {
            get
            {
                return _itemTotelReduction;
            }
            set
            {
                _itemTotelReduction = value;
                OnPropertyChange(this, nameof(TotelPurchaseReduction));
            }
        }

        public decimal TotelPurchaseExpenses
        {
            get
            {
                return _itemTotelExpenses;
            }
            set
            {
                _itemTotelExpenses = value;
                OnPropertyChange(this, nameof(TotelPurchaseExpenses));
            }
        }

        public decimal TotelPurchaseNet
        {
            get
            {
                return _itemTotelNet;
            }
            set
            {
                _itemTotelNet = value;
                OnPropertyChange(this, nameof(TotelPurchaseNet));
            }
        }

        /// <summary>
        /// PaidValue, TotalPurchaseNetLiby and PreviousBalance each start
        /// GetNextAccountBalanceAsync from their setters. Setting all three in a row therefore
        /// starts three runs, and no setter waits for any of them.
        /// </summary>
        public decimal PaidValue
        {
            get
            {
                return _paidValue;
            }
            set
            {
                _paidValue = value;
                OnPropertyChange(this, nameof(PaidValue));
                // Starts the next balance recalculation without awaiting it, so the setter returns
                // before the balance is updated.
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }

        public bool IsPaidValue
        {
            get
            {
                return _isPaidValue;
            }
            set
            {
                _isPaidValue = value;
                OnPropertyChange(this, nameof(IsPaidValue));
            }
        }

        /// <summary>
        /// The setter has no equality check, so assigning the current value again still runs every
        /// removal and recalculation step below.
        /// </summary>
        public decimal TotelReduction
        {
            get
            {
                return _totelReduction;
            }
            set
            {
                // The reduction already in the totals is removed first, while the field still
                // holds the old value. The new value is stored only after that, and the totals are
                // then rebuilt from it.
                RemoveTotelReductionCalculation();
                _totelReduction = value;
                OnPropertyChange(this, nameof(TotelReduction));
                // TotelPriceWithExpenses has to be computed before NewExchangeRateCalculation,
                // because the rate divides that total.
                TotelPriceWithExpensesCalculation();
                NewExchangeRateCalculation();
                TotelReductionCalculation();
                // TotelCalculation runs last, after the exchange rate and the reduction totals
                // have been rebuilt from the new value.
                TotelCalculation();
            }
        }
        public decimal TotelExpenses
        {
            get
            {
                return _totelExpenses;
            }
            set
            {
                // The effect of the current expenses is recalculated and removed while the field
                // still holds the old value. The new value is stored only after that.
                NewExchangeRateCalculation();
                TotelExpensesCalculation();
                RemoveTotelExpensesCalculation();
                _totelExpenses = value;
                OnPropertyChange(this, nameof(TotelExpenses));
                // From here on, every step uses the new expenses value. TotelPriceWithExpenses has
                // to be computed before NewExchangeRate, because the rate is derived from it.
                TotelPriceWithExpensesCalculation();
                NewExchangeRateCalculation();
                TotelExpensesCalculation();
                // As in TotelReduction, TotelCalculation comes last, so it reads the rate and
                // expense totals already computed from the new expenses.
                TotelCalculation();
            }
        }

        public decimal TotelItemReduction
        {
            get
            {
                return _totelItemReduction;
            }
            set
            {
                _totelItemReduction = value;
                OnPropertyChange(this, nameof(TotelItemReduction));
            }
        }

        public bool IsPrint
        {
            get
            {
                return _isPrint;
            }
            set
            {
                _isPrint = value;
                OnPropertyChange(this, nameof(IsPrint));
            }
        }

        public bool CanAddExpenses
        {
            get
            {
                return _canAddExpenses;
            }
            set
            {
                _canAddExpenses = value;
                OnPropertyChange(this, nameof(CanAddExpenses));
            }
        }

        /// <summary>
        /// Written by TotelPriceWithExpensesCalculation. NewExchangeRateCalculation divides this
        /// value, so a rate computed before it is refreshed uses the old total.
        /// </summary>
        public decimal TotelPriceWithExpenses
        {
            get
            {
                return _totelPriceWithExpenses;
            }
            set
            {
                _totelPriceWithExpenses = value;
                OnPropertyChange(this, nameof(TotelPriceWithExpenses));
            }
        }

        /// <summary>
        /// Written by NewExchangeRateCalculation from TotelPriceWithExpenses and
        /// TotelPurchasePrice. The worked example there shows a total of 4700 over a purchase of
        /// 1000 giving 4.7.
        /// </summary>
        public decimal NewExchangeRate
        {
            get
            {
                return _newExchangeRate;
            }
            set
            {
                _newExchangeRate = value;
                OnPropertyChange(this, nameof(NewExchangeRate));
            }
        }

        public decimal TotalPurchaseNetLiby
        {
            get
            {
                return _totelPurchaseNetLiby;
            }
            set
            {
                _totelPurchaseNetLiby = value;
                OnPropertyChange(this, nameof(TotalPurchaseNetLiby));
                // Changing the local-currency net total also starts a balance recalculation
                // without awaiting it.
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }

        /// <summary>
        /// The calculations in this file read TotelPurchasePrice, not this property. A value set
        /// here does not enter the reduction, expense or rate steps.
        /// </summary>
        public decimal TotelPurchasePriceee { get => totelPurchasePriceee; set { totelPurchasePriceee = value; OnPropertyChange(this, nameof(TotelPurchasePriceee)); } }

        #region ItemTextBoxEntery
        /// <summary>
        /// Set to null whenever SelectedProductSearch changes, together with the rest of the item
        /// entry state.
        /// </summary>
        public String ItemBarcode
        {
            get
            {
                return _itemBarcode;
            }
            set
            {
                _itemBarcode = value;
                OnPropertyChange(this, nameof(ItemBarcode));
            }
        }
        /// <summary>
        /// A plain auto-property: setting it raises no change notification, so a binding to it does
        /// not refresh by itself.
        /// </summary>
        public Guid ItemId { get; set; }
        /// <summary>
        /// Opens a scope from _services, calls Item.FilterLockerAsync with an empty filter string
        /// and passes the returned model to LockerRows.Replace. An invalid response is shown
        /// through DisplayMessage and leaves LockerRows as it was. Any exception is logged and
        /// swallowed, so a caller awaiting this method never sees a failure.
        /// </summary>
        private async Task FilterLockerAsync()
        {
            try
            {

                // The using block disposes the scope when it ends, also on the early return after
                // an invalid response.
                using (var app = await _services.InitializeAsync(false))
                {
                    var responseItemLocation = await app.Item.FilterLockerAsync(string.Empty);
                    if (!responseItemLocation.IsValid)
                    {
                        _services.DisplayMessage(responseItemLocation);
                        return;
                    }

                    // This runs only after the validity check passes, so an invalid response never
                    // changes the locker list.
                    LockerRows.Replace(responseItemLocation.Model);

                }
            }
            catch (Exception ex)
            {
                // The log call passes null as its second argument and the caught exception as its
                // third.
                _services.LogError($"Item / FilterLockerAsync ", null, ex);
            }
        }
        #endregion

        #region SelectedProductSearch
        /// <summary>
        /// Changing the search mode clears the current item, its units, the search text and the
        /// prices before the matching combo box is shown. OrigenNumber and unknown modes leave the
        /// visibilities as they were.
        /// </summary>
        public Core.Models.Enums.ItemDamages.ProductSearch SelectedProductSearch
        {
            get
            {
                return _selectedProductSearch;
            }
            set
            {
                // Stored without a change notification for this property. The view reacts through
                // the resets and visibility flags set below.
                _selectedProductSearch = value;
                // MeasureUnitRows and ItemRows are cleared in place, not replaced, so views bound
                // to these same collection instances see the removals.
                MeasureUnitRows.Clear();
                // This goes through the search text setter. If the text was not already null, that
                // setter nulls ItemSelectedRow, clears the units and zeroes both sale prices
                // itself. The explicit resets that follow cover the case where the text was
                // already null and the setter's guard skips all work.
                ItemSeacrchValue = null;
                ItemBarcode = null;
                ItemRows.Clear();
                ItemSelectedRow = null;
                PiceSalePrice = decimal.Zero;
                BoxSalePrice = decimal.Zero;
                // This goes through the Price setter, so ReapplyMarginOnCostChange and the
                // ProfitPercentage and StrPriceLiby notifications run with a cost of zero.
                Price = decimal.Zero;
                switch (SelectedProductSearch)
                {
                    case Core.Models.Enums.ItemDamages.ProductSearch.ByBarcode:
                        // In both handled modes all three combo flags are assigned, so exactly one
                        // of the barcode and name combos is visible afterwards and the origin
                        // number combo is hidden.
                        CmbBarcodeVisibility = true;
                        CmbNameVisibility = false;
                        CmbOrigenNumberVisibility = false;

                        break;
                    case Core.Models.Enums.ItemDamages.ProductSearch.ByName:
                        CmbNameVisibility = true;
                        CmbBarcodeVisibility = false;
                        CmbOrigenNumberVisibility = false;
                        break;
                    case Core.Models.Enums.ItemDamages.ProductSearch.OrigenNumber:
                        break;
                    default:
                        break;
                }
                // Raised after the reset, so handlers see the cleared state.
                OnCreateInvoiceComplete();

            }
        }

        /// <summary>
        /// This flag and the next two are set together by SelectedProductSearch. Its OrigenNumber
        /// and default cases assign none of them.
        /// </summary>
        public bool CmbBarcodeVisibility
        {
            get
            {
                return _cmbBarcodeVisibility;
            }
            set
            {
                _cmbBarcodeVisibility = value;
                OnPropertyChange(this, nameof(CmbBarcodeVisibility));
            }
        }
        public bool CmbNameVisibility
        {
            get
            {
                return _cmbNameVisibility;
            }
            set
            {
                _cmbNameVisibility = value;
                OnPropertyChange(this, nameof(CmbNameVisibility));
            }
        }
        public bool CmbOrigenNumberVisibility
        {
            get
            {
                return _cmbOrigenNumberVisibility;
            }
            set
            {
                _cmbOrigenNumberVisibility = value;
                OnPropertyChange(this, nameof(CmbOrigenNumberVisibility));
            }
        }
        #endregion
        #region ComboBox
        /// <summary>
        /// The ItemSelectedRow setter checks this collection's Count. With an empty list, a
        /// non-null selection still copies the alert and sizing flags but starts no unit load and
        /// leaves the search text unchanged.
        /// </summary>
        public ObservableCollection<MeasureUnitWQuntityModelCostom> ItemRows
        {
            get
            {
                return _itemRows;
            }
            set
            {
                _itemRows = value;
                OnPropertyChange(this, nameof(ItemRows));
            }
        }

        public ObservableCollection<MeasureUnitWQuntityModelCostom> OrigenNumberRows
        {
            get
            {
                return _origenNumberRows;
            }
            set
            {
                _origenNumberRows = value;
                OnPropertyChange(this, nameof(OrigenNumberRows));
            }
        }

        /// <summary>
        /// Measure units are loaded only while the item list holds rows. The item's name is copied
        /// into the search text, and the ItemSeacrchValue setter skips filtering when the text
        /// equals the selected item's value, which avoids a new search.
        /// </summary>
        public MeasureUnitWQuntityModelCostom ItemSelectedRow
        {
            get
            {
                return _itemSelectedRow;
            }
            set
            {

                _itemSelectedRow = value;
                OnPropertyChange(this, nameof(ItemSelectedRow));
                if (ItemSelectedRow != null)
                {
                    // These two copies run for any non-null selection, even when ItemRows is empty
                    // and the block below is skipped.
                    alertInPurchase = ItemSelectedRow.AlertInPurchase;
                    IsSizingVisibility = ItemSelectedRow.IsSizing;
                }
                if (ItemSelectedRow != null && ItemRows.Count > 0)
                {
                    // Starts without awaiting. The unit list fills in later.
                    OnSelectedItemChange().GetAwaiter();
                    // Because this text is not empty, the clearing branch of the search setter
                    // does not run either, so the selection just made is kept.
                    ItemSeacrchValue = ItemSelectedRow.Item.Value;
                    CurrentItem = ItemSelectedRow.Item.Value;
                }

            }
        }

        /// <summary>
        /// Cleared in place when the search mode changes and when the item search text becomes null
        /// or empty.
        /// </summary>
        public ObservableCollection<MeasureUnitModel> MeasureUnitRows
        {
            get
            {
                return _measureUnitRows;
            }
            set
            {
                _measureUnitRows = value;
                OnPropertyChange(this, nameof(MeasureUnitRows));
            }
        }
        /// <summary>
        /// The box quantity is copied before the price lookup starts, so StrPriceLiby divides by
        /// the new unit's quantity. The price is fetched without awaiting. IsDropDown is true only
        /// while no unit is selected.
        /// </summary>
        public MeasureUnitModel MeasureUnitSelectedRow
        {
            get
            {
                return _measureUnitSelectedRow;
            }
            set
            {
                _measureUnitSelectedRow = value;
                if (MeasureUnitSelectedRow != null)
                {
                    // This goes through the CurrntQuantityOfBox setter, which notifies
                    // StrPriceLiby and StrPiceOfBox with the new unit's quantity.
                    CurrntQuantityOfBox = MeasureUnitSelectedRow.QuantityOfBox;
                    GetPriceByMeasureUnitIdAndItemId().GetAwaiter();
                    IsDropDown = false;
                }
                else
                    IsDropDown = true;
                // The selection is notified only after the box quantity and IsDropDown are set, so
                // handlers of this notification already see both.
                OnPropertyChange(this, nameof(MeasureUnitSelectedRow));
                // Price is notified here because the view shows it next to the unit, even though
                // the lookup may still be running.
                OnPropertyChange(this, nameof(Price));
            }
        }
        #endregion

        public bool IsDropDown
        {
            get
            {
                return _isDropDown;
            }
            set
            {
                _isDropDown = value;
                OnPropertyChange(this, nameof(IsDropDown));
            }
        }





        public decimal Reduction
        {
            get
            {
                return _reduction;
            }
            set
            {
                _reduction = value;
                OnPropertyChange(this, nameof(Reduction));
            }
        }
        /// <summary>
        /// TotelPriceCalculation multiplies this value by Price, so both must hold the current
        /// line's values when that method runs.
        /// </summary>
        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
                OnPropertyChange(this, nameof(Quantity));
            }
        }

        public decimal Expenses
        {
            get
            {
                return _expenses;
            }
            set
            {
                _expenses = value;
                OnPropertyChange(this, nameof(Expenses));
            }
        }
        /// <summary>
        /// A new cost reapplies the margin, then the profit percentage and the per-piece price are
        /// refreshed.
        /// </summary>
        public decimal Price
        {
            get
            {
                return _price;
            }
            set
            {
                // The field is stored before ReapplyMarginOnCostChange runs, so that call reads
                // the new cost.
                _price = value;
                OnPropertyChange(this, nameof(Price));
                ReapplyMarginOnCostChange();
                // ProfitPercentage is notified after ReapplyMarginOnCostChange, so a view that
                // re-reads it sees whatever state that call left.
                OnPropertyChange(this, nameof(ProfitPercentage));

                OnPropertyChange(this, nameof(StrPriceLiby));


            }
        }
        public DateTime? ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                _expiryDate = value;
                OnPropertyChange(this, nameof(ExpiryDate));
            }
        }

        /// <summary>
        /// Day, Month and Year are separate integers. Nothing in these setters checks their ranges
        /// or combines them into ExpiryDate.
        /// </summary>
        public int Day
        {
            get
            {
                return _day;
            }
            set
            {
                _day = value;
                OnPropertyChange(this, nameof(Day));
            }
        }
        public int Month
        {
            get
            {
                return _month;
            }
            set
            {
                _month = value;
                OnPropertyChange(this, nameof(Month));
            }

        }
        public int Year
        {
            get
            {
                return _year;
            }
            set
            {
                _year = value;
                OnPropertyChange(this, nameof(Year));
            }
        }

        /// <summary>
        /// Set to true when an invoice row is selected and to false when the selection is cleared.
        /// </summary>
        public bool CanChangePrice
        {
            get
            {
                return _canChangePrice;
            }
            set
            {
                _canChangePrice = value;
                OnPropertyChange(this, nameof(CanChangePrice));
            }
        }

        /// <summary>
        /// Filled from the selected row's Price when a row is selected. It is left unchanged when
        /// the selection is cleared.
        /// </summary>
        public decimal EditPrice
        {
            get
            {
                return _editPrice;
            }
            set
            {
                _editPrice = value;
                OnPropertyChange(this, nameof(EditPrice));
            }
        }

        #region EditQuantity
        /// <summary>
        /// The getter trims the decimals on read. The setter raises a change notification.
        /// </summary>
        public decimal EditQuantity
        {
            get
            {
                // Only the returned value is trimmed. _editQuantity keeps the exact value that was
                // set.
                return _editQuantity.TrimDecimal();
            }
            set
            {
                _editQuantity = value;
                OnPropertyChange(this, nameof(EditQuantity));
            }
        }
        #endregion

        /// <summary>
        /// Unlike most properties here, this setter raises no change notification, and the same
        /// holds for IsEditQuantity below.
        /// </summary>
        public bool IsEditPrice
        {
            get
            {
                return _isEditPrice;
            }
            set
            {
                _isEditPrice = value;
            }
        }

        public bool IsEditQuantity
        {
            get
            {
                return _isEditQuantity;
            }
            set
            {
                _isEditQuantity = value;
            }
        }

        /// <summary>
        /// StrPriceLiby reads this flag, but this setter notifies only IsTwoMeasureUnit. The piece
        /// price shown refreshes the next time Price or CurrntQuantityOfBox is set.
        /// </summary>
        public bool IsTwoMeasureUnit
        {
            get
            {
                return _isTwoMeasureUnit;
            }
            set
            {
                _isTwoMeasureUnit = value;
                OnPropertyChange(this, nameof(IsTwoMeasureUnit));
            }

        }

        public KeyValuePair ExpenseSelectedRow
        {
            get
            {
                return _expenseSelectedRow;
            }
            set
            {
                _expenseSelectedRow = value;
                OnPropertyChange(this, nameof(ExpenseSelectedRow));
            }
        }

        /// <summary>
        /// Set to the selected item's Item.Value at the same time as the search text.
        /// </summary>
        public string CurrentItem
        {
            get
            {
                return _currentItem;
            }
            set
            {
                _currentItem = value;
                OnPropertyChange(this, nameof(CurrentItem));
            }
        }

        public ObservableCollection<PurchaseExpenseGridRow> PurchaseExpenseGridRows
        {
            get
            {
                return _purchaseExpenseGridRows;
            }
            set
            {
                _purchaseExpenseGridRows = value;
                OnPropertyChange(this, nameof(PurchaseExpenseGridRows));
            }
        }
        public PurchaseExpenseGridRow PurchaseExpenseSelectedRow
        {
            get
            {
                return _purchaseExpenseSelectedRow;
            }
            set
            {
                _purchaseExpenseSelectedRow = value;
                OnPropertyChange(this, nameof(PurchaseExpenseSelectedRow));
            }
        }

        /// <summary>
        /// Setting this converts the expenses at once through ConvertTotelExchangeExpenses.
        /// </summary>
        public decimal TotelExchangeExpenses
        {
            get
            {
                return _totelExchangeExpenses;
            }
            set
            {
                // The field is stored before ConvertTotelExchangeExpenses runs.
                // TotelPriceWithExpensesCalculation adds this amount after the currency
                // conversion, without multiplying it by the rate.
                _totelExchangeExpenses = value;
                OnPropertyChange(this, nameof(TotelExchangeExpenses));
                ConvertTotelExchangeExpenses();
            }
        }

        public ObservableCollection<KeyValuePair> ExpenseRows
        {
            get
            {
                return _expenseRows;
            }
            set
            {
                _expenseRows = value;
                OnPropertyChange(this, nameof(ExpenseRows));
            }
        }

        public ObservableCollection<OutputModel> ExpenseCurrencieRows
        {
            get
            {
                return _expenseCurrencieRows;
            }
            set
            {
                _expenseCurrencieRows = value;
                OnPropertyChange(this, nameof(ExpenseCurrencieRows));
            }
        }
        public OutputModel ExpenseCurrencieSelectedRow
        {
            get
            {
                return _expenseCurrencieSelectedRow;
            }
            set
            {
                _expenseCurrencieSelectedRow = value;
                OnPropertyChange(this, nameof(ExpenseCurrencieSelectedRow));

            }
        }

        public decimal Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChange(this, nameof(Value));
            }
        }

        #region ItemSeacrchValue
        /// <summary>
        /// The equality guard stops repeated sets from starting a new search. Filtering is skipped
        /// for blank text and for text equal to the selected item's value. Empty or null text
        /// clears the selection, the units and both sale prices.
        /// </summary>
        public string ItemSeacrchValue
        {
            get
            {
                return _itemSeacrchValue;
            }
            set
            {
                // The guard compares with the stored text, so setting the same string again does
                // nothing, not even a notification.
                if (ItemSeacrchValue != value)
                {
                    _itemSeacrchValue = value;
                    // The filter starts before the notification and is not awaited, so ItemRows
                    // fills after the setter has returned.
                    if (!string.IsNullOrWhiteSpace(ItemSeacrchValue) && ItemSelectedRow?.Item.Value != value)
                        FilterItemAsync().GetAwaiter();
                    // This check uses IsNullOrEmpty while the filter check uses
                    // IsNullOrWhiteSpace, so text such as " " neither starts a search nor clears
                    // the selection.
                    if (string.IsNullOrEmpty(ItemSeacrchValue))
                    {
                        // For null the ItemSelectedRow setter only stores and notifies, so the
                        // units and prices have to be reset here.
                        ItemSelectedRow = null;
                        MeasureUnitRows.Clear();
                        BoxSalePrice = decimal.Zero;
                        PiceSalePrice = decimal.Zero;
                    }
                    // The notification comes after the clearing, so a view refreshing on it
                    // already sees the cleared item state.
                    OnPropertyChange(this, nameof(ItemSeacrchValue));
                }

            }
        }
        #endregion


        #region AccountSeacrchValue
        /// <summary>
        /// Same guard as for the item search. A search runs only for non-blank text that differs
        /// from the selected account's value.
        /// </summary>
        public string AccountSeacrchValue
        {
            get
            {
                return _accountSeacrchValue;
            }
            set
            {
                if (AccountSeacrchValue != value)
                {
                    _accountSeacrchValue = value;
                    // Unlike the item search, the notification here is raised before the search
                    // starts, and empty text clears nothing.
                    OnPropertyChange(this, nameof(AccountSeacrchValue));
                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue) && AcountSelectedRow?.Value != value)
                        FilterAccountAsync().GetAwaiter();
                }

            }
        }
        #endregion

        public bool CanExcute
        {
            get
            {
                return _canExcute;
            }
            set
            {
                _canExcute = value;

                OnPropertyChange(this, nameof(CanExcute));
            }

        }

        #region MeasureUnit

        /// <summary>
        /// Set to false by the SecondPurchaseInvoiceView and FourdPurchaseInvoiceView layouts. The
        /// setter also notifies UnMeasureUnit, which has no setter and computes from this flag.
        /// </summary>
        public bool MeasureUnit
        {
            get
            {
                return _measureUnit;
            }
            set
            {
                _measureUnit = value;
                OnPropertyChange(this, nameof(MeasureUnit));
                OnPropertyChange(this, nameof(UnMeasureUnit));
            }

        }

        /// <summary>
        /// Always the inverse of MeasureUnit. The MeasureUnit setter notifies both properties.
        /// </summary>
        public bool UnMeasureUnit
        {
            get
            {
                return !MeasureUnit;
            }
        }
        #endregion


        #region HidePropertyPurchaseInvoice
        public bool IsExpiryDate
        {
            get
            {
                return _isExpiryDate;
            }
            set
            {
                _isExpiryDate = value;
                OnPropertyChange(this, nameof(IsExpiryDate));
            }
        }

        /// <summary>
        /// The value is always read from the setting. Expiry dates are hidden for view types 2 and
        /// 4, whatever was set.
        /// </summary>
        public bool ExpiryDateVisibility
        {
            get
            {
                // The stored setting is a byte compared with the enum values cast to byte. Any
                // other byte, including one that matches no enum member, makes the result true.
                return IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView && IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType != (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView;
            }
            set
            {
                _isExpiryDateVisibility = value;
                OnPropertyChange(this, nameof(ExpiryDateVisibility));
            }
        }

        public bool IsYearMonthDay
        {
            get
            {
                return _isYearMonthDay;
            }
            set
            {
                _isYearMonthDay = value;
                OnPropertyChange(this, nameof(IsYearMonthDay));
            }
        }

        public bool FourdPurchaseInvoiceView
        {
            get
            {
                return _fourdPurchaseInvoiceView;
            }
            set
            {
                _fourdPurchaseInvoiceView = value;
                OnPropertyChange(this, nameof(FourdPurchaseInvoiceView));
            }
        }

        public int ItemBarcodeWidth
        {
            get
            {
                return itemBarcodeWidth;
            }
            set
            {
                itemBarcodeWidth = value;
                OnPropertyChange(this, nameof(ItemBarcodeWidth));
            }
        }
        public int ItemBarcodeColumnSpan
        {
            get
            {
                return _itemBarcodeColumnSpan;
            }
            set
            {
                _itemBarcodeColumnSpan = value;
                OnPropertyChange(this, nameof(ItemBarcodeColumnSpan));
            }
        }
        public int MeasureUnitColumnSpan
        {
            get
            {
                return _measureUnitColumnSpan;
            }
            set
            {
                _measureUnitColumnSpan = value;
                OnPropertyChange(this, nameof(MeasureUnitColumnSpan));
            }
        }
        public int ItemBarcodeColumn
        {
            get
            {
                return _ItemBarcodeColumn;
            }
            set
            {
                _ItemBarcodeColumn = value;
                OnPropertyChange(this, nameof(ItemBarcodeColumn));
            }
        }
        /// <summary>
        /// The layout method sets the box price column to 3 for FirstPurchaseInvoiceView, 2 for
        /// FivetPurchaseInvoiceView, 5 for TherdPurchaseInvoiceView and 6 for
        /// SecondPurchaseInvoiceView and FourdPurchaseInvoiceView.
        /// </summary>
        public int BoxSalePriceColumn
        {
            get
            {
                return _boxSalePriceColumn;
            }
            set
            {
                _boxSalePriceColumn = value;
                OnPropertyChange(this, nameof(BoxSalePriceColumn));
            }
        }
        public int PiceSalePriceColumn
        {
            get
            {
                return _piceSalePriceColumn;
            }
            set
            {
                _piceSalePriceColumn = value;
                OnPropertyChange(this, nameof(PiceSalePriceColumn));
            }
        }
        public int ExpiryDateColumn
        {
            get
            {
                return _expiryDateColumn;
            }
            set
            {
                _expiryDateColumn = value;
                OnPropertyChange(this, nameof(ExpiryDateColumn));
            }
        }

        public int TypeColumn
        {
            get
            {
                return _typeColumn;
            }
            set
            {
                _typeColumn = value;
                OnPropertyChange(this, nameof(TypeColumn));
            }
        }
        public int TypeRow
        {
            get
            {
                return _typeRow;
            }
            set
            {
                _typeRow = value;
                OnPropertyChange(this, nameof(TypeRow));
            }
        }
        public int SecondRowHeight
        {
            get
            {
                return _secondRowHeight;
            }
            set
            {
                _secondRowHeight = value;
                OnPropertyChange(this, nameof(SecondRowHeight));
            }
        }
        /// <summary>
        /// Both HidenBottenByPurchaseInvoiceViewType and OrderTabIndex write this value and
        /// PiceSalePriceTabIndex. For FivetPurchaseInvoiceView the layout sets box 20 and piece 0,
        /// and then OrderTabIndex(false) changes them to box 0 and piece 20, so the method that
        /// runs last decides the order.
        /// </summary>
        public int BoxSalePriceTabIndex
        {
            get
            {
                return _boxSalePriceTabIndex;
            }
            set
            {
                _boxSalePriceTabIndex = value;
                OnPropertyChange(this, nameof(BoxSalePriceTabIndex));
            }
        }
        public int PiceSalePriceTabIndex
        {
            get
            {
                return _piceSalePriceTabIndex;
            }
            set
            {
                _piceSalePriceTabIndex = value;
                OnPropertyChange(this, nameof(PiceSalePriceTabIndex));
            }
        }

        /// <summary>
        /// In the layout method each handled view type sets one grid flag to true and assigns none
        /// of the other grid flags.
        /// </summary>
        public bool FourdPurchaseInvoiceViewGrid
        {
            get
            {
                return _fourdPurchaseInvoiceViewGrid;
            }
            set
            {
                _fourdPurchaseInvoiceViewGrid = value;
                OnPropertyChange(this, nameof(FourdPurchaseInvoiceViewGrid));
            }
        }

        public bool FirstPurchaseInvoiceViewGrid
        {
            get
            {
                return _firstPurchaseInvoiceViewGrid;
            }
            set
            {
                _firstPurchaseInvoiceViewGrid = value;
                OnPropertyChange(this, nameof(FirstPurchaseInvoiceViewGrid));
            }
        }

        public bool SecondPurchaseInvoiceViewGrid
        {
            get
            {
                return _secondPurchaseInvoiceView;
            }
            set
            {
                _secondPurchaseInvoiceView = value;
                OnPropertyChange(this, nameof(SecondPurchaseInvoiceViewGrid));
            }
        }

        public int TotelPurchaseNetRow
        {
            get
            {
                return _totelPurchaseNetRow;
            }
            set
            {
                _totelPurchaseNetRow = value;
                OnPropertyChange(this, nameof(TotelPurchaseNetRow));
            }
        }
        public int TotalPurchaseNetLibyRow
        {
            get
            {
                return _totalPurchaseNetLibyRow;
            }
            set
            {
                _totalPurchaseNetLibyRow = value;
                OnPropertyChange(this, nameof(TotalPurchaseNetLibyRow));
            }
        }

        #endregion

        public bool CanChangeSupplier
        {
            get { return _canChangeSupplier; }
            set
            {
                _canChangeSupplier = value;
                OnPropertyChange(this, nameof(CanChangeSupplier));
            }
        }

        public bool CanChangeClassification
        {
            get { return _canChangeClassification; }
            set
            {
                _canChangeClassification = value;
                OnPropertyChange(this, nameof(CanChangeClassification));
            }
        }

        public bool IsSizingVisibility
        {
            get { return _isSizingVisibility; }
            set
            {
                _isSizingVisibility = value;
                OnPropertyChange(this, nameof(IsSizingVisibility));
                OnPropertyChange(this, nameof(NotIsSizingVisibility));

            }
        }
        /// <summary>
        /// Always the inverse of IsSizingVisibility, which notifies both properties.
        /// </summary>
        public bool NotIsSizingVisibility
        {
            get { return !IsSizingVisibility; }
            set
            {
                _notIsSizingVisibility = value;
                OnPropertyChange(this, nameof(NotIsSizingVisibility));
            }
        }
        /// <summary>
        /// The private setter means only code inside this class can change this value.
        /// NotSetNewPrice below works the same way.
        /// </summary>
        public bool GenerateBarcode { get; private set; }
        public decimal PreviousBalance
        {
            get { return previousBalance; }
            set
            {
                previousBalance = value;
                OnPropertyChange(this, nameof(PreviousBalance));
                // Setting the previous balance also starts the next balance recalculation without
                // awaiting it.
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }

        /// <summary>
        /// This setter stores the value without a change notification.
        /// </summary>
        public decimal NextBalance
        {
            get { return _nextBalance; }
            set { _nextBalance = value; }
        }

        public bool NotSetNewPrice { get; private set; }

        /// <summary>
        /// Adds to the running total, so it must run once for each line added. Calling it twice for
        /// the same line counts the line twice.
        /// </summary>
        protected void TotelPriceCalculation()
        {
            // The sum uses the current Price and Quantity. For example, Price 12.5 and Quantity 4
            // add 50 to TotelPurchasePrice, so this must run before those fields are reset for the
            // next line.
            TotelPurchasePrice += (Price * Quantity);
        }
        #region Delegate Commends
        /// <summary>
        /// Overridable hook that raises CreateInvoiceComplete.
        /// </summary>
        protected virtual void OnCreateInvoiceComplete()
        {
            // The overridable method calls CreateInvoiceComplete directly and adds no work of its
            // own.
            CreateInvoiceComplete();
        }
        #endregion
        /// <summary>
        /// The tab order is changed only for view type 1. A tab index of 20 moves that price field
        /// later in the order, so the other field is reached first.
        /// </summary>
        private void OrderTabIndex(bool isTwoMeasureUnit)
        {
            // The check is against FivetPurchaseInvoiceView. For every other view type the tab
            // indexes keep the values set by HidenBottenByPurchaseInvoiceViewType.
            if (IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView)
            {
                // For a two-unit item the piece price gets index 0 and the box price 20, so the
                // piece price is reached first. For a single-unit item the order is reversed.
                if (isTwoMeasureUnit)
                {
                    BoxSalePriceTabIndex = 20;
                    PiceSalePriceTabIndex = 0;
                }
                else
                {
                    BoxSalePriceTabIndex = 0;
                    PiceSalePriceTabIndex = 20;
                }
            }
        }

        /// <summary>
        /// Sets the grid positions, spans, tab order and which grid is shown for the configured
        /// view type. Properties not listed in a case keep their current values, and an unknown
        /// view type changes nothing.
        /// </summary>
        private void HidenBottenByPurchaseInvoiceViewType()
        {
            // The byte setting is matched against the enum members cast to byte, so a value with
            // no matching case reaches default and changes nothing.
            switch (IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType)
            {
                case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView:

                    ItemBarcodeColumnSpan = 2;
                    ItemBarcodeColumn = 8;
                    BoxSalePriceColumn = 3;
                    PiceSalePriceColumn = 4;
                    IsYearMonthDay = true;
                    BoxSalePriceTabIndex = 20;
                    PiceSalePriceTabIndex = 0;
                    FirstPurchaseInvoiceViewGrid = true;
                    break;
                // This case matches FirstPurchaseInvoiceView except for box price column 2 and a
                // SecondRowHeight of 3.
                case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView:

                    ItemBarcodeColumnSpan = 2;
                    ItemBarcodeColumn = 8;
                    BoxSalePriceColumn = 2;
                    PiceSalePriceColumn = 4;
                    IsYearMonthDay = true;
                    BoxSalePriceTabIndex = 20;
                    PiceSalePriceTabIndex = 0;
                    FirstPurchaseInvoiceViewGrid = true;
                    SecondRowHeight = 3;
                    break;
                // View types 2 and 4 turn MeasureUnit off, so UnMeasureUnit becomes true.
                case (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView:
                    MeasureUnit = false;
                    MeasureUnitColumnSpan = 2;
                    ItemBarcodeColumnSpan = 2;
                    ItemBarcodeColumn = 8;
                    BoxSalePriceColumn = 6;
                    PiceSalePriceColumn = 5;
                    SecondRowHeight = 3;
                    SecondPurchaseInvoiceViewGrid = true;
                    break;
                // Only view type 3 shows the separate expiry date field instead of the year, month
                // and day inputs.
                case (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView:
                    ItemBarcodeColumnSpan = 2;
                    ItemBarcodeColumn = 8;
                    BoxSalePriceColumn = 5;
                    PiceSalePriceColumn = 4;
                    ExpiryDateColumn = 7;
                    IsExpiryDate = true;
                    IsYearMonthDay = false;
                    FirstPurchaseInvoiceViewGrid = true;
                    break;
                // Only view type 4 places the barcode at column 3 and moves the net totals to rows
                // 2 and 3.
                case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView:
                    MeasureUnit = false;
                    MeasureUnitColumnSpan = 2;
                    ItemBarcodeColumnSpan = 2;
                    ItemBarcodeColumn = 3;
                    BoxSalePriceColumn = 6;
                    PiceSalePriceColumn = 5;
                    // FourdPurchaseInvoiceView and FourdPurchaseInvoiceViewGrid are separate
                    // flags. This case sets the first to false and the second to true.
                    FourdPurchaseInvoiceView = false;
                    TypeRow = 0;
                    TypeColumn = 4;
                    SecondRowHeight = 1;
                    FourdPurchaseInvoiceViewGrid = true;
                    TotelPurchaseNetRow = 2;
                    TotalPurchaseNetLibyRow = 3;
                    break;
                default:
                    break;
            }
        }

        #region OnCmbItem_KeyDown
        /// <summary>
        /// Passes the flag unchanged to OnCmbItem_KeyDown, giving outside callers a public way to
        /// reach it.
        /// </summary>
        public void SetCmbItem_KeyDown(bool v)
        {
            OnCmbItem_KeyDown(v);
        }

        #endregion

        #region OnCmbProduct_KeyDown
        /// <summary>
        /// Passes the flag unchanged to OnCmbProduct_KeyDown in the same way.
        /// </summary>
        public void SetCmbProduct_KeyDown(bool v)
        {
            OnCmbProduct_KeyDown(v);
        }

        #endregion
        /// <summary>
        /// Converts the net purchase total into local currency and adds the expenses. For example,
        /// a purchase total of 1000, a reduction of 100, an exchange rate of 5 and expenses of 200
        /// give (1000 - 100) * 5 + 200 = 4700.
        /// </summary>
        protected void TotelPriceWithExpensesCalculation()
        {
            // CurrencieSelectedRow is dereferenced here, so a null currency selection makes the
            // TotelReduction and TotelExpenses setters throw when they call this method.
            TotelPriceWithExpenses = ((TotelPurchasePrice - TotelReduction) * CurrencieSelectedRow.ExchangeRate) + TotelExchangeExpenses;
        }
        /// <summary>
        /// This is the effective rate for each unit of purchase currency after reductions and
        /// expenses. Continuing the example, 4700 / 1000 = 4.7. When the purchase total is zero,
        /// the rate becomes the total itself instead of a division by zero.
        /// </summary>
        protected void NewExchangeRateCalculation()
        {
            // With no purchase total, a TotelPriceWithExpenses of 200 gives a rate of 200, because
            // dividing by decimal.One leaves the value unchanged.
            if (TotelPurchasePrice == decimal.Zero)
            {
                NewExchangeRate = TotelPriceWithExpenses / decimal.One;
                return;
            }
            // The decimal division is not rounded. For example, 1000 / 3 gives 333.33… with up to
            // 28 significant digits, and that is stored as the new rate.
            NewExchangeRate = TotelPriceWithExpenses / TotelPurchasePrice;
        }
    }
}
