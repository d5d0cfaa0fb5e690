/*
 * Maps FastMenu for EF Core, limiting Name to 255 characters and making it unique across the
 * table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.FastMenus
{
    public class FastMenuConfigurations : SharedConfigurations, IEntityTypeConfiguration<FastMenu>
    {
        public void Configure(EntityTypeBuilder<FastMenu> builder)
        {
            builder.Property(i => i.Name).HasMaxLength(255);

            // The index has no filter, so any insert or update that repeats an existing Name is
            // rejected.
            builder.HasIndex(i => i.Name).IsUnique();

        }
    }
}
