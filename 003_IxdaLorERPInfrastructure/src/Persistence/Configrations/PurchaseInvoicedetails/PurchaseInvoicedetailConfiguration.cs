/*
 * Maps purchase invoice detail lines, giving column types to price, reduction, expense and
 * quantity values and linking each line to an item measure unit. The link to the owning invoice is
 * set in PurchaseInvoiceConfigration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.PurchaseInvoicedetails;
public class PurchaseInvoicedetailConfiguration : SharedConfigurations , IEntityTypeConfiguration<PurchaseInvoicedetail>
{
    public void Configure(EntityTypeBuilder<PurchaseInvoicedetail> builder)
    {
        builder.Property(g => g.Price)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(g => g.TotelReduction)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(g => g.TotalExpenses)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(g => g.Reduction)
            .HasColumnType(SharedConfigurations.DecimalField);

        builder.Property(g => g.LibyPrice)
            .HasColumnType(SharedConfigurations.DecimalField);

        // Quantity uses Decimal9DigitField, a different type from the money columns above.
        builder.Property(sd => sd.Quantity)
            .HasColumnType(SharedConfigurations.Decimal9DigitField);

        // Each line records its quantity against one ItemMeasureUnit, and that unit lists its
        // lines through PurchaseInvoicedetail.
        builder
            .HasOne(p => p.ItemMeasureUnit)
            .WithMany(a => a.PurchaseInvoicedetail).HasForeignKey(p => p.ItemMeasureUnitId);
    }
}
