/*
 * Holds the bindable state of a purchase-invoice form: each setter stores its field and raises a
 * change notification, and many setters also start follow-up work. The invoice classification and
 * payment type set PaidValue. Changes to the reduction, the expenses and the exchange expenses
 * rerun the totals calculations in a fixed order. Changes to the account, the paid value and the
 * local-currency net refresh the account balances. Item and account search text schedule or
 * invalidate their searches. The item selection, the search text and a shared
 * _isUpdatingItemSelectedRow flag work together so that selecting an item does not start a new
 * search for its own name.
 */
using MahApps.Metro.Controls.Dialogs;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public partial class FormViewModel : NotifyPropertyChanged
    {
        #region Property
        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get
            {
                return _inventoryRows;
            }
            set
            {
                _inventoryRows = value;
                // Only the list itself is announced; edits inside the collection are reported by
                // the collection's own change events.
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get { return _accountRows; }
            set
            {
                _accountRows = value;
                OnPropertyChange(this);
            }
        }
        public AccountCustomRow PaymentMethodSelectedRow
        {
            get { return _paymentMethodSelectedRow; }
            set
            {
                _paymentMethodSelectedRow = value; OnPropertyChange(this);
            }
        }
        public KeyValuePair InventorySelectedRow
        {
            get { return _inventorySelectedRow; }
            set
            {
                _inventorySelectedRow = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// A non-null currency reruns the exchange-expense conversion, so the converted amount
        /// follows the chosen currency. Setting null only notifies.
        /// </summary>
        public OutputModel CurrencieSelectedRow
        {
            get { return _currencieSelectedRow; }
            set
            {
                _currencieSelectedRow = value;
                OnPropertyChange(this);
                if (CurrencieSelectedRow != null)
                {
                    ConvertTotelExchangeExpenses();
                }
            }
        }
        public KeyValuePair AcountSelectedRow
        {
            get { return _accountSelectedRow; }
            set
            {
                // A concrete selection cancels any pending account search, so a late search result
                // cannot replace the list the user just picked from.
                if (value != null)
                {
                    AccountSearch.Invalidate();
                }
                _accountSelectedRow = value;
                OnPropertyChange(this);
                // The next-balance refresh runs for every change, including null. GetAwaiter()
                // only starts the task, so the setter returns before the balance arrives.
                GetNextAccountBalanceAsync().GetAwaiter();
                if (AcountSelectedRow != null)
                {
                    // The current balance is fetched only when an account is actually selected.
                    GetAccountBalanceAsync().GetAwaiter();
                }
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange(this);
            }
        }
        public InvoiceClassification Classification
        {
            get { return _classification; }
            set
            {
                _classification = value;
                OnPropertyChange(this);
                // Setting Type to cash here runs the Type setter, which first sets PaidValue from
                // TotalPurchaseNetLiby. The service branch may then replace that value with the
                // sum of line totals minus expenses.
                if (Classification == InvoiceClassification.service)
                {
                    CanAddExpenses = true;
                    Type = PaymentType.cash;
                    if (!erditLoded)
                    {
                        // Skipped while erditLoded is set, so the paid amount already stored on a
                        // loaded invoice is kept. Example: line totals 150.5 + 49.5 and expenses
                        // 20 give PaidValue 180.000.
                        PaidValue = decimal.Round(PurchaseInvoiceDetailsRows.Sum(i => i.TotallItemPriceLiby) - TotelPurchaseExpenses, 3);
                    }
                }
                else
                {
                    // Leaving the service classification removes every expense: the pending
                    // expense entry, the grid rows and both expense totals. Assigning
                    // TotelExpenses and TotelExchangeExpenses also reruns their recalculations.
                    ClearNewPurchaseExpenseAsync().GetAwaiter();
                    PurchaseExpenseGridRows.Clear();
                    CanAddExpenses = false;
                    TotelExpenses = decimal.Zero;
                    TotelExchangeExpenses = decimal.Zero;
                    Type = PaymentType.cash;
                    // This runs after Type = cash, so it overrides the cash amount that the Type
                    // setter just computed.
                    PaidValue = 0.0m;
                }
            }
        }
        public PaymentType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChange(this);
                // Cash means the full amount is paid now, so the paid-value input is switched off
                // and filled in. Example: net 1000.12345 minus expenses 50 gives 950.123 after
                // rounding to 3 places.
                if (Type == PaymentType.cash)
                {
                    IsPaidValue = false;
                    PaidValue = decimal.Round(TotalPurchaseNetLiby - TotelPurchaseExpenses, 3);
                }
                else if (Type == PaymentType.Delayed)
                {
                    // A delayed payment starts with nothing paid, and the user may enter a partial
                    // amount. Any other PaymentType value only notifies.
                    IsPaidValue = true;
                    PaidValue = 0.0m;
                }
            }
        }
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChange(this);
            }
        }
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChange(this);
            }
        }
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChange(this);
            }
        }
        public string SupplierInvoiceNumber
        {
            get { return _supplierInvoiceNumber; }
            set
            {
                _supplierInvoiceNumber = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// Computed from the detail rows on every read, and 0 when the collection is null. It has
        /// no setter, so it raises no change notification of its own.
        /// </summary>
        public decimal TotelPurchasePrice => PurchaseInvoiceDetailsRows?.Sum(i => i.TotallItemPrice) ?? 0;

        public DateTime SupplierInvoiceDate
        {
            get { return _supplierInvoiceDate; }
            set
            {
                _supplierInvoiceDate = value;
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailsRows
        {
            get { return _purchaseInvoiceDetailsRows; }
            set
            {
                _purchaseInvoiceDetailsRows = value;
                OnPropertyChange(this);
            }
        }
        public PurchaseInvoiceDetailsRow PurchaseInvoiceSelectedRow
        {
            get { return _purchaseInvoiceSelectedRow; }
            set
            {
                _purchaseInvoiceSelectedRow = value; OnPropertyChange(this);
                // Selecting a line loads it into the edit fields. The measure-unit load is started
                // without being awaited, so the edit unit list may fill in after the price and
                // quantity.
                if (PurchaseInvoiceSelectedRow != null)
                {
                    GetItemMeasureUnitOnSelectedRowAsync(PurchaseInvoiceSelectedRow.Item.Key);
                    CanChangePrice = true;
                    EditPrice = decimal.Round(PurchaseInvoiceSelectedRow.Price, 3);
                    EditQuantity = decimal.Round(PurchaseInvoiceSelectedRow.Quantity, 3);
                    // The second and fourth view types do not show expiry dates, so the edit field
                    // is cleared for them instead of taking the line's date.
                    ExpiryDate = IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.SecondPurchaseInvoiceView ? null : IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.FourdPurchaseInvoiceView ? null : PurchaseInvoiceSelectedRow.ExpiryDate;
                    PiceSaleEditPrice = decimal.Round(PurchaseInvoiceSelectedRow.PiceSalePrice, 3);
                    BoxSaleEditPrice = decimal.Round(PurchaseInvoiceSelectedRow.BoxSalePrice, 3);
                    // Shows the two-unit quantity editor only for lines that are priced per box.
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
                    // Clearing the selection only turns off price editing. The last edited values
                    // stay in EditPrice, EditQuantity and the other edit fields.
                    CanChangePrice = false;

                }
            }
        }
        public string StrPriceLiby
        {
            get
            {
                // The getter works out the per-piece price and ignores the stored field. Because
                // the if has no braces, a single-unit item, or a box of 1 or fewer pieces, falls
                // through to the empty string. Example: Price 120 and 12 per box give "10".
                if (IsTwoMeasureUnit)
                    if (CurrntQuantityOfBox > 1)
                    {
                        return decimal.Round(Price / CurrntQuantityOfBox, 3).ToString();
                    }
                return string.Empty;
            }
            set
            {
                _strPriceLiby = value;
                OnPropertyChange(this);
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
                OnPropertyChange(this);
            }
        }
        public int CurrntQuantityOfBox
        {
            get { return _currntQuantityOfBox; }
            set
            {
                _currntQuantityOfBox = value;
                OnPropertyChange(this);
                // These three getters are calculated from the box size, so they are re-announced
                // whenever the size changes.
                OnPropertyChange(this, nameof(StrPriceLiby));
                OnPropertyChange(this, nameof(StrPiceOfBox));
                OnPropertyChange(this, nameof(UnitCost));

            }
        }
        public string StrPiceOfBox
        {
            get
            {
                // The getter always reflects CurrntQuantityOfBox; the setter's field has no effect
                // on what is read.
                return CurrntQuantityOfBox.ToString();
            }
            set
            {
                _strPiceOfBox = value;
                OnPropertyChange(this);
            }
        }
        public bool IsTwoMeasureUnitForEditQuantityVisbilty
        {
            get { return _isTwoMeasureUnitForEditQuantityVisbilty; }
            // Also announces the inverse property, so views bound to either flag stay in step.
            set { _isTwoMeasureUnitForEditQuantityVisbilty = value; OnPropertyChange(this); OnPropertyChange(this, nameof(IsNotTwoMeasureUnitForEditQuantityVisbilty)); }
        }
        public bool IsNotTwoMeasureUnitForEditQuantityVisbilty
        {
            // Always the negation of the two-unit flag; its own setter's field is not read here.
            get { return !_isTwoMeasureUnitForEditQuantityVisbilty; }
            set { _isNotTwoMeasureUnitForEditQuantityVisbilty = value; OnPropertyChange(this); }
        }


        public decimal TotelPurchaseReduction
        {
            get { return _itemTotelReduction; }
            set
            {
                _itemTotelReduction = value;
                OnPropertyChange(this);
            }
        }
        public decimal TotelPurchaseExpenses
        {
            get { return _itemTotelExpenses; }
            set
            {
                _itemTotelExpenses = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// Purchase total minus the whole-invoice reduction, calculated on each read without its
        /// own notification.
        /// </summary>
        public decimal TotelPurchaseNet => TotelPurchasePrice - TotelPurchaseReduction;
        public decimal PaidValue
        {
            get { return _paidValue; }
            set
            {
                _paidValue = value;
                OnPropertyChange(this);
                // Any change to the paid amount changes the expected balance after posting, so it
                // is refreshed without being awaited.
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }
        public bool IsPaidValue
        {
            get { return _isPaidValue; }
            set
            {
                _isPaidValue = value;
                OnPropertyChange(this);
            }
        }


        public decimal TotelReduction
        {

            get { return _totelReduction; }
            set
            {

                // Runs while _totelReduction still holds the previous value, so the old reduction
                // is backed out before the new one is stored and applied.
                RemoveTotelReductionCalculation();
                _totelReduction = value;
                OnPropertyChange(this);

                // After the new value is stored, the price with expenses, the exchange rate, the
                // reduction effect and the grand totals are recalculated in that order. Each later
                // step builds on the earlier ones.
                TotelPriceWithExpensesCalculation();
                NewExchangeRateCalculation();
                TotelReductionCalculation();
                TotelCalculation();

            }
        }
        public decimal TotelExpenses
        {
            get { return _totelExpenses; }
            set
            {
                // The exchange rate and the expense calculation are refreshed against the old
                // value before RemoveTotelExpensesCalculation backs it out. The same sequence then
                // runs again, after the new value is stored, followed by the grand totals.
                NewExchangeRateCalculation();
                TotelExpensesCalculation();
                RemoveTotelExpensesCalculation();
                _totelExpenses = value;
                OnPropertyChange(this);
                TotelPriceWithExpensesCalculation();
                NewExchangeRateCalculation();
                TotelExpensesCalculation();
                TotelCalculation();
            }
        }

        public decimal TotelItemReduction
        {
            get { return _totelItemReduction; }
            set
            {
                _totelItemReduction = value;
                OnPropertyChange(this);
            }
        }

        public bool IsPrint
        {
            get { return _isPrint; }
            set
            {
                _isPrint = value;
                OnPropertyChange(this);
            }
        }

        public bool CanAddExpenses
        {
            get { return _canAddExpenses; }
            set
            {
                _canAddExpenses = value;
                OnPropertyChange(this);
            }
        }

        public decimal TotelPriceWithExpenses
        {
            get { return _totelPriceWithExpenses; }
            set
            {
                _totelPriceWithExpenses = value;
                OnPropertyChange(this);
            }
        }

        public decimal NewExchangeRate
        {
            get { return _newExchangeRate; }
            set
            {
                _newExchangeRate = value;
                OnPropertyChange(this);
            }
        }

        public decimal TotalPurchaseNetLiby
        {
            get { return _totelPurchaseNetLiby; }
            set
            {
                _totelPurchaseNetLiby = value;
                OnPropertyChange(this);
                // The posted amount feeds the account's expected balance, so it is refreshed on
                // every change.
                GetNextAccountBalanceAsync().GetAwaiter();
            }
        }
        public decimal TotelPurchasePriceee
        {
            get { return totelPurchasePriceee; }
            set
            {
                totelPurchasePriceee = value;
                // Passes the property name explicitly instead of relying on the caller name.
                OnPropertyChange(this, nameof(TotelPurchasePriceee));
            }
        }

        public string ItemBarcode
        {
            get { return _itemBarcode; }
            set
            {
                _itemBarcode = value;
                OnPropertyChange(this);
            }
        }
        public Guid ItemId { get; set; }
        /// <summary>
        /// Loads every locker by passing an empty filter. A service instance is opened for this
        /// call only and is disposed by the using block.
        /// </summary>
        private async Task FilterLockerAsync()
        {
            try
            {
                using (var erp = await _erpServices.InitializeAsync())
                {

                    var response = await erp.Item.FilterLockerAsync(string.Empty);
                    // On an invalid response the message is shown and LockerRows keeps its
                    // previous contents.
                    if (!response.IsValid)
                    {
                        _erpServices.DisplayMessage(response);
                        return;
                    }

                    LockerRows.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers see a normal completion even
                // when the load fails.
                _erpServices.LogError("Item / FilterLockerAsync ", null, ex);
            }
        }
        protected void TotelPriceCalculation()
        {

        }

        /// <summary>
        /// Switching the search mode resets the whole item-entry area: the measure units, the
        /// search text, the barcode, the item list and selection, the purchase price and all six
        /// sale prices. The name combo is then shown as the only active search box.
        /// </summary>
        public ProductSearch SelectedProductSearch
        {
            get { return _selectedProductSearch; }
            set
            {
                _selectedProductSearch = value;
                ItemSearch.Invalidate();
                MeasureUnitRows.Clear();
                ItemSeacrchValue = null;
                ItemBarcode = null;
                ItemRows.Clear();
                ItemSelectedRow = null;
                PiceSalePrice = decimal.Zero;
                BoxSalePrice = decimal.Zero;
                SecondBoxSalePrice = decimal.Zero;
                ThirdBoxSalePrice = decimal.Zero;
                SecondPiceSalePrice = decimal.Zero;
                ThirdPiceSalePrice = decimal.Zero;
                Price = decimal.Zero;
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
                CmbOrigenNumberVisibility = false;
                // Called last, after every field has been reset.
                OnCreateInvoiceComplete();
            }
        }
        /// <summary>
        /// The barcode, name and origin-number combos are toggled as a group. The product-search
        /// reset leaves only the name combo visible.
        /// </summary>
        public bool CmbBarcodeVisibility
        {
            get { return _cmbBarcodeVisibility; }
            set
            {
                _cmbBarcodeVisibility = value;
                OnPropertyChange(this);
            }
        }
        public bool CmbNameVisibility
        {
            get { return _cmbNameVisibility; }
            set
            {
                _cmbNameVisibility = value;
                OnPropertyChange(this);
            }
        }
        public bool CmbOrigenNumberVisibility
        {
            get { return _cmbOrigenNumberVisibility; }
            set
            {
                _cmbOrigenNumberVisibility = value;
                OnPropertyChange(this);
            }
        }


        #region Property
        public ObservableCollection<MeasureUnitWQuntityModelCostom> ItemRows
        {
            get
            {
                return _itemRows;
            }
            set
            {
                _itemRows = value;
                OnPropertyChange(this);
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
                OnPropertyChange(this);
            }
        }

        public MeasureUnitWQuntityModelCostom ItemSelectedRow
        {
            get
            {
                return _itemSelectedRow;
            }
            set
            {
                // Reassigning the same instance is ignored. This keeps the search invalidation and
                // the measure-unit reload from running again.
                if (ReferenceEquals(_itemSelectedRow, value))
                    return;

                if (value != null)
                {
                    ItemSearch.Invalidate(); 
                }

                // The flag tells the ItemSeacrchValue setter that the text is being set from this
                // selection, so it does not schedule a new search for the chosen item's name.
                _isUpdatingItemSelectedRow = true;
                try
                {
                    _itemSelectedRow = value;
                    OnPropertyChange(this);

                    if (ItemSelectedRow != null)
                    {
                        alertInPurchase = ItemSelectedRow.AlertInPurchase;
                        IsSizingVisibility = ItemSelectedRow.IsSizing;
                    }

                    // Measure units are loaded, without being awaited, only while ItemRows still
                    // has entries. A selection made with an empty list only copies the name.
                    if (ItemSelectedRow != null && ItemRows.Count > 0)
                    {
                        LoadSelectedItemMeasureUnitsAsync().GetAwaiter();
                        ItemSeacrchValue = ItemSelectedRow.Item.Value;
                        CurrentItem=ItemSelectedRow.Item.Value;
                    }
                    else if (ItemSelectedRow != null)
                    {
                        ItemSeacrchValue = ItemSelectedRow.Item.Value;
                        CurrentItem = ItemSelectedRow.Item.Value;
                    }
                }
                catch (System.Exception)
                {
                    // The flag is cleared before the exception is rethrown; the finally block
                    // clears it again on every path.
                    _isUpdatingItemSelectedRow = false;
                    throw;
                }
                finally
                {
                    _isUpdatingItemSelectedRow = false;
                }
            }
        }

        public ObservableCollection<MeasureUnitModel> MeasureUnitRows
        {
            get
            {
                return _measureUnitRows;
            }
            set
            {
                _measureUnitRows = value;
                OnPropertyChange(this);
            }
        }

        public ObservableCollection<MeasureUnitModel> MeasureUnitEditRows
        {
            get
            {
                return _measureUnitEditRows;
            }
            set
            {
                _measureUnitEditRows = value;
                OnPropertyChange(this);
            }
        }  
        
        public MeasureUnitModel MeasureUnitEditSelectedRow
        {
            get
            {
                return _measureUnitEditSelectedRow;
            }
            set
            {
                _measureUnitEditSelectedRow = value;
                OnPropertyChange(this);
            }
        }

        public MeasureUnitModel MeasureUnitSelectedRow
        {
            get
            {
                return _measureUnitSelectedRow;
            }
            set
            {
                _measureUnitSelectedRow = value;
                // Choosing a unit sets the box size and starts a price lookup for this unit. The
                // running task is kept in _priceLoadInFlight so other code can wait on it.
                if (MeasureUnitSelectedRow != null)
                {
                    CurrntQuantityOfBox = MeasureUnitSelectedRow.QuantityOfBox;
                    _priceLoadInFlight = GetPriceByMeasureUnitIdAndItemId();
                    // The unit drop-down closes once a unit is chosen and reopens when the
                    // selection is cleared, prompting the user to pick one.
                    IsDropDownOpen = false;
                }
                else
                {
                    IsDropDownOpen = true;
                }
                OnPropertyChange(this);
                // Price and UnitCost are announced here because the new box size changes the
                // per-piece figures even before the price lookup finishes.
                OnPropertyChange(this, nameof(Price));
                OnPropertyChange(this, nameof(UnitCost));

            }
        }


        public bool IsDropDownOpen
        {
            get { return _isDropDown; }
            set
            {
                _isDropDown = value;
                OnPropertyChange(this);
            }
        }
        public decimal Reduction
        {
            get { return _reduction; }
            set
            {
                _reduction = value;
                OnPropertyChange(this);
            }
        }
        public decimal Quantity
        {
            get { return _quantity; }
            set { _quantity = value; OnPropertyChange(this); }
        }
        public decimal Expenses
        {
            get { return _expenses; }
            set { _expenses = value; OnPropertyChange(this); }
        }
        public decimal Price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;
                OnPropertyChange(this);
                // The sale prices are recalculated from the new cost before the derived values are
                // announced. This keeps ProfitPercentage, the per-piece text and UnitCost in line
                // with the new price.
                ReapplyMarginOnCostChange();
                OnPropertyChange(this, nameof(ProfitPercentage));
                OnPropertyChange(this, nameof(StrPriceLiby));
                OnPropertyChange(this, nameof(UnitCost));
            }
        }
        public decimal UnitCost
        {
            get
            {
                // A cost per piece exists only for two-unit items with more than one piece per box
                // and a positive price; every other case returns 0. Example: Price 100 and 3 per
                // box give 33.3333, rounded to 4 places, while StrPriceLiby uses 3.
                if (IsTwoMeasureUnit)
                    if (CurrntQuantityOfBox > 1 && Price > decimal.Zero)
                    {
                        return decimal.Round(Price / CurrntQuantityOfBox, 4);
                    }

                return decimal.Zero;
            }
            // The getter does not read _unitCost, so assigning this property only raises the
            // notification.
            set
            {
                _unitCost = value;
                OnPropertyChange(this);
            }
        }

        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChange(this);
            }
        }
        public int Day
        {
            get { return _day; }
            set
            {
                _day = value;
                OnPropertyChange(this);
            }
        }
        public int Month
        {
            get { return _month; }
            set
            {
                _month = value;
                OnPropertyChange(this);
            }
        }
        public int Year
        {
            get { return _year; }
            set
            {
                _year = value;
                OnPropertyChange(this);
            }
        }
        public bool CanChangePrice
        {
            get { return _canChangePrice; }
            set
            {
                _canChangePrice = value;
                OnPropertyChange(this);
            }
        }
        public decimal EditPrice
        {
            get { return _editPrice; }
            set
            {
                _editPrice = value;
                OnPropertyChange(this);
            }
        }
        public decimal EditQuantity
        {
            get { return _editQuantity; }
            set
            {
                _editQuantity = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// Unlike the other setters, these two flags raise no change notification, so a bound view
        /// is not told when code changes them.
        /// </summary>
        public bool IsEditPrice
        {
            get { return _isEditPrice; }
            set
            {
                _isEditPrice = value;
            }
        }
        public bool IsEditQuantity
        {
            get { return _isEditQuantity; }
            set
            {
                _isEditQuantity = value;
            }
        }
        public bool IsTwoMeasureUnit
        {
            get { return _isTwoMeasureUnit; }
            set
            {
                _isTwoMeasureUnit = value;
                OnPropertyChange(this);
                // UnitCost depends on this flag, so it is re-announced together with it.
                OnPropertyChange(this, nameof(UnitCost));
            }
        }
        public int QuantityOfBoxOnEdit
        {
            get { return quantityOfBoxOnEdit; }
            set
            {
                quantityOfBoxOnEdit = value;
                OnPropertyChange(this, nameof(QuantityOfBoxOnEdit));
            }
        }
        public KeyValuePair ExpenseSelectedRow
        {
            get { return _expenseSelectedRow; }
            set
            {
                _expenseSelectedRow = value;
                OnPropertyChange(this);
            }
        }
        public string CurrentItem
        {
            get { return _currentItem; }
            set
            {
                _currentItem = value;
                OnPropertyChange(this);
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
                OnPropertyChange(this);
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
                OnPropertyChange(this);
            }
        }

        public decimal TotelExchangeExpenses
        {
            get
            {
                return _totelExchangeExpenses;
            }
            set
            {
                _totelExchangeExpenses = value;
                OnPropertyChange(this);
                // Each change to the foreign-currency expense total reconverts it at once, just as
                // changing the selected currency does.
                ConvertTotelExchangeExpenses();
            }
        }

        public ObservableCollection<KeyValuePair> ExpenseRows
        {
            get { return _expenseRows; }
            set
            {
                _expenseRows = value;
                OnPropertyChange(this);
            }
        }
        public ObservableCollection<OutputModel> ExpenseCurrencieRows
        {
            get { return _expenseCurrencieRows; }
            set { _expenseCurrencieRows = value; OnPropertyChange(this); }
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
                OnPropertyChange(this);
            }
        }
        public decimal Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChange(this); }
        }
        #endregion
        #region Property

        public string ItemSeacrchValue
        {
            get
            {
                return _itemSeacrchValue;
            }
            set
            {
                // Work happens only when the text really changes, which stops repeated assignments
                // of the same text from restarting searches.
                if (ItemSeacrchValue != value)
                {
                    _itemSeacrchValue = value;
                    OnPropertyChange(this);


                    // While ItemSelectedRow is copying the chosen item's name into this box, no
                    // search is scheduled and no search is invalidated.
                    if (_isUpdatingItemSelectedRow)
                        return;


                    if (!string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        // Non-blank text that differs from the selected item's name schedules an
                        // item search. Text equal to that name, such as after a selection, does
                        // not.
                        if (ItemSelectedRow?.Item.Value != value)
                            ItemSearch.Schedule();
                        return;
                    }


                    // Only null or an empty string cancels the pending search. Whitespace-only
                    // text fails both checks, so it neither schedules nor cancels a search.
                    if (string.IsNullOrEmpty(ItemSeacrchValue))
                    {
                        ItemSearch.Invalidate();
                    }

                }
            }
        }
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
                    OnPropertyChange(this);

                    // Same rule as the item search, except that clearing the text leaves any
                    // pending account search in place.
                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue))
                    {
                        if (AcountSelectedRow?.Value != value)
                            AccountSearch.Schedule();
                        return;
                    }
                }
            }
        }
        public bool CanExcute
        {
            get { return _canExcute; }
            set
            {
                _canExcute = value;
                OnPropertyChange(this);
            }
        }

        public bool MeasureUnit
        {
            get { return _measureUnit; }
            set
            {
                _measureUnit = value;
                OnPropertyChange(this);
                // UnMeasureUnit is the inverse and has no field of its own, so it is re-announced
                // from here.
                OnPropertyChange(this, nameof(UnMeasureUnit));
            }
        }
        public bool UnMeasureUnit
        {
            get { return !_measureUnit; }

        }
        public bool IsExpiryDate
        {
            get { return _isExpiryDate; }
            set
            {
                _isExpiryDate = value;
                OnPropertyChange(this);
            }
        }
        public bool ExpiryDateVisibility
        {
            // Expiry dates are hidden in the second and fourth view types. The value is read from
            // the application settings on every access, and the setter's field is not used.
            get { return !(IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.SecondPurchaseInvoiceView) && !(IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)PurchaseInvoiceViewType.FourdPurchaseInvoiceView); }
            set
            {
                _isExpiryDateVisibility = value;
                OnPropertyChange(this);
            }
        }


        public bool IsYearMonthDay
        {
            get { return _isYearMonthDay; }
            set
            {
                _isYearMonthDay = value;
                OnPropertyChange(this);
            }
        }


        public bool FourdPurchaseInvoiceView
        {
            get { return _fourdPurchaseInvoiceView; }
            set
            {
                _fourdPurchaseInvoiceView = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// These integers place the barcode, measure-unit, price, expiry and type controls in the
        /// form's grid. Setting them rearranges the layout through binding.
        /// </summary>
        public int ItemBarcodeWidth
        {
            get { return itemBarcodeWidth; }
            set
            {
                itemBarcodeWidth = value; OnPropertyChange(this);
            }
        }
        public int ItemBarcodeColumnSpan
        {
            get { return _itemBarcodeColumnSpan; }
            set
            {
                _itemBarcodeColumnSpan = value;
                OnPropertyChange(this);
            }
        }
        public int MeasureUnitColumnSpan
        {
            get { return _measureUnitColumnSpan; }
            set
            {
                _measureUnitColumnSpan = value;
                OnPropertyChange(this);
            }
        }
        public int ItemBarcodeColumn
        {
            get { return _ItemBarcodeColumn; }
            set
            {
                _ItemBarcodeColumn = value;
                OnPropertyChange(this);
            }
        }
        public int BoxSalePriceColumn
        {
            get { return _boxSalePriceColumn; }
            set
            {
                _boxSalePriceColumn = value;
                OnPropertyChange(this);
            }
        }
        public int PiceSalePriceColumn
        {
            get { return _piceSalePriceColumn; }
            set
            {
                _piceSalePriceColumn = value;
                OnPropertyChange(this);
            }
        }
        public int ExpiryDateColumn
        {
            get { return _expiryDateColumn; }
            set
            {
                _expiryDateColumn = value;
                OnPropertyChange(this);
            }
        }
        public int TypeColumn
        {
            get { return _typeColumn; }
            set
            {
                _typeColumn = value;
                OnPropertyChange(this);
            }
        }
        public int TypeRow
        {
            get { return _typeRow; }
            set
            {
                _typeRow = value;
                OnPropertyChange(this);
            }
        }
        public int SecondRowHeight
        {
            get { return _secondRowHeight; }
            set
            {
                _secondRowHeight = value;
                OnPropertyChange(this);
            }
        }
        #endregion
        #endregion
    }
}
