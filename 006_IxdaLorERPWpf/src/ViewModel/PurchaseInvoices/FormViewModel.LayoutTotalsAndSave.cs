/*
 * Holds the layout switches, invoice totals, loading and save dispatch of the purchase invoice
 * form's view model. Bindable properties raise change notifications so the view can reposition
 * price columns, tab order and grids; OrderTabIndex and HidenBottenByPurchaseInvoiceViewType set
 * them from the configured PurchaseInvoiceViewType. The calculation methods share
 * TotelPurchasePrice, TotelReduction, TotelExchangeExpenses, NewExchangeRate and the selected
 * currency's ExchangeRate, and write per-row shares into PurchaseInvoiceDetailsRows before
 * TotelCalculation sums those rows into invoice totals. LoadAsync fills the lookup lists, and the
 * save path builds an input or edit model from the same state and chooses create, certified edit
 * or uncertified edit by Id and Certified.
 */
using System.IO;
using Microsoft.Data.SqlClient;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using TalroNex.MVVM.ViewModel;
using MemoryStream = System.IO.MemoryStream;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

public partial class FormViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Each setter passes its property name as a string to OnPropertyChange, so a renamed property
    /// needs its string renamed too or bound controls stop refreshing.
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
            OnPropertyChange(this, "BoxSalePriceTabIndex");
        }
    }

    public int BoxSaleEditPriceTabIndex
    {
        get
        {
            return _boxSaleEditPriceTabIndex;
        }
        set
        {
            _boxSaleEditPriceTabIndex = value;
            OnPropertyChange(this, "BoxSaleEditPriceTabIndex");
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
            OnPropertyChange(this, "PiceSalePriceTabIndex");
        }
    }

    public int PiceSaleEditPriceTabIndex
    {
        get
        {
            return _piceSaleEditPriceTabIndex;
        }
        set
        {
            _piceSaleEditPriceTabIndex = value;
            OnPropertyChange(this, "PiceSaleEditPriceTabIndex");
        }
    }

    public int BoxSaleEditPriceColumn
    {
        get
        {
            return _boxSaleEditPriceColumn;
        }
        set
        {
            _boxSaleEditPriceColumn = value;
            OnPropertyChange(this, "BoxSaleEditPriceColumn");
        }
    }

    public int PiceSaleEditPriceColumn
    {
        get
        {
            return _piceSaleEditPriceColumn;
        }
        set
        {
            _piceSaleEditPriceColumn = value;
            OnPropertyChange(this, "PiceSaleEditPriceColumn");
        }
    }

    public bool FourdPurchaseInvoiceViewGrid
    {
        get
        {
            return _fourdPurchaseInvoiceViewGrid;
        }
        set
        {
            _fourdPurchaseInvoiceViewGrid = value;
            OnPropertyChange(this, "FourdPurchaseInvoiceViewGrid");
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
            OnPropertyChange(this, "FirstPurchaseInvoiceViewGrid");
        }
    }

    /// <summary>
    /// Backed by _secondPurchaseInvoiceView, not by a field with the Grid suffix.
    /// </summary>
    public bool SecondPurchaseInvoiceViewGrid
    {
        get
        {
            return _secondPurchaseInvoiceView;
        }
        set
        {
            _secondPurchaseInvoiceView = value;
            OnPropertyChange(this, "SecondPurchaseInvoiceViewGrid");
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
            OnPropertyChange(this, "TotelPurchaseNetRow");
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
            OnPropertyChange(this, "TotalPurchaseNetLibyRow");
        }
    }

    public bool CanChangeSupplier
    {
        get
        {
            return _canChangeSupplier;
        }
        set
        {
            _canChangeSupplier = value;
            OnPropertyChange(this, "CanChangeSupplier");
        }
    }

    public bool CanChangeInventory
    {
        get
        {
            return _canChangeInventory;
        }
        set
        {
            _canChangeInventory = value;
            OnPropertyChange(this, "CanChangeInventory");
        }
    }

    public bool CanChangeClassification
    {
        get
        {
            return _canChangeClassification;
        }
        set
        {
            _canChangeClassification = value;
            OnPropertyChange(this, "CanChangeClassification");
        }
    }

    /// <summary>
    /// The setter also notifies NotIsSizingVisibility, because that property's getter is derived
    /// from this one and would otherwise show a stale value.
    /// </summary>
    public bool IsSizingVisibility
    {
        get
        {
            return _isSizingVisibility;
        }
        set
        {
            _isSizingVisibility = value;
            OnPropertyChange(this, "IsSizingVisibility");
            OnPropertyChange(this, "NotIsSizingVisibility");
        }
    }

    /// <summary>
    /// The getter always returns the negation of IsSizingVisibility, so the value stored by the
    /// setter never comes back through the getter.
    /// </summary>
    public bool NotIsSizingVisibility
    {
        get
        {
            return !IsSizingVisibility;
        }
        set
        {
            _notIsSizingVisibility = value;
            OnPropertyChange(this, "NotIsSizingVisibility");
        }
    }

    public bool GenerateBarcode { get; private set; }

    /// <summary>
    /// Setting the previous balance starts GetNextAccountBalanceAsync without awaiting it, so the
    /// setter returns before NextBalance has been recomputed.
    /// </summary>
    public decimal PreviousBalance
    {
        get
        {
            return previousBalance;
        }
        set
        {
            previousBalance = value;
            OnPropertyChange(this, "PreviousBalance");
            GetNextAccountBalanceAsync().GetAwaiter();
        }
    }

    public decimal NextBalance
    {
        get
        {
            return _nextBalance;
        }
        set
        {
            _nextBalance = value;
            OnPropertyChange(this, "NextBalance");
        }
    }

    public bool NotSetNewPrice { get; private set; }

    public bool ShowSecondItemPrice
    {
        get
        {
            return showSecondItemPrice;
        }
        set
        {
            showSecondItemPrice = value;
            OnPropertyChange(this, "ShowSecondItemPrice");
        }
    }

    /// <summary>
    /// Virtual so a derived view model can change what runs once an invoice has been created.
    /// </summary>
    protected virtual void OnCreateInvoiceComplete()
    {
        CreateInvoiceComplete();
    }

    /// <summary>
    /// The tab index 20 is assigned to the price box that should be reached late, and 0 to the one
    /// reached first. With two measure units the piece price comes first (piece 0, box 20); with
    /// one unit it is reversed (box 0, piece 20). The fifth view and the fallback branch set
    /// identical values, and only first-like views swap the edit columns and edit tab indexes,
    /// putting the box edit price at column 1 and tab 4.
    /// </summary>
    private void OrderTabIndex(bool isTwoMeasureUnit)
    {
        if (Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView)
        {
            if (isTwoMeasureUnit)
            {
                BoxSalePriceTabIndex = 20;
                PiceSalePriceTabIndex = 0;
                PiceSaleEditPriceColumn = 1;
                BoxSaleEditPriceColumn = 2;
                PiceSaleEditPriceTabIndex = 4;
                BoxSaleEditPriceTabIndex = 3;
            }
            else
            {
                PiceSaleEditPriceColumn = 1;
                BoxSaleEditPriceColumn = 2;
                PiceSaleEditPriceTabIndex = 4;
                BoxSaleEditPriceTabIndex = 3;
                BoxSalePriceTabIndex = 0;
                PiceSalePriceTabIndex = 20;
            }
        }
        else if (IsFirstLikeView)
        {
            if (isTwoMeasureUnit)
            {
                BoxSalePriceTabIndex = 20;
                PiceSalePriceTabIndex = 0;
                PiceSaleEditPriceColumn = 2;
                BoxSaleEditPriceColumn = 1;
                PiceSaleEditPriceTabIndex = 3;
                BoxSaleEditPriceTabIndex = 4;
            }
            else
            {
                PiceSaleEditPriceColumn = 2;
                BoxSaleEditPriceColumn = 1;
                PiceSaleEditPriceTabIndex = 3;
                BoxSaleEditPriceTabIndex = 4;
                BoxSalePriceTabIndex = 0;
                PiceSalePriceTabIndex = 20;
            }
        }
        else if (isTwoMeasureUnit)
        {
            BoxSalePriceTabIndex = 20;
            PiceSalePriceTabIndex = 0;
            PiceSaleEditPriceColumn = 1;
            BoxSaleEditPriceColumn = 2;
            PiceSaleEditPriceTabIndex = 4;
            BoxSaleEditPriceTabIndex = 3;
        }
        else
        {
            PiceSaleEditPriceColumn = 1;
            BoxSaleEditPriceColumn = 2;
            PiceSaleEditPriceTabIndex = 4;
            BoxSaleEditPriceTabIndex = 3;
            BoxSalePriceTabIndex = 0;
            PiceSalePriceTabIndex = 20;
        }
    }

    /// <summary>
    /// True for both the first and the split view types, so the two share one layout branch in
    /// OrderTabIndex.
    /// </summary>
    private static bool IsFirstLikeView => Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView || Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SplitPurchaseInvoiceView;

    /// <summary>
    /// Applies a column and grid arrangement for the view type read from the ERP settings. Any
    /// value not listed falls to default and returns without touching the layout, so the properties
    /// keep whatever values they already had.
    /// </summary>
    private void HidenBottenByPurchaseInvoiceViewType()
    {
        switch (Wpf.IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType)
        {
            default:
                return;
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView:
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.SplitPurchaseInvoiceView:
                ItemBarcodeColumnSpan = 2;
                ItemBarcodeColumn = 9;
                BoxSalePriceColumn = 3;
                PiceSalePriceColumn = 4;
                IsYearMonthDay = true;
                BoxSalePriceTabIndex = 20;
                PiceSalePriceTabIndex = 0;
                FirstPurchaseInvoiceViewGrid = true;
                break;
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView:
                ItemBarcodeColumnSpan = 2;
                ItemBarcodeColumn = 9;
                BoxSalePriceColumn = 2;
                PiceSalePriceColumn = 4;
                IsYearMonthDay = true;
                BoxSalePriceTabIndex = 20;
                PiceSalePriceTabIndex = 0;
                FirstPurchaseInvoiceViewGrid = false;
                SecondPurchaseInvoiceViewGrid = true;
                SecondRowHeight = 3;
                break;
            // The second and fourth views hide the measure unit and widen its column span to 2
            // instead.
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView:
                MeasureUnit = false;
                MeasureUnitColumnSpan = 2;
                ItemBarcodeColumnSpan = 2;
                ItemBarcodeColumn = 9;
                BoxSalePriceColumn = 6;
                PiceSalePriceColumn = 5;
                SecondRowHeight = 3;
                SecondPurchaseInvoiceViewGrid = true;
                break;
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView:
                ItemBarcodeColumnSpan = 2;
                ItemBarcodeColumn = 9;
                BoxSalePriceColumn = 5;
                PiceSalePriceColumn = 4;
                ExpiryDateColumn = 7;
                IsExpiryDate = true;
                IsYearMonthDay = false;
                FirstPurchaseInvoiceViewGrid = true;
                break;
            // Only this view moves the barcode to column 4, sets the type field's row and column,
            // and moves the two net total rows to rows 2 and 3.
            case (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView:
                MeasureUnit = false;
                MeasureUnitColumnSpan = 2;
                ItemBarcodeColumnSpan = 2;
                ItemBarcodeColumn = 4;
                BoxSalePriceColumn = 6;
                PiceSalePriceColumn = 5;
                FourdPurchaseInvoiceView = false;
                TypeRow = 0;
                TypeColumn = 4;
                SecondRowHeight = 1;
                FourdPurchaseInvoiceViewGrid = true;
                TotelPurchaseNetRow = 2;
                TotalPurchaseNetLibyRow = 3;
                break;
        }
    }

    public void SetCmbItem_KeyDown(bool v)
    {
        OnCmbItem_KeyDown(v);
    }

    public void SetCmbProduct_KeyDown(bool v)
    {
        OnCmbProduct_KeyDown(v);
    }

    /// <summary>
    /// Example: purchase price 100, reduction 10, exchange rate 4.8 and exchange expenses 20 give
    /// (100 - 10) × 4.8 + 20 = 452. The reduction is taken off in the invoice currency before
    /// conversion, while the expenses are added after it.
    /// </summary>
    protected void TotelPriceWithExpensesCalculation()
    {
        TotelPriceWithExpenses = (TotelPurchasePrice - TotelReduction) * CurrencieSelectedRow.ExchangeRate + TotelExchangeExpenses;
    }

    /// <summary>
    /// Dividing by one when the purchase total is zero avoids a DivideByZeroException on decimal
    /// division. Example: 452 / 100 gives a rate of 4.52 per invoice-currency unit, expenses
    /// included.
    /// </summary>
    protected void NewExchangeRateCalculation()
    {
        if (TotelPurchasePrice == decimal.Zero)
        {
            NewExchangeRate = TotelPriceWithExpenses / decimal.One;
        }
        else
        {
            NewExchangeRate = TotelPriceWithExpenses / TotelPurchasePrice;
        }
    }

    /// <summary>
    /// Spreads the invoice-level reduction over the rows in proportion to each row's Price ×
    /// Quantity, and refreshes each row's converted price with NewExchangeRate. Example: rows worth
    /// 30 and 70 with a purchase total of 100 and a reduction of 10 get shares of 3 and 7.
    /// NewExchangeRate should already be current, since the converted values read it.
    /// </summary>
    public void TotelReductionCalculation()
    {
        if (PurchaseInvoiceDetailsRows.Count <= 0)
        {
            return;
        }
        // With a zero purchase total the divisor is replaced by one, so each share becomes the
        // full row total times TotelReduction, and this branch also adds the row's own Reduction.
        if (TotelPurchasePrice == decimal.Zero)
        {
            foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
            {
                purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.TotelSingelReduction = purchaseInvoiceDetailsRow.TotallItemPrice / decimal.One * TotelReduction + purchaseInvoiceDetailsRow.Reduction;
                // The row's own reduction is converted with the currency rate and spread per unit
                // by dividing by Quantity, so a row whose Quantity is zero throws
                // DivideByZeroException here.
                purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
                // The row total in local currency is the line value at NewExchangeRate less the
                // converted row reduction, and TotelCalculation sums these values.
                purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
            }
            return;
        }
        foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
        {
            purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotelSingelReduction = purchaseInvoiceDetailsRow.TotallItemPrice / TotelPurchasePrice * TotelReduction;
            purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
        }
    }

    /// <summary>
    /// Same proportional spreading as TotelReductionCalculation, but for TotelExchangeExpenses into
    /// each row's Expenses. Example: rows worth 30 and 70 with total 100 and expenses 20 get 6 and
    /// 14.
    /// </summary>
    public void TotelExpensesCalculation()
    {
        if (PurchaseInvoiceDetailsRows.Count <= 0)
        {
            return;
        }
        if (TotelPurchasePrice == decimal.Zero)
        {
            foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
            {
                purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.Expenses = purchaseInvoiceDetailsRow.TotallItemPrice / decimal.One * TotelExchangeExpenses;
                purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
            }
            return;
        }
        foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
        {
            purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.Expenses = purchaseInvoiceDetailsRow.TotallItemPrice / TotelPurchasePrice * TotelExchangeExpenses;
            purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
        }
    }

    /// <summary>
    /// Subtracts each row's share of TotelReduction from TotelSingelReduction, undoing
    /// TotelReductionCalculation. The share is recomputed from the current TotelPurchasePrice and
    /// TotelReduction, so both must still hold the values used when the share was added, or a
    /// remainder is left on the rows.
    /// </summary>
    public void RemoveTotelReductionCalculation()
    {
        if (PurchaseInvoiceDetailsRows.Count <= 0)
        {
            return;
        }
        if (TotelPurchasePrice == decimal.Zero)
        {
            foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
            {
                purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.TotelSingelReduction -= purchaseInvoiceDetailsRow.TotallItemPrice / decimal.One * TotelReduction;
                purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
            }
            return;
        }
        foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
        {
            purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotelSingelReduction -= purchaseInvoiceDetailsRow.TotallItemPrice / TotelPurchasePrice * TotelReduction;
            purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
        }
    }

    /// <summary>
    /// Unlike the reduction counterpart it assigns Expenses rather than subtracting, so each row
    /// ends up holding its share of whatever TotelExchangeExpenses holds at the time of the call.
    /// </summary>
    public void RemoveTotelExpensesCalculation()
    {
        if (PurchaseInvoiceDetailsRows.Count <= 0)
        {
            return;
        }
        if (TotelPurchasePrice == decimal.Zero)
        {
            foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
            {
                purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.Expenses = purchaseInvoiceDetailsRow.TotallItemPrice / decimal.One * TotelExchangeExpenses;
                purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
                purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
            }
            return;
        }
        foreach (PurchaseInvoiceDetailsRow purchaseInvoiceDetailsRow in PurchaseInvoiceDetailsRows)
        {
            purchaseInvoiceDetailsRow.TotallItemPrice = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.Expenses = purchaseInvoiceDetailsRow.TotallItemPrice / TotelPurchasePrice * TotelExchangeExpenses;
            purchaseInvoiceDetailsRow.PriceLiby = purchaseInvoiceDetailsRow.Price * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate / purchaseInvoiceDetailsRow.Quantity;
            purchaseInvoiceDetailsRow.TotallItemPriceLiby = purchaseInvoiceDetailsRow.Price * purchaseInvoiceDetailsRow.Quantity * NewExchangeRate - purchaseInvoiceDetailsRow.Reduction * CurrencieSelectedRow.ExchangeRate;
        }
    }

    /// <summary>
    /// Reduction shares are applied before expense shares; both steps refresh TotallItemPrice and
    /// the converted row values.
    /// </summary>
    protected void Calculation()
    {
        TotelReductionCalculation();
        TotelExpensesCalculation();
    }

    /// <summary>
    /// Adds the current Reduction on every call, so calling it twice for one item counts that
    /// reduction twice.
    /// </summary>
    protected void TotelItemReductionCalculation()
    {
        TotelItemReduction += Reduction;
    }

    /// <summary>
    /// Runs the expense step before the reduction step, the reverse of Calculation.
    /// </summary>
    protected void RemoveReductionAndExpenses()
    {
        RemoveTotelExpensesCalculation();
        RemoveTotelReductionCalculation();
    }

    /// <summary>
    /// Sums row reductions plus the invoice reduction, row expenses, and the local net as the row
    /// totals less expenses. PaidValue is filled in automatically only for a cash invoice not paid
    /// by cheque and when erditLoded is false, rounded to 3 places. Example: row totals 120.4567
    /// and expenses 0.1 give 120.357. Notifications are raised by hand for TotelPurchasePrice and
    /// TotelPurchaseNet, whose setters are not called here.
    /// </summary>
    public void TotelCalculation()
    {
        TotelPurchaseReduction = PurchaseInvoiceDetailsRows.Sum((PurchaseInvoiceDetailsRow i) => i.Reduction) + TotelReduction;
        TotelPurchaseExpenses = PurchaseInvoiceDetailsRows.Sum((PurchaseInvoiceDetailsRow i) => i.Expenses);
        TotalPurchaseNetLiby = PurchaseInvoiceDetailsRows.Sum((PurchaseInvoiceDetailsRow i) => i.TotallItemPriceLiby) - TotelPurchaseExpenses;
        if (!erditLoded && Classification == InvoiceClassification.Cash && Type != PaymentType.Cheques)
        {
            PaidValue = decimal.Round(PurchaseInvoiceDetailsRows.Sum((PurchaseInvoiceDetailsRow i) => i.TotallItemPriceLiby) - TotelPurchaseExpenses, 3);
        }
        TotelPurchasePriceee = TotelPurchasePrice;
        OnPropertyChange(this, "TotelPurchasePrice");
        OnPropertyChange(this, "TotelPurchaseNet");
    }

    /// <summary>
    /// Copies the exchange expenses into TotelExpenses without conversion.
    /// </summary>
    private void ConvertTotelExchangeExpenses()
    {
        TotelExpenses = TotelExchangeExpenses;
    }

    /// <summary>
    /// FilterLockerAsync runs before the session check, so it runs even when no session is open;
    /// without a session the method returns with no message. An invalid preload response is shown
    /// to the user and leaves the lists unchanged, and any exception is logged and swallowed, so
    /// callers never see a failure.
    /// </summary>
    public async Task LoadAsync()
    {
        await FilterLockerAsync();
        if (!_erpServices.IsSessionOpen())
        {
            return;
        }
        try
        {
            using Wpf.IxdaLorApp.ERPApp app = await _erpServices.InitializeAsync(doBaseChecks: false);
            Response<PreloadModel> preloadResponse = await app.PurchaseInvoice.PreloadAsync();
            if (!preloadResponse.IsValid)
            {
                _erpServices.DisplayMessage(preloadResponse);
                return;
            }
            PaymentMethodsRows.Replace(preloadResponse.Model.PaymentMethods.ToCustomGrids());
            InventoryRows.Replace(preloadResponse.Model.Inventorys);
            ExpenseCurrencieRows.Replace(preloadResponse.Model.Currencies);
            AccountRows.Replace(preloadResponse.Model.Accounts);
            Number = preloadResponse.Model.LastInvoiceNumber;
            // Both currency selections take the first currency whose Name equals the literal and
            // become null if none matches, which EnsureInvoiceHeaderComplete later reports.
            CurrencieSelectedRow = ExpenseCurrencieRows.Where((Core.Models.Currencies.OutputModel i) => i.Name == "دينار").FirstOrDefault();
            ExpenseCurrencieSelectedRow = ExpenseCurrencieRows.Where((Core.Models.Currencies.OutputModel i) => i.Name == "دينار").FirstOrDefault();
            // Clears the account so the user must pick one before saving.
            AcountSelectedRow = null;
            CmbNameVisibility = true;
            CmbBarcodeVisibility = false;
            // Only users in the main department load the department list; an invalid response is
            // ignored without a message.
            if (_currentUser.IsMainDepartment)
            {
                Response<List<KeyValuePair>> supplierResponse = await app.Department.IndexAsync();
                if (supplierResponse.IsValid)
                {
                    DepartmentRows.Replace(supplierResponse.Model);
                }
            }
        }
        catch (Exception ex)
        {
            _erpServices.LogError("PurchaseInvoice / LoadAsync ", null, ex);
        }
    }

    /// <summary>
    /// Replaces ExpenseRows with the server's expense list; an invalid response is shown and leaves
    /// the rows unchanged, and an exception is logged rather than rethrown.
    /// </summary>
    public async Task GetExpensesAsync()
    {
        try
        {
            using Wpf.IxdaLorApp.ERPApp app = await _erpServices.InitializeAsync(doBaseChecks: false);
            Response<IEnumerable<KeyValuePair>> keyValuePairs = await app.PurchaseExpense.GetExpensesAsync();
            if (!keyValuePairs.IsValid)
            {
                _erpServices.DisplayMessage(keyValuePairs);
                return;
            }
            ExpenseRows.Replace(keyValuePairs.Model);
        }
        catch (Exception ex)
        {
            _erpServices.LogError("PurchaseInvoice / GetExpensesByClassification ", null, ex);
        }
    }

    /// <summary>
    /// Checks the account, currency, inventory and payment method in that order, shows the message
    /// for the first one missing and returns false, so only one message appears per attempt.
    /// </summary>
    private bool EnsureInvoiceHeaderComplete()
    {
        if (AcountSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectAccount);
            return false;
        }
        if (CurrencieSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectCurrencies);
            return false;
        }
        if (InventorySelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectInventory);
            return false;
        }
        if (PaymentMethodSelectedRow == null)
        {
            _erpServices.DisplayMessage(Messages.SelectPaymentMethod);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Dereferences the four selections that EnsureInvoiceHeaderComplete checks, so a null
    /// selection here throws NullReferenceException. Multiplying PaidValue by 1.0m keeps its value
    /// and only adds one decimal place to its scale, e.g. 5 becomes 5.0. Row and expense grids are
    /// converted through the ToModelInvoces and ToModels extensions.
    /// </summary>
    private Core.Models.PurchaseInvoices.InputModel BuildInputModel(bool certified)
    {
        return new Core.Models.PurchaseInvoices.InputModel
        {
            AccountId = AcountSelectedRow.Key,
            CurrencyId = CurrencieSelectedRow.Id,
            InventoryId = InventorySelectedRow.Key,
            UserId = _currentUser.Id,
            PaymentMethodId = PaymentMethodSelectedRow.Id,
            Number = Number,
            Classification = Classification,
            Type = Type,
            Date = Date,
            SupplierInvoiceDate = SupplierInvoiceDate,
            ImagePath = ImagePath,
            SupplierInvoiceNumber = SupplierInvoiceNumber,
            Note = Note,
            TotalPrice = TotelPurchasePrice,
            TotelReduction = TotelPurchaseReduction,
            PaidValue = PaidValue * 1.0m,
            TotelNet = TotelPurchaseNet,
            TotelExpenses = TotelPurchaseExpenses,
            TotalPurchaseLiby = TotalPurchaseNetLiby,
            NewExchangeRate = NewExchangeRate,
            Certified = certified,
            SessionId = Wpf.IxdaLorApp.ERPSettingProperty.ActiveSessionId,
            PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces(),
            PurchaseExpenses = PurchaseExpenseGridRows.ToModels()
        };
    }

    /// <summary>
    /// Carries the same fields as BuildInputModel plus the rows removed during editing, so the edit
    /// can drop them; it has the same null-selection rule.
    /// </summary>
    private Core.Models.PurchaseInvoices.EditModel BuildEditModel(bool certified)
    {
        return new Core.Models.PurchaseInvoices.EditModel
        {
            AccountId = AcountSelectedRow.Key,
            CurrencyId = CurrencieSelectedRow.Id,
            InventoryId = InventorySelectedRow.Key,
            UserId = _currentUser.Id,
            PaymentMethodId = PaymentMethodSelectedRow.Id,
            Number = Number,
            Classification = Classification,
            Type = Type,
            Date = Date,
            SupplierInvoiceDate = SupplierInvoiceDate,
            ImagePath = ImagePath,
            SupplierInvoiceNumber = SupplierInvoiceNumber,
            Note = Note,
            TotalPrice = TotelPurchasePrice,
            TotelReduction = TotelPurchaseReduction,
            PaidValue = PaidValue * 1.0m,
            TotelNet = TotelPurchaseNet,
            TotelExpenses = TotelPurchaseExpenses,
            TotalPurchaseLiby = TotalPurchaseNetLiby,
            NewExchangeRate = NewExchangeRate,
            Certified = certified,
            PurchaseInvoicedetails = PurchaseInvoiceDetailsRows.ToModelInvoces(),
            PurchaseExpenses = PurchaseExpenseGridRows.ToModels(),
            PurchaseInvoiceRemoveddetails = PurchaseInvoiceRemoveddetails.ToModelInvoces(),
            SessionId = Wpf.IxdaLorApp.ERPSettingProperty.ActiveSessionId
        };
    }

    /// <summary>
    /// The IdempotentId is read once and passed to whichever operation runs. An empty Id means a
    /// new invoice and goes to CreateAsync; an existing invoice goes to EditAsync when Certified is
    /// true and to EditSaveUnCertifiedAsync otherwise, so exactly one branch runs.
    /// </summary>
    private async Task SafeSaveAsync()
    {
        var id = IdempotentId;
        if (Id == default(Guid))
        {
            await _erpServices.SafeExcuteAsync(CreateAsync, id);
        }
        else if (Id != default(Guid) && Certified)
        {
            await _erpServices.SafeExcuteAsync(EditAsync, id);
        }
        else if (Id != default(Guid) && !Certified)
        {
            await _erpServices.SafeExcuteAsync(EditSaveUnCertifiedAsync, id);
        }
    }
}
