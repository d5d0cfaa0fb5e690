/*
 * Maps the recovered sale entity for Entity Framework Core in the same way as the purchase side.
 * In addition, each recovered sale links back to the sales invoice it belongs to, and its payment
 * account is optional. The shared base class supplies the date and decimal column types. The
 * unique number index is scoped per department, and the sale date and wallet are indexed for
 * lookups.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Infrastructure.Shared;


namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredSales
{
    public class RecoveredSaleConfigration : SharedConfigurations, IEntityTypeConfiguration<Core.Entities.RecoveredSales.RecoveredSale>
    {
        public void Configure(EntityTypeBuilder<Core.Entities.RecoveredSales.RecoveredSale> builder)
        {
            builder.Property(rs => rs.CreatedAt).HasColumnType(DateTimeField)
                .HasDefaultValueSql("GETDATE()")
                .ValueGeneratedOnAdd();
            builder.Property(rs => rs.Total).HasColumnType(DecimalField);
            builder.Property(rs => rs.PaidValue).HasColumnType(DecimalField);
            // This makes the payment account optional, so the relationship configured below may
            // leave its key null.
            builder.Property(rs => rs.PaymentAccountId).IsRequired(false);
            builder.Property(rs => rs.Date).HasColumnType(DateTimeField);
            builder.HasIndex(rs => new { rs.Number, rs.DepartmentId })
                .IsUnique();
            builder.HasIndex(rs=>rs.Date);
            // No delete behaviour is set here, so EF Core's convention decides what deleting an
            // invoice does to its recovered sales.
            builder.HasOne(rs => rs.SalesInvoice)
                .WithMany(s => s.RecoveredSales)
                .HasForeignKey(rs => rs.SalesInvoiceId);
            builder.HasOne(rs => rs.User)
                .WithMany(u => u.RecoveredSales)
                .HasForeignKey(rs => rs.UserId).OnDelete(DeleteBehavior.Restrict);

            // NoAction leaves it to the database constraint to reject deleting an account that
            // recovered sales still reference. The other links use Restrict instead.
            builder.HasOne(s => s.PaymentAccount)
                .WithMany(a => a.PaymentAccountRecoveredSales)
                .HasForeignKey(s => s.PaymentAccountId).OnDelete(DeleteBehavior.NoAction);

            builder.HasOne(rs => rs.Department)
                .WithMany()
                .HasForeignKey(rs => rs.DepartmentId).OnDelete(DeleteBehavior.Restrict);

            // The wallet is optional, so a recovered sale may have no wallet at all.
            builder.HasOne(rs => rs.PaymentWallet).WithMany()
                .HasForeignKey(rs => rs.PaymentWalletId).OnDelete(DeleteBehavior.Restrict).IsRequired(false);
            builder.HasIndex(rs => rs.PaymentWalletId);
        }
    }
}
