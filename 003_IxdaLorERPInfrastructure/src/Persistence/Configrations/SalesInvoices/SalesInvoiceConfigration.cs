/*
 * Configures how Entity Framework Core stores sales invoices: column types and lengths for the
 * money, rate, date and text properties, three indexes, and the foreign keys to accounts, wallets,
 * currency, ship, port, inventory, user and department. Sizes come from constants inherited from
 * SharedConfigurations, so changing one there also changes every other entity that uses it. Every
 * relationship except the target account sets Restrict, so a referenced row cannot be deleted
 * while an invoice points at it. Invoices with no department are left out of the unique number
 * index, so they may share a number: two such invoices both numbered 5 are accepted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.SalesInvoices
{
    /// <summary>
    /// Maps sales invoices: money columns, numbering per department, and links to accounts,
    /// wallets, currency, ship, port, inventory, user and department.
    /// </summary>
    public class SalesInvoiceConfigration : SharedConfigurations, IEntityTypeConfiguration<SalesInvoice>
    {
        public void Configure(EntityTypeBuilder<SalesInvoice> builder)
        {
            builder.Property(s => s.TotalValue).HasColumnType(DecimalField);
            builder.Property(s => s.TotalReduction).HasColumnType(DecimalField);
            builder.Property(s => s.NetValue).HasColumnType(DecimalField);
            builder.Property(s => s.PaidValue).HasColumnType(DecimalField);
            // ExchangeRate takes its own column type rather than the DecimalField type used for
            // the money values above.
            builder.Property(s => s.ExchangeRate).HasColumnType(Decimal9DigitField);
            builder.Property(s => s.Date).HasColumnType(DateTimeField);
            builder.Property(s => s.Note).HasMaxLength(BigField);
            builder.Property(s => s.BankReference).HasMaxLength(SmallField);
            builder.Property(s => s.ClientRequestId).HasMaxLength(OneHundred);

            // Invoice numbers are unique within a department.
            builder.HasIndex(s => new { s.Number, s.DepartmentId })
                .IsUnique()
                .HasFilter("[DepartmentId] IS NOT NULL");
            // This index leads with Date, so it serves date-range queries and date plus total, but
            // not a search on TotalValue alone.
            builder.HasIndex(s => new { s.Date, s.TotalValue });
            // Not unique, so the database accepts two invoices with the same ClientRequestId; this
            // index only speeds up lookups.
            builder.HasIndex(s => s.ClientRequestId);

            // Only the target account cascades, so deleting an account cannot cascade twice.
            builder.HasOne(s => s.TargetAccount)
                .WithMany(a => a.TargetAccountSales)
                .HasForeignKey(s => s.TargetAccountId);

            // No IsRequired call here, so whether an invoice must have a payment account follows
            // the nullability of PaymentAccountId.
            builder.HasOne(s => s.PaymentAccount)
                .WithMany(a => a.PaymentAccountSales)
                .HasForeignKey(s => s.PaymentAccountId)
                .OnDelete(DeleteBehavior.Restrict);

            // The only account link marked optional, so an invoice may have no marketer.
            builder.HasOne(s => s.MarketerAccount)
                .WithMany(a => a.MarketerAccountSales)
                .HasForeignKey(s => s.MarketerAccountId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // The empty WithMany() gives wallets no collection of invoices; both wallet links are
            // optional.
            builder.HasOne(s => s.TargetWallet)
                .WithMany()
                .HasForeignKey(s => s.TargetWalletId)
                .OnDelete(DeleteBehavior.Restrict).IsRequired(false);

            builder.HasOne(s => s.PaymentWallet)
                .WithMany()
                .HasForeignKey(s => s.PaymentWalletId)
                .OnDelete(DeleteBehavior.Restrict).IsRequired(false);

            builder.HasOne(s => s.Currency)
                .WithMany()
                .HasForeignKey(s => s.CurrencyId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(s => s.Ship)
                .WithMany()
                .HasForeignKey(s => s.ShipId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(s => s.Port)
                .WithMany()
                .HasForeignKey(s => s.PortId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(s => s.Inventory)
                .WithMany(i => i.SalesInvoices)
                .HasForeignKey(s => s.InventoryId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(s => s.User)
                .WithMany(u => u.SalesInvoices)
                .HasForeignKey(s => s.UserId)
                .OnDelete(DeleteBehavior.Restrict);

            // Restrict keeps a department with invoices from being deleted.
            builder.HasOne(s => s.Department)
                .WithMany()
                .HasForeignKey(s => s.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
