/*
 * Carries the values for creating a new item: name, country, box weight and container counts,
 * picture bytes, tariff, stock minimum, alert settings, and the category, locker and
 * OrigenNumberId links.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System;
using System.Collections.Generic;


namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class InputModel : IItemModel
{
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public byte[] Image { get; set; }
    public int ItemNumber { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public int NumberAlarmDays { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public Guid CategoryId { get; set; }
    public bool AlertInSales { get; set; }
    public bool AlertInPurchase { get; set; }
    public bool IsSizing { get; set; }
    public Guid LockerId { get; set; }
    public Guid OrigenNumberId { get; set; }
    /// <summary>
    /// Starts as an empty list; unlike EditModel this model has no ItemId, IsMovement or
    /// OldImagepath.
    /// </summary>
    public List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel> ItemMeasureUnits { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel>();
}
