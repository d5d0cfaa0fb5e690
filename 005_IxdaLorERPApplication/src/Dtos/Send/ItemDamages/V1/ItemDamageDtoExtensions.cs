/*
 * Builds item damage audit payloads: whole-record created and updated events with a nested detail
 * list, and per-line added and updated events that pair the header with one line. ToDetailDto is
 * the shared projection for the nested lines. No mapper checks its input; each copies values as
 * the entities hold them.
 */
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    /// <summary>
    /// Maps damage entities to versioned audit payloads; every mapper copies DepartmentId as is,
    /// so a null department stays null in the payload.
    /// </summary>
    public static class ItemDamageDtoExtensions
    {
        /// <summary>
        /// Details is a fresh list built by spreading the projected lines in ItemDamageDetails
        /// order; a record without lines gives an empty list.
        /// </summary>
        public static ItemDamageCreatedDto ToCreatedDto(this ItemDamage d) => new()
        {
            Id = d.Id,
            UserId = d.UserId,
            Number = d.Number,
            Note = d.Note,
            TotalPrice = d.TotalPrice,  
            DamageState = d.DamageState,    
            Date = d.Date,
            DepartmentId = d.DepartmentId,
            Details = [.. d.ItemDamageDetails.Select(ToDetailDto)]
        };

        /// <summary>
        /// Same shape as the created mapping, so the updated event carries the whole current line
        /// list, not only the lines that changed.
        /// </summary>
        public static ItemDamageUpdatedDto ToUpdatedDto(this ItemDamage d) => new()
        {
            Id = d.Id,
            UserId = d.UserId,
            Number = d.Number,
            Note = d.Note,
            TotalPrice = d.TotalPrice,
            DamageState = d.DamageState,
            Date = d.Date,
            DepartmentId = d.DepartmentId,
            Details = [.. d.ItemDamageDetails.Select(ToDetailDto)]
        };

        /// <summary>
        /// The nested line drops the header data; DetailId takes the line's Id, and OldQuantity is
        /// copied beside the two sizing quantities.
        /// </summary>
        private static ItemDamageDetailDto ToDetailDto(ItemDamageDetail x) => new()
        {
            DetailId = x.Id,
            ItemId = x.ItemId,
            InventoryId = x.InventoryId,
            SizingPieceQuantity = x.SizingPieceQuantity,
            SizingBoxQuantity = x.SizingBoxQuantity,
            OldQuantity = x.OldQuantity
        };

        /// <summary>
        /// The header's Id becomes ItemDamageId and the line's Id becomes DetailId; TotalPrice,
        /// Note, DamageState and DepartmentId come from the header, not the line.
        /// </summary>
        public static ItemDamageDetailAddedDto ToDetailAddedDto(
        this ItemDamage d,
        ItemDamageDetail line)
        => new()
        {
            ItemDamageId = d.Id,
            DetailId = line.Id,
            UserId = d.UserId,
            Number = d.Number,
            Note = d.Note,
            TotalPrice = d.TotalPrice,
            DamageState = d.DamageState,
            Date = d.Date,
            ItemId = line.ItemId,
            InventoryId = line.InventoryId,
            SizingPieceQuantity = line.SizingPieceQuantity,
            SizingBoxQuantity = line.SizingBoxQuantity,
            OldQuantity = line.OldQuantity,
            DepartmentId = d.DepartmentId
        };

        /// <summary>
        /// Mirrors ToDetailAddedDto field for field and differs only in its target type, so the two
        /// stay in step only if they are edited together.
        /// </summary>
        public static ItemDamageDetailUpdatedDto ToDetailUpdatedDto(this ItemDamage d, ItemDamageDetail line) => new()
        {
            ItemDamageId = d.Id,
            DetailId = line.Id,
            UserId = d.UserId,
            Number = d.Number,
            Note = d.Note,
            TotalPrice = d.TotalPrice,
            DamageState = d.DamageState,
            Date = d.Date,
            ItemId = line.ItemId,
            InventoryId = line.InventoryId,
            SizingPieceQuantity = line.SizingPieceQuantity,
            SizingBoxQuantity = line.SizingBoxQuantity,
            OldQuantity = line.OldQuantity,
            DepartmentId = d.DepartmentId
        };
    }
}
