/*
 * Maps recovered purchase detail rows: their Price and Quantity column types and their link to an
 * item measure unit.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredPurchaseDetails;
internal class RecoveredPurchaseDetailConfiguration : SharedConfigurations, IEntityTypeConfiguration<RecoveredPurchaseDetail>
{
    public void Configure(EntityTypeBuilder<RecoveredPurchaseDetail> builder)
    {
        builder.Property(e => e.Price)
            .HasColumnType(SharedConfigurations.DecimalField);

        // Quantity uses the same Decimal9DigitField type as PurchaseInvoicedetail quantities.
        builder.Property(sd => sd.Quantity)
            .HasColumnType(SharedConfigurations.Decimal9DigitField);

        // The measure unit reaches these rows through its RecoveredPurchaseDetalis collection.
        builder
            .HasOne(p => p.ItemMeasureUnit)
            .WithMany(a => a.RecoveredPurchaseDetalis)
            .HasForeignKey(p => p.ItemMeasureUnitId);
    }
}
