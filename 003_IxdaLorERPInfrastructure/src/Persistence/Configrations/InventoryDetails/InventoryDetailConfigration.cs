/*
 * Maps the inventory detail entity, which holds stock quantities and costs per inventory and item.
 * It sets the decimal column types and stores Source as text. It declares several plain, filtered
 * and covering indexes over inventory, item, quantity, state and expiry. It links each detail to
 * its inventory and item and, optionally, to the purchase, manufacturing, movement or damage
 * detail it came from. A row version guards concurrent edits.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryDetails;

public class InventoryDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<InventoryDetail>
{
    public void Configure(EntityTypeBuilder<InventoryDetail> builder)
    {

        builder.Property(i => i.PurchasePrice).HasColumnType(Decimal9DigitField);
        builder.Property(i => i.PurchaseExpenses).HasColumnType(Decimal9DigitField);
        builder.Property(i => i.PurchaseOutReduction).HasColumnType(Decimal9DigitField);
        builder.Property(i => i.OriginalCostBasis).HasColumnType(Decimal9DigitField);

        // Source is stored as its enum name, up to 255 characters. The filtered index below
        // interpolates InventorySource.Transfer, which produces that same name, so its filter
        // matches only transfer rows that still have stock and a recorded original cost.
        builder.Property(i => i.Source)
    .HasConversion<string>()
    .HasMaxLength(255);

        // Create an index for InventoryDetail scenario with Source and OriginalCostBasis conditions
        builder.HasIndex(i => new
        {
            i.Source,
            i.AvailableQuantity,
            i.OriginalCostBasis
        })
   .HasFilter($"[Source] = '{InventorySource.Transfer}' AND [AvailableQuantity] > 0 AND [OriginalCostBasis] IS NOT NULL");

        builder.HasIndex(i => i.ItemExpiryDate);

        builder.HasIndex(i => new
        {
            i.State,
            i.AvailableQuantity,
            i.ItemExpiryDate
        });

        builder.Property(sd => sd.AvailableQuantity).HasColumnType(Decimal9DigitField);

        builder.Property(i => i.ItemName)
            .HasMaxLength(400);

        // AvailableQuantity is carried as an included column, so a query that seeks by inventory
        // and item name and reads only the quantity can be answered from the index alone.
        builder.HasIndex(i => new
        {
            i.InventoryId,
            i.ItemName,
            i.Id
        })
   .IncludeProperties(i => i.AvailableQuantity)
   .HasDatabaseName("IX_InventoryDetails_Inventory_ItemName");

        // This index holds only rows whose ItemName is null, which keeps it small while still
        // allowing those rows to be found by ItemId.
        builder.HasIndex(i => i.ItemId)
    .HasFilter("[ItemName] IS NULL")
    .HasDatabaseName("IX_InventoryDetails_ItemName_Null");

        builder.HasIndex(id => id.InventoryId);

        builder.HasIndex(id => new
        {
            id.InventoryId,
            id.ItemId,
            id.State,
            id.AvailableQuantity
        });

        builder.HasIndex(id => new
        {
            id.ItemId,
            id.InventoryId,
            id.AvailableQuantity,
            id.ItemExpiryDate
        });

        builder.HasOne(id => id.Inventory)
            .WithMany(i => i.InventoryDetails)
            .HasForeignKey(id => id.InventoryId);

        builder.HasOne(id => id.Item)
            .WithMany(i => i.InventoryDetails)
            .HasForeignKey(id => id.ItemId);

        // These four source links are optional, and Restrict blocks deleting a source detail while
        // inventory details still reference it.
        builder.HasOne(id => id.PurchaseInvoicedetail)
            .WithMany(i => i.InventoryDetails)
            .HasForeignKey(id => id.PurchaseInvoicedetailId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(id => id.ManufacturingDetail)
            .WithMany(md => md.InventoryDetails)
            .HasForeignKey(id => id.ManufacturingDetailId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(id => id.InventoryMovementDetail)
            .WithMany(imd => imd.InventoryDetails)
            .HasForeignKey(id => id.InventoryMovementDetailId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(id => id.ItemDamageDetail)
            .WithMany(idd => idd.InventoryDetails)
            .HasForeignKey(id => id.ItemDamageDetailId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Unlike the source links, deleting an inventory detail also deletes its manufacturing
        // detail locations.
        builder.HasMany(id => id.ManufacturingDetailLocations)
        .WithOne(l => l.InventoryDetail)
        .HasForeignKey(l => l.InventoryDetailId)
        .OnDelete(DeleteBehavior.Cascade);

        builder.HasIndex(id => id.Source);

        // Both filtered indexes leave out rows with zero or negative stock, so they cover only
        // lots that can still be drawn from.
        builder.HasIndex(id => new
        {
            id.InventoryId,
            id.AvailableQuantity
        })
        .HasFilter("[AvailableQuantity] > 0");

        builder.HasIndex(id => new
        {
            id.ItemId,
            id.AvailableQuantity,
            id.PurchasePrice
        })
        .HasFilter("[AvailableQuantity] > 0");

        // EF Core checks the row version on update and delete; if another writer changed the row
        // first, SaveChanges throws a concurrency exception instead of overwriting.
        builder.Property(id => id.RowVersion)
            .IsRowVersion();
    }
}
