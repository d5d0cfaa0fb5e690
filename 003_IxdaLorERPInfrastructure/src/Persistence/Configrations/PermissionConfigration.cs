using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class PermissionConfigration : SharedConfigurations, IEntityTypeConfiguration<Permission>
    {
        public void Configure(EntityTypeBuilder<Permission> builder)
        {
            // Permissions are matched by name (the EnumPermission member).
            builder.Property(p => p.Name).HasMaxLength(SmallField).IsRequired();
            // The name index is not unique, so the database does not stop two permissions having
            // the same name.
            builder.HasIndex(p => p.Name);

            // Deleting a permission deletes every row in its Permissions collection.
            builder.HasMany(p => p.Permissions)
                .WithOne(gp => gp.Permission)
                .HasForeignKey(gp => gp.PermissionId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
