/*
 * Describes an imported item by number and item pair, with per-unit rows of barcode, price and
 * quantity.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class ImportModel
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public KeyValuePair Item { get; set; }
    public IEnumerable<ItemUnitsImportModel> MeasureUnites { get; set; } = new HashSet<ItemUnitsImportModel>();

}

public class ItemUnitsImportModel
{
    public Guid Id { get; set; }
    public string Barcode { get; set; }
    public decimal Price { get; set; }
    public int Quantity { get; set; }
    /// <summary>
    /// SecondPrice and ThirdPrice have internal setters, so only code in this assembly can assign
    /// them.
    /// </summary>
    public decimal SecondPrice { get; internal set; }
    public decimal ThirdPrice { get; internal set; }
}
