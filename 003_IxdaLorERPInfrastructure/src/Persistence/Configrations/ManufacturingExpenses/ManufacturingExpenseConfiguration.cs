/*
 * Maps ManufacturingExpense for EF Core: money column types, PaymentType stored as an integer, and
 * links to an Expense, a Manufacturing, two accounts and two optional wallets. Every link except
 * the one to Manufacturing uses Restrict, so a referenced row cannot be deleted while an expense
 * still points at it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingExpenses
{
    public class ManufacturingExpenseConfiguration : SharedConfigurations, IEntityTypeConfiguration<ManufacturingExpense>
    {
        public void Configure(EntityTypeBuilder<ManufacturingExpense> builder)
        {
            builder.Property(e => e.Value).HasColumnType(DecimalField);
            builder.Property(e => e.PaidValue).HasColumnType(DecimalField);

            // The enum is saved by its numeric value, so renumbering its members changes the
            // meaning of rows already stored.
            builder.Property(e => e.PaymentType)
             .HasConversion<int>();

            builder.HasOne(e => e.Expense)
                  .WithMany(c => c.ManufacturingExpenses)
                  .HasForeignKey(c => c.ExpenseId)
                  .OnDelete(DeleteBehavior.Restrict);

            // No delete behavior is set here, so EF Core's convention chooses it from whether
            // ManufacturingId is nullable.
            builder.HasOne(e => e.Manufacturing)
                .WithMany(c => c.ManufacturingExpenses)
                .HasForeignKey(c => c.ManufacturingId);

            // Both account links target the same entity with no collection back, so each one keeps
            // its own foreign key column.
            builder.HasOne(e => e.PaymentAccount)
                 .WithMany()
                 .HasForeignKey(c => c.PaymentAccountId)
                 .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(e => e.TargetAccount)
                 .WithMany()
                 .HasForeignKey(c => c.TargetAccountId)
                 .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(e => e.PaymentWallet)
                .WithMany()
                .HasForeignKey(e => e.PaymentWalletId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            builder.HasOne(e => e.TargetWallet)
             .WithMany()
             .HasForeignKey(e => e.TargetWalletId)
             .OnDelete(DeleteBehavior.Restrict)
             .IsRequired(false);

               builder.HasIndex(e => e.PaymentWalletId);
               builder.HasIndex(e => e.TargetWalletId);
        }
    }
}
