/*
 * Maps ManufacturingDetail, the rows of a manufacturing, each tied to an item measure unit that
 * cannot be deleted while a detail references it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingProcesses;

public class ManufacturingDetailConfiguration :SharedConfigurations,
    IEntityTypeConfiguration<ManufacturingDetail>
{
    public void Configure(EntityTypeBuilder<ManufacturingDetail> builder)
    {
        builder.ToTable("ManufacturingDetails");

        // Quantity uses the shared DecimalField column type, unlike the location rows, which use
        // Decimal9DigitField.
        builder.Property(p => p.Quantity).HasColumnType(DecimalField);

        // Mirrors the ProcessDetails mapping in ManufacturingConfiguration; keep the key and
        // Cascade identical in both.
        builder.HasOne(d => d.Manufacturing)
            .WithMany(p => p.ProcessDetails)
            .HasForeignKey(d => d.ManufacturingId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(d => d.ItemMeasureUnit)
            .WithMany()
            .HasForeignKey(d => d.ItemMeasureUnitId)
            .OnDelete(DeleteBehavior.Restrict);

    }
}
