/*
 * Maps purchase lines. Prices use the shared decimal column type and quantity uses
 * Decimal9DigitField. Each line belongs to one purchase's Details collection and refers to an item
 * measure unit.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredPurchases;

public class ManualRecoveredPurchaseDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<ManualRecoveredPurchaseDetail>
{
	public void Configure(EntityTypeBuilder<ManualRecoveredPurchaseDetail> builder)
	{
		builder.Property(d => d.Price)
			.HasColumnType(DecimalField);
		builder.Property(d => d.TotalPrice)
			.HasColumnType(DecimalField);
		builder.Property(d => d.Quantity)
			.HasColumnType(Decimal9DigitField);

		// No OnDelete is given here, so what happens to the lines when their purchase is deleted
		// follows EF Core's convention for this foreign key.
		builder.HasOne(d => d.ManualRecoveredPurchase)
			.WithMany(m => m.Details)
			.HasForeignKey(d => d.ManualRecoveredPurchaseId);


		builder.HasOne(d => d.ItemMeasureUnit)
			.WithMany()
			.HasForeignKey(d => d.ItemMeasureUnitId);
	}
}
