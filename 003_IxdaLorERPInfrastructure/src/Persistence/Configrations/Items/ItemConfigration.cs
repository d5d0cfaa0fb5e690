/*
 * Maps items with text sizes, optional locker, origin number and product links, a unique
 * ItemNumber, and several indexes for name search. NameLower is a stored computed column that the
 * database derives from Name, so queries on the lowered name can use its indexes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Items;

public class ItemConfigration : SharedConfigurations, IEntityTypeConfiguration<Item>
{
    public void Configure(EntityTypeBuilder<Item> builder)
    {
        builder.Property(i => i.Name)
            .HasMaxLength(MidField)
            .IsRequired();

        builder.Property(i => i.EnglishName)
            .HasMaxLength(MidField);

        builder.Property(i => i.Country)
            .HasMaxLength(MidField);

        builder.Property(i => i.LockerId)
            .IsRequired(false);
            
        builder.Property(i => i.OrigenNumberId)
            .IsRequired(false);

        builder.Property(i => i.ProductId)
            .IsRequired(false);

        builder.HasIndex(i => i.ItemNumber)
            .IsUnique();

        builder.HasIndex(i => new { i.Country, i.Tariff });

        builder.HasIndex(i => new { i.Name, i.IsDeleted });
        builder.HasIndex(i => new { i.NameLower, i.IsDeleted });
        // The database computes and stores NameLower; for example, Name "Steel Bolt" gives "steel
        // bolt". EF reads the value back after saves and does not write it.
        builder.Property(i => i.NameLower)
            .HasMaxLength(MidField)
            .HasComputedColumnSql("LOWER([Name])", stored: true);

        builder.HasIndex(i => i.NameLower)
            .HasDatabaseName("IX_Items_NameLower");
        // Calling HasIndex again with the same columns returns the index declared above, so this
        // line adds a filter to it: only rows with IsDeleted = 0 are indexed.
        builder.HasIndex(i => new { i.NameLower, i.IsDeleted })
            .HasFilter("[IsDeleted] = 0");
        builder.Property(i => i.Tariff)
            .HasMaxLength(MidField);

        // The enum is stored as its member name, so renaming a member leaves existing rows with
        // text that no longer converts.
        builder.Property(i => i.ItemStatus)
            .HasConversion<string>()
            .HasMaxLength(255);

        builder.HasMany(i => i.ItemGroupItems)
            .WithOne(i => i.Item)
            .HasForeignKey(i => i.ItemId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(i => i.FastMenuItems)
            .WithOne(i => i.Item)
            .HasForeignKey(i => i.ItemId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(m => m.Locker)
            .WithMany(i => i.Items)
            .HasForeignKey(m => m.LockerId);
            
        builder.HasOne(m => m.OrigenNumber)
            .WithMany(i => i.Items)
            .HasForeignKey(m => m.OrigenNumberId);

        builder.HasMany(i => i.ItemIds)
            .WithOne()
            .HasForeignKey(ii => ii.ItemId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
