/*
 * Maps invoice payments for Entity Framework Core, so one invoice can be paid through several
 * accounts and, optionally, a wallet. The amount uses the shared decimal column type.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.SalesInvoices
{
    public class SalesInvoicePaymentConfigration : SharedConfigurations, IEntityTypeConfiguration<SalesInvoicePayment>
    {
        public void Configure(EntityTypeBuilder<SalesInvoicePayment> builder)
        {
            builder.Property(p => p.Value)
                .HasColumnType(DecimalField);
            // Deleting an invoice also deletes its payment rows.
            builder.HasOne(p => p.SalesInvoice)
                .WithMany(si => si.Payments)
                .HasForeignKey(p => p.SalesInvoiceId)
                .OnDelete(DeleteBehavior.Cascade);
            // Restrict refuses to delete an account while payments still use it.
            builder.HasOne(p => p.PaymentAccount).WithMany()
                .HasForeignKey(p => p.PaymentAccountId)
                .OnDelete(DeleteBehavior.Restrict);
            // Each account may appear only once per invoice: two payments of 50 to the same
            // account on one invoice must be stored as one row of 100.
            builder.HasIndex(p => new { p.SalesInvoiceId, p.PaymentAccountId })
                .IsUnique();

            builder.HasOne(p => p.PaymentWallet).WithMany()
                .HasForeignKey(p => p.PaymentWalletId).OnDelete(DeleteBehavior.Restrict).IsRequired(false);
            builder.HasIndex(p => p.PaymentWalletId);
        }
    }
}
