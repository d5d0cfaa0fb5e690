/*
 * Maps sale lines. Prices use the shared decimal column type and quantity uses Decimal9DigitField.
 * Each line belongs to one sale's Details collection and points to an item measure unit and an
 * inventory detail.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredSales;

public class ManualRecoveredSaleDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<ManualRecoveredSaleDetail>
{
	public void Configure(EntityTypeBuilder<ManualRecoveredSaleDetail> builder)
	{
		builder.Property(d => d.Price)
			.HasColumnType(DecimalField);
		builder.Property(d => d.TotalPrice)
			.HasColumnType(DecimalField);
		builder.Property(d => d.Quantity)
			.HasColumnType(Decimal9DigitField);

		// No OnDelete is set here, so deleting a sale affects its lines as EF Core's convention
		// for this foreign key decides.
		builder.HasOne(d => d.ManualRecoveredSale)
			.WithMany(m => m.Details)
			.HasForeignKey(d => d.ManualRecoveredSaleId);


		builder.HasOne(d => d.ItemMeasureUnit)
			.WithMany()
			.HasForeignKey(d => d.ItemMeasureUnitId);

		// Unlike a purchase line, a sale line refers to an inventory detail directly, and that
		// detail can't be deleted while lines refer to it.
		builder.HasOne(d => d.InventoryDetail)
			.WithMany()
			.HasForeignKey(d => d.InventoryDetailId)
			.OnDelete(DeleteBehavior.Restrict);



	}
}
