/*
 * Pairs an item's name and sizing flag with editable barcode and price rows built on a
 * NotifyPropertyChanged base.
 */
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class BarcodOutputWPriceModel:NotifyPropertyChanged
{
    /// <summary>
    /// ItemName and Barcodes are public fields, and no change call is made for them or for
    /// IsSizing.
    /// </summary>
    public string ItemName;
    public bool IsSizing { get; set; }
    public List<CostomBarcodModel> Barcodes = new List<CostomBarcodModel>();

}

public class CostomBarcodModel : NotifyPropertyChanged
{
    private string _barcode;
    public string Barcode
    {
        get { return _barcode; }
        set
        {
            // Each setter stores the value first and then calls OnPropertyChange with the property
            // name, so the call comes after the new value is in place.
            _barcode = value;
            OnPropertyChange(this, nameof(Barcode));
        }
    }

    private string _price;
    public string Price
    {
        get { return _price; }
        set
        {
            _price = value;
            OnPropertyChange(this, nameof(Price));
        }
    }

}
