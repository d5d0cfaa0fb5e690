/*
 * Holds one line of a sales invoice as shown in the detail grid: the item, the measure unit, the
 * quantity and the money amounts, with change notification so bound cells refresh. Most money and
 * percentage setters round to four decimal places before storing. Two colour properties let the
 * owning form highlight a row and later restore its default look.
 */
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;

public class InputDetailGridRow : NotifyPropertyChanged
{
    public Guid Id { get; set; }
    private KeyValuePair _item;
    /// <summary>
    /// The setter notifies ItemName rather than Item, because the grid shows the name, which is
    /// read from Item.Value on each get.
    /// </summary>
    public KeyValuePair Item
    {
        get { return _item; }
        set
        {
            _item = value;
            OnPropertyChange(this, nameof(ItemName));
        }
    }
    
    public string ItemName
    {
        get { return Item.Value; }
    }
    /// <summary>
    /// These starting colours are the same pair that ResetRowColor writes back.
    /// </summary>
    private string _selectedRowColor = "#29DC08";
    private string _rowColor = "#FFFFFF";
    private KeyValuePair _measureUnit;

    private decimal _quantity;
    private decimal _price;
    private decimal _totalPrice;
    private decimal _reduction;
    private decimal _netValue;
    /// <summary>
    /// نسبة الخصم من الفاتورة
    /// </summary>
    private decimal _invoicePercentageReduction;
    private decimal _netValueWithoutInvoiceReduction;

    /// <summary>
    /// Starts as an empty set rather than null, so a row created without units can still be
    /// enumerated.
    /// </summary>
    public IEnumerable<Core.Models.ItemComponent.Item.ItemUnitsModel>? MeasureUnites { get; set; } = new HashSet<Core.Models.ItemComponent.Item.ItemUnitsModel>();
    /// <summary>
    /// Like Item, this notifies only the derived name property that reads MeasureUnit.Value.
    /// </summary>
    public KeyValuePair MeasureUnit
    {
        get { return _measureUnit; }
        set
        {
            _measureUnit = value;
            OnPropertyChange(this, nameof(MeasureUnitName));
        }
    }

    /// <summary>
    /// This is a plain auto-property and raises no change notification when it is set.
    /// </summary>
    public decimal MeasureUnitPiceQuantity { get; set; }
    public string? MeasureUnitName
    {
        get { return MeasureUnit.Value; }
    }

    public decimal Quantity
    {
        // The getter passes the stored value through the TrimDecimal extension. The field itself
        // keeps exactly what was set.
        get { return _quantity.TrimDecimal(); }
        set
        {
            _quantity = value;
            OnPropertyChange(this, nameof(Quantity));
        }
    }
    public decimal Price
    {
        get { return _price; }
        set
        {
            // Decimal.Round with no mode rounds half to even, so 2.00005 is stored as 2.0000 and
            // 2.00015 as 2.0002.
            _price = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(Price));
        }
    }
    public decimal TotalPrice
    {
        get { return _totalPrice; }
        set
        {
            _totalPrice = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(TotalPrice));
        }
    }

    public decimal Reduction
    {
        get { return _reduction; }
        set
        {
            _reduction = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(Reduction));
        }
    }

    /// <summary>
    /// نسبة الخصم من الفاتورة
    /// </summary>
    public decimal InvoicePercentageReduction
    {
        get { return _invoicePercentageReduction; }
        set
        {
            // This is rounded to four places like the money fields, so a percentage with a longer
            // fraction loses the extra digits.
            _invoicePercentageReduction = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(InvoicePercentageReduction));
        }
    }


    public decimal NetValue
    {
        get { return _netValue; }
        set
        {
            _netValue = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(NetValue));
        }
    }

    public decimal NetValueWithoutInvoiceReduction
    {
        get { return _netValueWithoutInvoiceReduction; }
        set
        {
            _netValueWithoutInvoiceReduction = Decimal.Round(value, 4);
            OnPropertyChange(this, nameof(NetValueWithoutInvoiceReduction));
        }
    }
    /// <summary>
    /// BatchPicks, IsAlertInSale and Id are plain auto-properties and raise no change notification.
    /// </summary>
    public IReadOnlyList<BatchPick>? BatchPicks { get; set; }
    public bool IsAlertInSale { get; set; }

    public string SelectedRowColor
    {
        get { return _selectedRowColor; }
        set
        {
            _selectedRowColor = value;
            OnPropertyChange(this, nameof(SelectedRowColor));
        }
    }
    
    public string RowColor
    {
        get { return _rowColor; }
        set
        {
            _rowColor = value;
            OnPropertyChange(this, nameof(RowColor));
        }
    }

    /// <summary>
    /// Both colours are set together so the selected and unselected looks of the row change as a
    /// pair.
    /// </summary>
    public void SetNotifyRowColor()
    {
        SelectedRowColor = "#2ACCF9";
        RowColor = "#74DEFC";
    }
    public void ResetRowColor()
    {
        SelectedRowColor = "#29DC08";
        RowColor = "#FFFFFF";
    }

    private decimal quantityMeasureUnit;
    /// <summary>
    /// Unlike the money properties above, this value is stored without rounding.
    /// </summary>
    public decimal QuantityMeasureUnit
    {
        get
        {
            return quantityMeasureUnit;
        }
        set
        {
            quantityMeasureUnit = value;
            OnPropertyChange(this, nameof(QuantityMeasureUnit));
        }
    }

    private int serialNumber;

    public int SerialNumber
    {
        get { return serialNumber; }
        set
        {
            serialNumber = value;
            OnPropertyChange(this, nameof(SerialNumber));
        }
    }

}
