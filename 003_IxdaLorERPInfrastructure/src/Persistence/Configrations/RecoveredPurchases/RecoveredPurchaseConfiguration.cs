/*
 * Maps the recovered purchase entity to its table for Entity Framework Core. Its date and money
 * columns take their types from the shared base class, and the database fills in the creation
 * time. It also declares lookup indexes and the foreign keys to its details, user, department,
 * payment account and optional wallet. Configure is called while the model is built, before
 * queries or migrations use it.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredPurchases
{
    public class RecoveredPurchaseConfiguration : SharedConfigurations, IEntityTypeConfiguration<Core.Entities.RecoveredPurchases.RecoveredPurchase>
    {
        public void Configure(EntityTypeBuilder<Core.Entities.RecoveredPurchases.RecoveredPurchase> builder)
        {
            // When an insert leaves CreatedAt unset, SQL Server fills it with GETDATE(), the
            // server's current time.
            builder.Property(e => e.CreatedAt).HasColumnType(DateTimeField)
                .HasDefaultValueSql("GETDATE()")
                .ValueGeneratedOnAdd();
            builder.Property(e => e.Totel).HasColumnType(DecimalField);
            builder.Property(e => e.PaidValue).HasColumnType(DecimalField);
            builder.Property(e => e.Reminder).HasColumnType(DecimalField);
            // A number may repeat across departments but not within one: number 15 in departments
            // 2 and 3 is accepted, a second 15 in department 2 is rejected.
            builder.HasIndex(i => new { i.Number, i.DepartmentId })
                .IsUnique();
            builder.HasIndex(i=>i.Date);
            // No delete behaviour is set for the detail rows, so EF Core's convention applies,
            // unlike the Restrict links that follow.
            builder.HasMany(p => p.RecoveredPurchaseDetails)
                .WithOne(p => p.RecoveredPurchase)
                .HasForeignKey(p => p.RecoveredPurchaseId);
            // Restrict refuses to delete a user, department or account while recovered purchases
            // still point to it.
            builder.HasOne(p => p.User)
                .WithMany(a => a.RecoveredPurchases)
                .HasForeignKey(p => p.UserId).OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(p => p.Department)
                .WithMany().HasForeignKey(p => p.DepartmentId).OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(p => p.PaymentAccount).WithMany()
                .HasForeignKey(p => p.PaymentAccountId).OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(p => p.PaymentWallet).WithMany()
                .HasForeignKey(p => p.PaymentWalletId).OnDelete(DeleteBehavior.Restrict).IsRequired(false);
            builder.HasIndex(p => p.PaymentWalletId);
        }
    }
}
