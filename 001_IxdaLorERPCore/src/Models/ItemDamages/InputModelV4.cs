/*
 * Carries a damage record for one item in one inventory, given as new piece and box quantities
 * rather than as a detail row.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamages;

public class InputModelV4
{
    public Guid UserId { get; set; }
    public string Note { get; set; }
    public int Number { get; set; }
    public Guid ItemId { get; set; }
    public Guid InventoryId { get; set; }
    public decimal NewSizingPieceQuantity { get; set; }
    public decimal NewSizingBoxQuantity { get; set; }
}
