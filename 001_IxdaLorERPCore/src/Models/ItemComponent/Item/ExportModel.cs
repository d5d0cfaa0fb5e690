/*
 * Defines a flat row for item export, with up to two measure units laid out side by side as First
 * and Second columns, plus a wrapper that lists item output models.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class ExportModel
{
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public int ItemNumber { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public string CategoryName { get; set; }
    public string FirstMeasureUnit { get; set; }
    /// <summary>
    /// Per-unit prices and quantities are nullable, so an item with one unit can leave the Second
    /// columns null; the two last purchase prices are not nullable and default to zero.
    /// </summary>
    public decimal? FirstPrice { get; set; }
    public int? FirstQuantity { get; set; }
    public string FirstBarcode { get; set; }
    public string SecondMeasureUnit { get; set; }
    public decimal? SecondPrice { get; set; }
    public int? SecondQuantity { get; set; }
    public string SecondBarcode { get; set; }
    public int Index { get; set; }
    public bool IsSizing { get; set; }
    public decimal? PurchaseBox { get; set; }
    public decimal? PurchasePrice { get; set; }
    public decimal FirstLastPurchasePrice { get; set; }

    public decimal SecondLastPurchasePrice { get; set; }


}

public class ExportOutputModel
{
    /// <summary>
    /// A public field that starts as an empty list.
    /// </summary>
    public List<IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel> OutputModel = new List<IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel>();
}
