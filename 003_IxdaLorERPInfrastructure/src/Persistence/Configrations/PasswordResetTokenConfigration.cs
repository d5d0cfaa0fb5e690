using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class PasswordResetTokenConfigration : SharedConfigurations, IEntityTypeConfiguration<PasswordResetToken>
    {
        public void Configure(EntityTypeBuilder<PasswordResetToken> builder)
        {
            builder.Property(t => t.CodeHash).HasMaxLength(SmallField).IsRequired();
            builder.Property(t => t.RequestIp).HasMaxLength(OneHundred);

            // Issued codes are looked up per user and counted per user since a time.
            builder.HasIndex(t => new { t.UserId, t.CreatedAt });

            // Deleting a user deletes its reset codes.
            builder.HasOne(t => t.User)
                .WithMany()
                .HasForeignKey(t => t.UserId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
