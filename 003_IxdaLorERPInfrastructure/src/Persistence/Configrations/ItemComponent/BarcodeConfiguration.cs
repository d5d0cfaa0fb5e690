/*
 * Maps the barcode entity: the value is required and capped at the shared big-field length. Each
 * barcode belongs to one item measure unit, and deleting that unit deletes its barcodes. Indexes
 * support lookups by value and by unit.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemComponent
{
    public class BarcodeConfiguration : SharedConfigurations, IEntityTypeConfiguration<Barcode>
    {
        public void Configure(EntityTypeBuilder<Barcode> builder)
        {
            builder.Property(b => b.Value)
                .HasMaxLength(BigField)
                .IsRequired();

            // Foreign key relationship with ItemMeasureUnit
            builder.HasOne(b => b.ItemMeasureUnit)
                .WithMany(imu => imu.BarcodesV2)
                .HasForeignKey(b => b.ItemMeasureUnitId)
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasIndex(b => b.Value);
            builder.HasIndex(b => new { b.Value, b.ItemMeasureUnitId });
            // This index lets the default barcode of a given measure unit be found by seeking on
            // unit and flag together.
            builder.HasIndex(b => new { b.ItemMeasureUnitId, b.IsDefault });
        }
    }
}
