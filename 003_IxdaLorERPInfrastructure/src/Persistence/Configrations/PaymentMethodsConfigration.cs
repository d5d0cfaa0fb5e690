using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class PaymentMethodsConfigration : SharedConfigurations, IEntityTypeConfiguration<PaymentMethod>
    {
        public void Configure(EntityTypeBuilder<PaymentMethod> builder)
        {
            builder.Property(p => p.BankAccountNumber).HasMaxLength(SmallField);
            builder.Property(p => p.DiscountPercentage).HasColumnType(DecimalField);

            // No delete behaviour is set here, so EF Core's convention for AccountId applies,
            // unlike the restricted bank link below.
            builder.HasOne(p => p.Account)
                .WithMany(a => a.PaymentMethods)
                .HasForeignKey(p => p.AccountId);

            // A bank still used by a payment method cannot be deleted.
            builder.HasOne(p => p.Bank)
                .WithMany(b => b.PaymentMethods)
                .HasForeignKey(p => p.BankId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
