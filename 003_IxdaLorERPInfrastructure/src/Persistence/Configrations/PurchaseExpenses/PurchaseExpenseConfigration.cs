/*
 * Maps a purchase expense as the row linking an expense entry to a purchase invoice and a
 * department, with a typed Value. Restrict protects the expense and department rows from deletion
 * while linked rows exist.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchaseExpenses;
public class PurchaseExpenseConfigration : SharedConfigurations , IEntityTypeConfiguration<PurchaseExpense>
{
    public void Configure(EntityTypeBuilder<PurchaseExpense> builder)
    {

        builder.Property(e => e.Value)
            .HasColumnType(SharedConfigurations.DecimalField);

        // Deleting an Expense still referenced by any purchase expense fails rather than
        // cascading.
        builder.HasOne(e => e.Expense)
            .WithMany(c=>c.PurchaseExpenses)
            .HasForeignKey(c => c.ExpenseId)
            .OnDelete(DeleteBehavior.Restrict);

        // No OnDelete here, so removal behavior when an invoice is deleted follows EF Core
        // convention.
        builder.HasOne(e => e.PurchaseInvoice)
            .WithMany(c=>c.PurchaseExpenses)
            .HasForeignKey(c => c.PurchaseInvoiceId);

        // Department has no navigation back to purchase expenses.
        builder.HasOne(e => e.Department)
            .WithMany()
            .HasForeignKey(e => e.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasIndex(e => e.DepartmentId);
    }
}
