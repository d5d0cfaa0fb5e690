/*
 * Sets the purchase invoice mapping. It gives column types to money, rate and date properties,
 * caps text lengths, and adds unique and lookup indexes. It also links the invoice to its detail
 * lines, accounts, currency, inventory, user, department and optional wallets. The detail side of
 * the detail relationship is configured here, not in PurchaseInvoicedetailConfiguration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchasInvoice;
public class PurchaseInvoiceConfigration : SharedConfigurations , IEntityTypeConfiguration<PurchaseInvoice>
{
    public void Configure(EntityTypeBuilder<PurchaseInvoice> builder)
    {
        // When CreatedAt still holds its CLR default, EF Core leaves it out of the INSERT and SQL
        // Server fills in GETDATE(); a value set in code is sent as is.
        builder.Property(p => p.CreatedAt)
            .HasColumnType(SharedConfigurations.DateTimeField)
            .HasDefaultValueSql("GETDATE()").ValueGeneratedOnAdd();

        builder.Property(p => p.Totel)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(p => p.PaidValue)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(p => p.TotelReduction)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(p => p.TotelExpenses)
            .HasColumnType(SharedConfigurations.DecimalField);

        // ExchangeRate uses Decimal9DigitField, unlike NewExchangeRate below, which shares
        // DecimalField with the money columns.
        builder.Property(p => p.ExchangeRate)
            .HasColumnType(SharedConfigurations.Decimal9DigitField);

        builder.Property(p => p.NewExchangeRate)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(p => p.TotelLiby)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(p => p.SupplierInvoiceNumber)
            .HasMaxLength(SharedConfigurations.MidField);

        builder.Property(p => p.SupplierInvoiceDate)
            .HasColumnType(SharedConfigurations.DateField);

        builder.Property(p => p.ExpectedArravalDate)
            .HasColumnType(SharedConfigurations.DateField);

        builder.Property(p => p.ExpectedExitDate)
            .HasColumnType(SharedConfigurations.DateField);

        builder.Property(p => p.ImagePath)
            .HasMaxLength(SharedConfigurations.MidField);

        builder.Property(p => p.Note)
            .HasMaxLength(SharedConfigurations.BigField);

        builder.Property(g => g.Date).HasColumnType(SharedConfigurations.DateTimeField);

        // Invoice numbers are unique only within a department, so the same Number may appear once
        // per DepartmentId.
        builder.HasIndex(i => new { i.Number ,i.DepartmentId})
            .IsUnique();
        // This index is not unique. Because SupplierInvoiceNumber is the leading column, a seek
        // can use it only when a query filters on that column.
        builder.HasIndex(i => new { i.SupplierInvoiceNumber, i.Date, i.Status });
        // Delete behavior for detail lines is left to EF Core convention, which depends on whether
        // PurchaseInvoiceId is nullable.
        builder.HasMany(p => p.PurchaseInvoicedetails)
            .WithOne(p => p.PurchaseInvoice)
            .HasForeignKey(p => p.PurchaseInvoiceId);

        builder.HasOne(p => p.TargetAccount)
            .WithMany(a => a.TargetAccountPurchases)
            .HasForeignKey(p => p.TargetAccountId);

        // This is a second foreign key to the account entity, alongside TargetAccount. Restrict
        // makes deleting an account used for payment fail instead of removing its invoices. SQL
        // Server rejects two cascade paths into one table.
        builder.HasOne(p => p.PaymentAccount)
            .WithMany(a => a.PaymentAccountPurchases)
            .HasForeignKey(p => p.PaymentAccountId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(p => p.Currency)
            .WithMany(a => a.PurchaseInvoice)
            .HasForeignKey(p => p.CurrencyId);

        builder.HasOne(p => p.Inventory)
            .WithMany(a => a.PurchaseInvoice)
            .HasForeignKey(p => p.InventoryId);
        builder.HasOne(p => p.User)
            .WithMany(a => a.PurchaseInvoice)
            .HasForeignKey(p => p.UserId);

        // WithMany() with no navigation means Department has no invoice collection. Restrict
        // blocks deleting a department that has invoices.
        builder.HasOne(p => p.Department)
            .WithMany()
            .HasForeignKey(p => p.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict);


        // Both wallet links are optional, so an invoice may have neither wallet, either one, or
        // both.
        builder.HasOne(p => p.TargetWallet)
            .WithMany()
            .HasForeignKey(p => p.TargetWalletId)
            .OnDelete(DeleteBehavior.Restrict).IsRequired(false);

        builder.HasOne(p => p.PaymentWallet)
            .WithMany()
            .HasForeignKey(p => p.PaymentWalletId)
            .OnDelete(DeleteBehavior.Restrict).IsRequired(false);
        builder.HasIndex(p=>p.TargetWalletId);
        builder.HasIndex(p => p.PaymentWalletId);

    }
}
