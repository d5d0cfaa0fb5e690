/*
 * Maps Place as a self-referencing tree. A place may point to a parent place through ParentId, its
 * Name is required and length-limited, and a unique index on Name plus ParentId stops a name from
 * repeating among the children of one parent.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Place;
public class PlaceConfigration : SharedConfigurations , IEntityTypeConfiguration<IxdaLor.ERP.Core.Entities.Places.Place>
{
    public void Configure(EntityTypeBuilder<IxdaLor.ERP.Core.Entities.Places.Place> builder)
    {
        builder.Property(p => p.Name)
            .HasMaxLength(SharedConfigurations.MidField);

        builder.Property(p => p.Name)
            .IsRequired();
        builder.Property(p => p.ParentId)
            .IsRequired(false);

        // HasFilter(null) removes the IS NOT NULL filter the SQL Server provider adds to unique
        // indexes over nullable columns, so SQL Server's single-NULL rule applies and two root
        // places with the same name conflict.
        builder.HasIndex(p => new { p.Name, p.ParentId }).IsUnique().HasFilter(null);


        // Restrict makes deleting a place that still has children fail.
        builder.HasOne(p => p.Parent)
            .WithMany(b => b.Childrens)
            .HasForeignKey(p => p.ParentId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
