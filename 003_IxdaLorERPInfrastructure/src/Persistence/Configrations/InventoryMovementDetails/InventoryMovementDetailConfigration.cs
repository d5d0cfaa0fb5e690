/*
 * Maps the inventory movement detail line: its sizing quantities use the shared decimal column
 * type, and each line belongs to one movement header and one item through those foreign keys.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryMovementDetails;

public class InventoryMovementDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<InventoryMovementDetail>
{
    public void Configure(EntityTypeBuilder<InventoryMovementDetail> builder)
    {
        // Both sizing quantities share the same decimal precision as the other stock quantities in
        // these mappings.
        builder.Property(sd => sd.SizingBoxQuantity).HasColumnType(Decimal9DigitField);
        builder.Property(sd => sd.SizingPieceQuantity).HasColumnType(Decimal9DigitField);

        builder.HasOne(i => i.InventoryMovement)
            .WithMany(a => a.InventoryMovementDetails)
            .HasForeignKey(p => p.InventoryMovementId);

        builder.HasOne(i => i.Item)
            .WithMany(a => a.InventoryMovementDetails)
            .HasForeignKey(p => p.ItemId);
    }
}
