/*
 * Maps how much of a purchase line is assigned to each inventory detail. These rows are kept in
 * the line's Locations collection.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredPurchases;

public class ManualRecoveredPurchaseDetailLocationConfigration :
	SharedConfigurations, IEntityTypeConfiguration<ManualRecoveredPurchaseDetailLocation>
{
	public void Configure(EntityTypeBuilder<ManualRecoveredPurchaseDetailLocation> builder)
	{
		builder.Property(l => l.Quantity)
			.HasColumnType(Decimal9DigitField);

		// Deleting a purchase line also deletes its location rows.
		builder.HasOne(l => l.ManualRecoveredPurchaseDetail)
			.WithMany(d => d.Locations)
			.HasForeignKey(l => l.ManualRecoveredPurchaseDetailId)
			.OnDelete(DeleteBehavior.Cascade);

		// An inventory detail can't be deleted while any location row still refers to it.
		builder.HasOne(l => l.InventoryDetail)
			.WithMany()
			.HasForeignKey(l => l.InventoryDetailId)
			.OnDelete(DeleteBehavior.Restrict);
	}
}
