using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Infrastructure.Licensing;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Vouchers
{
    /// <summary>
    /// Maps Voucher columns, indexes and relations; column types and sizes come from the shared
    /// field constants of SharedConfigurations.
    /// </summary>
    public class VoucherConfigration : SharedConfigurations,
        IEntityTypeConfiguration<Voucher>
    {
        public void Configure(EntityTypeBuilder<Voucher> builder)
        {
            // CreatedAt is filled by SQL Server's GETDATE() on insert, so the database server
            // clock sets it, not the application; ValueGeneratedOnAdd keeps EF from sending its
            // own value.
            builder.Property(r => r.CreatedAt).HasColumnType(DateTimeField).HasDefaultValueSql("GETDATE()").ValueGeneratedOnAdd();
            builder.Property(r => r.Value).HasColumnType(DecimalField);
            builder.Property(r => r.Paid).HasColumnType(DecimalField);
            builder.Property(r => r.Discount).HasColumnType(DecimalField);
            builder.Property(r => r.Balance).HasColumnType(DecimalField);
            // Note is stored encrypted; BigField leaves room for the larger ciphertext.
            builder.Property(r => r.Note).HasMaxLength(BigField).HasConversion(new EncryptedStringConverter());
            builder.Property(r => r.ImagePath).HasMaxLength(255);
            // BankId is optional, so vouchers without a bank are stored with a null BankId.
            builder.Property(r => r.BankId).IsRequired(false);
            builder.Property(r => r.CheckNumber).HasMaxLength(50);

            // ================== Index Section ==================

            // Unique Index for Voucher Number per Type and Department
            builder.HasIndex(v => new { v.Number, v.Type, v.DepartmentId }).IsUnique();

            // Index on Date to speed up time-related queries.
            builder.HasIndex(v => v.Date);

            // Performance Index for Operations (Crucial for fast attachment lookup)
            builder.HasIndex(v => new { v.OperationRefrence, v.OperationType, v.TargetAccountId, v.PaymentAccountId });

            // ================== Relationship Section ==================

            // Target Account Relationship
            builder.HasOne(r => r.TargetAccount)
                .WithMany(a => a.TargetAccountVouchers)
                .HasForeignKey(r => r.TargetAccountId);

            // Payment Account Relationship (Restrict Delete)
            builder.HasOne(r => r.PaymentAccount)
                .WithMany(a => a.PaymentAccountVouchers)
                .HasForeignKey(r => r.PaymentAccountId)
                .OnDelete(DeleteBehavior.Restrict);

            // User Relationship
            builder.HasOne<Core.Entities.User>(r => r.User)
                .WithMany(u => u.Vouchers)
                .HasForeignKey(r => r.UserId);

            // Bank Relationship
            builder.HasOne(r => r.Bank)
                .WithMany(b => b.Vouchers)
                .HasForeignKey(r => r.BankId)
                .OnDelete(DeleteBehavior.Restrict);

            // Department Relationship
            builder.HasOne<Core.Domains.Departments.Department>(r => r.Department)
                .WithMany()
                .HasForeignKey(r => r.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            // Index on DepartmentId alone serves filters by department without a number or type.
            builder.HasIndex(r => r.DepartmentId);

            // Wallet Context — optional; Restrict keeps a wallet delete from
            // removing the historical voucher.
            builder.HasOne(r => r.PaymentWallet)
                .WithMany()
                .HasForeignKey(r => r.PaymentWalletId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // Both wallet links point at the same target table with no inverse collection, so each
            // needs its own foreign key and Restrict, or a wallet delete could cascade through two
            // paths.
            builder.HasOne(r => r.TargetWallet)
                .WithMany()
                .HasForeignKey(r => r.TargetWalletId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // One index per wallet key so lookups from either side avoid scanning vouchers.
            builder.HasIndex(r => r.PaymentWalletId);
            builder.HasIndex(r => r.TargetWalletId);

            // ---- Foreign currency ---------------------------------------------------
            // ForeignValue / ExchangeRate are nullable: a voucher may or may not be
            // denominated in a foreign currency. ForeignValue uses DecimalField,
            // ExchangeRate the more precise Decimal9DigitField.
            builder.Property(r => r.ForeignValue).HasColumnType(DecimalField);
            // The extra digits keep a rate from being rounded before it is multiplied by
            // ForeignValue.
            builder.Property(r => r.ExchangeRate).HasColumnType(Decimal9DigitField);

            // CurrencyId → optional, Restrict on delete.
            builder.HasOne(r => r.Currency)
                .WithMany()
                .HasForeignKey(r => r.CurrencyId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);
        }
    }
}
