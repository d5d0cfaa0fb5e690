/*
 * Maps device activation records to the DeviceActivations table. Each row is tied to a system
 * activation by a foreign key that has no navigation property on either side, and at most one row
 * is kept per fingerprint hash within an activation.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Licensing;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Licensing;

public class DeviceActivationConfigration : IEntityTypeConfiguration<DeviceActivation>
{
	public void Configure(EntityTypeBuilder<DeviceActivation> builder)
	{
		builder.ToTable("DeviceActivations");

		builder.HasKey(x => x.Id);

		builder.Property(x => x.SystemActivationId)
			.IsRequired();

		builder.Property(x => x.FingerprintHash)
			.IsRequired()
			.HasMaxLength(64);

		builder.Property(x => x.LastBootBinaryHash)
			.IsRequired()
			.HasMaxLength(64);

		builder.Property(x => x.FirstBootUtc)
			.IsRequired();

		builder.Property(x => x.LastBootUtc)
			.IsRequired();

		// The pair is unique, so a second row with the same SystemActivationId and FingerprintHash
		// is rejected by the database.
		builder.HasIndex(x => new { x.SystemActivationId, x.FingerprintHash })
			.IsUnique();

		// no navigation on either side
		builder.HasOne<SystemActivation>()
			.WithMany()
			.HasForeignKey(x => x.SystemActivationId)
			.OnDelete(DeleteBehavior.Cascade);
	}
}
