/*
 * Copies an InventoryMovement entity field for field into its created audit payload; the id, the
 * source and target inventory ids and the stamps pass through unchanged.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovements;

namespace IxdaLor.ERP.Application.Dtos.Send.InventoryMovements.V1
{
    public static class InventoryMovementDtoExtensions
    {
        public static InventoryMovementCreatedDto ToCreatedDto(this InventoryMovement m) => new()
        {
            Id = m.Id,
            Number = m.Number,
            Date = m.Date,
            Note = m.Note,
            FromInventoryId = m.FromInventoryId,
            ToInventoryId = m.ToInventoryId,
            UserId = m.UserId,
            CreatedBy = m.CreatedBy,
            CreatedAt = m.CreatedAt
        }; 
    }
}
