/*
 * Maps session detail lines: the value and date column types, and Restrict links to the payment
 * account and an optional payment wallet. The link back to the session is configured in
 * SessionConfiguration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Sessions
{
    public class SessionDetailConfiguration : SharedConfigurations, IEntityTypeConfiguration<SessionDetail>
    {
        public void Configure(EntityTypeBuilder<SessionDetail> builder)
        {
            builder.Property(d => d.Value).HasColumnType(DecimalField);
            builder.Property(d => d.Date).HasColumnType(DateTimeField);

            // An account or wallet still used by a session line cannot be deleted.
            builder.HasOne(d => d.PaymentAccount)
                .WithMany(a => a.SessionDetails)
                .HasForeignKey(d => d.PaymentAccountId)
                .OnDelete(DeleteBehavior.Restrict);

            // The empty WithMany() gives wallets no collection of session lines. Without
            // IsRequired(false) a line would need a wallet.
            builder.HasOne(d => d.PaymentWallet)
                .WithMany()
                .HasForeignKey(d => d.PaymentWalletId)
                .OnDelete(DeleteBehavior.Restrict).IsRequired(false);
        }
    }
}
