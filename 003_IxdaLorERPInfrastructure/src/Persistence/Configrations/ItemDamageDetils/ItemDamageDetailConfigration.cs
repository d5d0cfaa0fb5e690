/*
 * Maps the item damage detail line. Its sizing and old quantities use the shared decimal column
 * type. Each line is tied by foreign keys to one damage header, one item and one inventory, and
 * each of those entities exposes the lines through its ItemDamageDetails collection.
 */
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemDamages;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemDamageDetils;
public class ItemDamageDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<ItemDamageDetail>
{
    public void Configure(EntityTypeBuilder<ItemDamageDetail> builder)
    {
        builder.Property(sd => sd.SizingBoxQuantity).HasColumnType(Decimal9DigitField);
        builder.Property(sd => sd.SizingPieceQuantity).HasColumnType(Decimal9DigitField);
        builder.Property(sd => sd.OldQuantity).HasColumnType(Decimal9DigitField);

        builder.HasOne(i => i.ItemDamage)
            .WithMany(a => a.ItemDamageDetails)
            .HasForeignKey(p => p.ItemDamageId);

        builder.HasOne(i => i.Item)
            .WithMany(a => a.ItemDamageDetails)
            .HasForeignKey(p => p.ItemId);

        // The inventory link records which stock location the damaged quantity belongs to.
        builder.HasOne(i => i.Inventory)
            .WithMany(a => a.ItemDamageDetails)
            .HasForeignKey(p => p.InventoryId);
    }
}
