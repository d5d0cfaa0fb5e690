/*
 * Maps ClaimsMenu for EF Core. Value gets the shared DecimalField column type, and deleting a menu
 * cascades to its detail rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ClaimsMenus
{
    public class ClaimsMenuConfiguration : SharedConfigurations, IEntityTypeConfiguration<ClaimsMenu>
    {
        public void Configure(EntityTypeBuilder<ClaimsMenu> builder)
        {
            builder.Property(g => g.Value).HasColumnType(DecimalField);
            // This is the same relationship as in ClaimsMenuDetailConfiguration, seen from the
            // parent; both sides must use ClaimsMenuId and Cascade alike.
            builder.HasMany(i => i.ClaimsMenuDetails)
                .WithOne(i => i.ClaimsMenu)
                .HasForeignKey(i => i.ClaimsMenuId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
