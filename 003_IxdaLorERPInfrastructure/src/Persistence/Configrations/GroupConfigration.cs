/*
 * Maps Group. Soft-deleted groups are hidden from queries, names are unique, and the group owns
 * its permissions and its users through cascading foreign keys.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class GroupConfigration : SharedConfigurations, IEntityTypeConfiguration<Group>
    {
        public void Configure(EntityTypeBuilder<Group> builder)
        {
            builder.Property(g => g.Name).HasMaxLength(MidField);
            builder.Property(g => g.Name).IsRequired();

            // The global filter drops soft-deleted groups from every LINQ query on this set unless
            // IgnoreQueryFilters is used.
            builder.HasQueryFilter(g => !g.IsDeleted);
            // This index has no IsDeleted filter, so a soft-deleted group still holds its name.
            builder.HasIndex(g => g.Name).IsUnique();

            // Cascade means deleting a group row in the database also deletes its permission rows.
            builder.HasMany(g => g.Permissions)
          .WithOne(p => p.Group)
          .HasForeignKey(p => p.GroupId)
          .OnDelete(DeleteBehavior.Cascade);

            // The same cascade applies to users: removing a group row removes every user whose
            // GroupId points to it.
            builder.HasMany(g => g.Users)
            .WithOne(u => u.Group)
            .HasForeignKey(u => u.GroupId)
            .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
