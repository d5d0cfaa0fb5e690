/*
 * Maps CustomerCommission for EF Core, linking each commission to a sales invoice and an account
 * and adding a concurrency token.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.CustomerCommissions
{
    public class CustomerCommissionConfigration : SharedConfigurations, IEntityTypeConfiguration<CustomerCommission>
    {
        public void Configure(EntityTypeBuilder<CustomerCommission> builder)
        {
            builder.Property(c => c.Value).HasColumnType(DecimalField);

            // No delete rule is set here, so EF Core picks its default from whether SalesInvoiceId
            // is nullable.
            builder.HasOne<SalesInvoice>(c => c.SalesInvoice)
            .WithMany(s => s.CustomerCommissions)
            .HasForeignKey(c => c.SalesInvoiceId);
            // Restrict means an account that still has commissions cannot be deleted.
            builder.HasOne<Account>(c => c.Account).
                WithMany(a => a.CustomerCommissions)
                .HasForeignKey(c => c.AccountId).OnDelete(DeleteBehavior.Restrict);

            // If another save changed the row first, the stored RowVersion no longer matches, and
            // the update fails with DbUpdateConcurrencyException.
            builder.Property(c => c.RowVersion).IsRowVersion();

        }
    }
}
