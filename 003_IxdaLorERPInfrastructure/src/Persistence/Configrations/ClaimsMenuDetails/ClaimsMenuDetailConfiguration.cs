/*
 * Maps ClaimsMenuDetail for EF Core. Value gets the shared DecimalField column type, and each
 * detail is linked to a supplier account and to a claims menu.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ClaimsMenuDetails
{
    public class ClaimsMenuDetailConfiguration : SharedConfigurations, IEntityTypeConfiguration<ClaimsMenuDetail>
    {
        public void Configure(EntityTypeBuilder<ClaimsMenuDetail> builder)
        {
            builder.Property(g => g.Value).HasColumnType(DecimalField);

            // Deleting a supplier account also deletes its detail rows.
            builder.HasOne(i => i.SupplierAccount)
                .WithMany(i => i.ClaimsMenuDetails)
                .HasForeignKey(i => i.SupplierAccountId)
                .OnDelete(DeleteBehavior.Cascade);

            // This relationship is also configured from the ClaimsMenu side, so keep ClaimsMenuId
            // and the Cascade rule the same in both places.
            builder.HasOne(i => i.ClaimsMenu)
                .WithMany(i => i.ClaimsMenuDetails)
                .HasForeignKey(i => i.ClaimsMenuId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
