/*
 * Carries a stored item back to callers: descriptive and packing fields, picture bytes, category
 * and locker by id and name, alert settings, movement and sizing flags, and optional purchase
 * prices.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class OutputModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public byte[] Image { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public string CategoryName { get; set; }
    public string LockerName { get; set; }
    public Guid CategoryId { get; set; }
    public Guid LockerId { get; set; }
    public int ItemNumber { get; set; }
    public int NumberAlarmDays { get; set; }
    public bool AlertInSales { get; set; }
    public bool AlertInPurchase { get; set; }
    public bool IsMovement { get; set; }
    public bool IsSizing { get; set; }
    /// <summary>
    /// Both purchase values are nullable, so an unset value stays null rather than reading as zero.
    /// </summary>
    public decimal? PurchasePrice { get; set; }
    public decimal? PurchaseBox { get; set; }
    /// <summary>
    /// Measure unit rows sit in a HashSet that starts empty; ExtendOutputModel adds a separate List
    /// of the same row type.
    /// </summary>
    public ICollection<ItemComponent.ItemMeasureUnit.OutputModel> ItemMeagerUnit { get; set; } = new HashSet<ItemComponent.ItemMeasureUnit.OutputModel>();


}
