using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemComponent
{
    /// <summary>
    /// Barcode and the price columns take their size and type from SharedConfigurations, so
    /// changing a constant there changes these columns.
    /// </summary>
    public class ItemMeasureUnitConfigurations : SharedConfigurations, IEntityTypeConfiguration<ItemMeasureUnit>
    {
        public void Configure(EntityTypeBuilder<ItemMeasureUnit> builder)
        {
            builder.Property(i => i.Barcode).HasMaxLength(SmallField);
            builder.Property(i => i.Price).HasColumnType(DecimalField);
            builder.Property(i => i.SecondPrice).HasColumnType(DecimalField);
            builder.Property(i => i.ThirdPrice).HasColumnType(DecimalField);
            builder.Property(i => i.LastPurchasePrice).HasColumnType(DecimalField);

            // The barcode index is not unique, so two unit rows may share a barcode.
            builder.HasIndex(i => i.Barcode);

            // The barcode list kept for older callers is not stored; barcodes live in BarcodesV2.
            builder.Ignore(i => i.Barcodes);

            builder.HasOne(i => i.Item)
                .WithMany(it => it.ItemMeasureUnits)
                .HasForeignKey(i => i.ItemId);

            // A measure unit still used by any item's unit row cannot be deleted.
            builder.HasOne(i => i.MeasureUnit)
                .WithMany(m => m.ItemMeasureUnits)
                .HasForeignKey(i => i.MeasureUnitId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
