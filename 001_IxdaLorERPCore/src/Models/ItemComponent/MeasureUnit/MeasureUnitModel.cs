/*
 * Describes one measure unit row of an item with its barcodes, three sale prices, last purchase
 * price and box quantity.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

public class MeasureUnitModel : NotifyPropertyChanged
{
    /// <summary>
    /// These are auto-properties, so setting them makes no OnPropertyChange call.
    /// </summary>
    public KeyValuePair MeasureUnit { get; set; }
    public string Barcode { get; set; }
    public decimal SalsePrice { get; set; }
    public decimal LastPurchasePrice { get; set; }
    public int QuantityOfBox { get; set; }
    public decimal SecondPrice { get; set; }
    public decimal ThirdPrice { get; set; }
    public Guid Id { get; set; }
    public List<string> Barcodes { get; set; } = new List<string>();
}
