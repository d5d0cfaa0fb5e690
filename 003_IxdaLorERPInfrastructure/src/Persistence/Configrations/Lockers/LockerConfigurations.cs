/*
 * Limits a locker's Name to 255 characters and indexes it without uniqueness, so two lockers may
 * share a name while lookups by name still use the index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Lockers;

public class LockerConfigurations : SharedConfigurations, IEntityTypeConfiguration<Locker>
{
	public void Configure(EntityTypeBuilder<Locker> builder)
	{
		builder.Property(i => i.Name).HasMaxLength(255);
		builder.HasIndex(i => i.Name);
	}
}
