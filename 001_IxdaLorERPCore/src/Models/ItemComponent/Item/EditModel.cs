/*
 * Carries the values sent when an existing item is edited: its ItemId, descriptive, packing and
 * alert settings, its category, locker and OrigenNumberId links, and its measure unit rows.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class EditModel : IItemModel
{
    public Guid ItemId { get; set; }
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    /// <summary>
    /// Unlike InputModel, this model carries OldImagepath beside the Image bytes, and it also has
    /// an IsMovement flag.
    /// </summary>
    public byte[] Image { get; set; }
    public string OldImagepath { get; set; }
    public int ItemNumber { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public Guid CategoryId { get; set; }
    public bool IsMovement { get; set; }
    public int NumberAlarmDays { get; set; }
    public bool AlertInSales { get; set; }
    public bool AlertInPurchase { get; set; }
    public bool IsSizing { get; set; }
    public Guid LockerId { get; set; }
    public Guid OrigenNumberId { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can add rows without a null check.
    /// </summary>
    public List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel> ItemMeasureUnits { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel>();

}
