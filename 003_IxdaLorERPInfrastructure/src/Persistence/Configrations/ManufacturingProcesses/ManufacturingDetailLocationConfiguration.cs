/*
 * Maps ManufacturingDetailLocation, rows that link a manufacturing detail to an inventory detail
 * with a quantity, reachable as RawMaterialLocations on the detail. Both links cascade, so a
 * location row is deleted when its inventory detail is deleted, or when its manufacturing detail
 * is deleted, including when a manufacturing's details are cascaded away.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingProcesses;

public class ManufacturingDetailLocationConfiguration :SharedConfigurations, IEntityTypeConfiguration<ManufacturingDetailLocation>
{
    public void Configure(EntityTypeBuilder<ManufacturingDetailLocation> builder)
    {
        builder.ToTable("ManufacturingDetailLocations");

        builder.Property(l => l.Quantity).HasColumnType(Decimal9DigitField);

        // FK → InventoryDetail
        builder.HasOne(l => l.InventoryDetail)
            .WithMany(id => id.ManufacturingDetailLocations)
            .HasForeignKey(l => l.InventoryDetailId)
            .OnDelete(DeleteBehavior.Cascade);

        // FK → ManufacturingDetail
        builder.HasOne(l => l.ManufacturingDetail)
            .WithMany(d => d.RawMaterialLocations)
            .HasForeignKey(l => l.ManufacturingDetailId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
