using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class RefreshTokenConfigration : SharedConfigurations, IEntityTypeConfiguration<RefreshToken>
    {
        public void Configure(EntityTypeBuilder<RefreshToken> builder)
        {
            // The hash index below is not unique, so the database does not reject two tokens with
            // the same hash.
            builder.Property(t => t.TokenHash).HasMaxLength(SmallField).IsRequired();
            // Values longer than these limits are rejected by the database on save.
            builder.Property(t => t.RevokedReason).HasMaxLength(Fifty);
            builder.Property(t => t.CreatedByIp).HasMaxLength(OneHundred);
            builder.Property(t => t.UserAgent).HasMaxLength(FiveHundred);

            // A presented token is found by its hash; a family is revoked together.
            builder.HasIndex(t => t.TokenHash);
            builder.HasIndex(t => t.FamilyId);
            builder.HasIndex(t => t.UserId);

            // Deleting a user deletes its refresh tokens.
            builder.HasOne(t => t.User)
                .WithMany()
                .HasForeignKey(t => t.UserId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
