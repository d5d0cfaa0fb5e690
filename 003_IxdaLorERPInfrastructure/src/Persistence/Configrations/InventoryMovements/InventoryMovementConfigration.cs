/*
 * Maps the inventory movement header: it sets the length of the note and the type of the date
 * column, and it indexes the number as unique and the date for searches. It links each movement to
 * the user who made it and to its source and destination inventories.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Infrastructure.Shared;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryMovements;
public class InventoryMovementConfigration : SharedConfigurations, IEntityTypeConfiguration<InventoryMovement>
{
    public void Configure(EntityTypeBuilder<InventoryMovement> builder)
    {
        builder.Property(i => i.Note).HasMaxLength(MidField);
        builder.Property(i => i.Date).HasColumnType(DateField);

        // Uniqueness is enforced by the database, so saving a second movement with an existing
        // Number fails.
        builder.HasIndex(i => i.Number).IsUnique();
        builder.HasIndex(i => i.Date);

        builder.HasOne(i => i.User)
            .WithMany(a => a.InventoryMovements)
            .HasForeignKey(p => p.UserId);
        // Both inventory links use Restrict, so an inventory cannot be deleted while any movement
        // names it as source or destination.
        builder.HasOne(i => i.FromInventory)
            .WithMany(a => a.FromInventoryMovements)
            .HasForeignKey(p => p.FromInventoryId)
            .OnDelete(DeleteBehavior.Restrict);
        builder.HasOne(i => i.ToInventory)
            .WithMany(a => a.ToInventoryMovements)
            .HasForeignKey(p => p.ToInventoryId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
