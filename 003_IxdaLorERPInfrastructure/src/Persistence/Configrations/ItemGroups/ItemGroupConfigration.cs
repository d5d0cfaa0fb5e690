/*
 * Maps item groups with a unique name of at most 255 characters, a decimal quantity, and a
 * cascading link to the ItemGroupItems rows that join groups to items.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemGroups;

public class ItemGroupConfigration : SharedConfigurations, IEntityTypeConfiguration<ItemGroup>
{
    public void Configure(EntityTypeBuilder<ItemGroup> builder)
    {
        builder.Property(g => g.Name)
            .HasMaxLength(255);

        builder.HasIndex(i => i.Name)
            .IsUnique();

        builder.Property(sd => sd.Quantity)
            .HasColumnType(Decimal9DigitField);


        // Deleting a group also deletes its ItemGroupItems rows, but the items stay.
        builder.HasMany(i => i.ItemGroupItems)
            .WithOne(i => i.ItemGroup)
            .HasForeignKey(i => i.ItemGroupId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
