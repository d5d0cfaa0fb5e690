/*
 * Holds one item row of an import, with the size level and category name as text, a CategoryId,
 * its measure unit rows, and Index, IsExsist and IsDeffrentMeasureUnit flags.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class ImportInputModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public string Imagepath { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    /// <summary>
    /// Sizelevel is a string here, unlike the SizeLevel enum in InputModel and EditModel.
    /// </summary>
    public string Sizelevel { get; set; }
    public string CategoryName { get; set; }
    public Guid CategoryId { get; set; }
    public int ItemNumber { get; set; }
    /// <summary>
    /// A HashSet, so rows equal under the row type's equality are kept once.
    /// </summary>
    public ICollection<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel> ItemMeagerUnit { get; set; } = new HashSet<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel>();

    public bool IsDeffrentMeasureUnit { get; set; }
    public int Index { get; set; }
    public bool IsExsist { get; set; }
    public bool IsSizing { get; set; }
}
