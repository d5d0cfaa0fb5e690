using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.TransferVouchers
{
    /// <summary>
    /// Maps TransferVoucher: amounts, the numbering rule, accounts, user, source and target
    /// departments and wallets.
    /// </summary>
    public class TransferVoucherConfigration : SharedConfigurations,
        IEntityTypeConfiguration<TransferVoucher>
    {
        public void Configure(EntityTypeBuilder<TransferVoucher> builder)
        {
            // GETDATE() fills CreatedAt on the database side at insert; the application does not
            // supply it.
            builder.Property(r => r.CreatedAt).HasColumnType(DateTimeField).HasDefaultValueSql("GETDATE()").ValueGeneratedOnAdd();
            builder.Property(r => r.Value).HasColumnType(DecimalField);
            builder.Property(r => r.Paid).HasColumnType(DecimalField);
            builder.Property(r => r.Balance).HasColumnType(DecimalField);
            // Note is limited to FiveHundred characters.
            builder.Property(r => r.Note).HasMaxLength(FiveHundred);

            // ================== Index Section ==================

            // Unique Index for Voucher Number per Type and Department
            builder.HasIndex(v => new { v.Number, v.Type, v.DepartmentId }).IsUnique();

            // Index on Date to speed up time-related queries.
            builder.HasIndex(v => v.Date);

            // ================== Relationship Section ==================

            // Target Account Relationship
            builder.HasOne(r => r.TargetAccount)
                .WithMany(a => a.TargetAccountTransferVouchers)
                .HasForeignKey(r => r.TargetAccountId);

            // Payment Account Relationship (Restrict Delete)
            builder.HasOne(r => r.PaymentAccount)
                .WithMany(a => a.PaymentAccountTransferVouchers)
                .HasForeignKey(r => r.PaymentAccountId)
                .OnDelete(DeleteBehavior.Restrict);

            // User Relationship
            builder.HasOne<Core.Entities.User>(r => r.User)
                .WithMany(u => u.TransferVouchers)
                .HasForeignKey(r => r.UserId);

            // Department Relationship (Source & Target)
            builder.HasOne<Core.Domains.Departments.Department>(r => r.Department)
                .WithMany()
                .HasForeignKey(r => r.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);
            // Index on DepartmentId alone for department filters outside the unique number index.
            builder.HasIndex(r => r.DepartmentId);

            // TargetDepartment is optional and, like Department, points at the department table;
            // both use Restrict, so neither department can be deleted while a voucher refers to
            // it.
            builder.HasOne<Core.Domains.Departments.Department>(r => r.TargetDepartment)
                .WithMany()
                .HasForeignKey(r => r.TargetDepartmentId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // Wallet Context — optional; Restrict keeps a wallet delete from
            // removing the historical voucher.
            builder.HasOne(r => r.TargetWallet)
                .WithMany()
                .HasForeignKey(r => r.TargetWalletId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // Same wallet rules as TargetWallet: optional and Restrict, so a voucher keeps its
            // history after wallet changes.
            builder.HasOne(r => r.PaymentWallet)
                .WithMany()
                .HasForeignKey(r => r.PaymentWalletId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // One index per wallet key for lookups from either side.
            builder.HasIndex(r => r.TargetWalletId);
            builder.HasIndex(r => r.PaymentWalletId);
        }
    }

    /// <summary>
    /// Configures a transfer-voucher line: decimal quantity and unit cost, the header
    /// navigation (cascade) and the item measure unit.
    /// </summary>
    public class TransferVoucherItemConfigration : SharedConfigurations,
        IEntityTypeConfiguration<TransferVoucherItem>
    {
        /// <summary>
        /// Lines are the only entity here that is removed with its parent; every other link
        /// restricts deletes.
        /// </summary>
        public void Configure(EntityTypeBuilder<TransferVoucherItem> builder)
        {
            // Quantity uses the decimal type so fractional amounts in a measure unit are kept.
            builder.Property(i => i.Quantity).HasColumnType(DecimalField);
            builder.Property(i => i.UnitCost).HasColumnType(DecimalField);

            // Header ↔ Items — cascade so deleting a header drops its lines.
            builder.HasOne(i => i.TransferVoucher)
                .WithMany(v => v.Items)
                .HasForeignKey(i => i.TransferVoucherId)
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict keeps a measure unit from being deleted while any transfer line still uses
            // it.
            builder.HasOne(i => i.ItemMeasureUnit)
                .WithMany()
                .HasForeignKey(i => i.ItemMeasureUnitId)
                .OnDelete(DeleteBehavior.Restrict);

            // TotalCost is computed, not a stored column.
            builder.Ignore(i => i.TotalCost);
        }
    }
}
