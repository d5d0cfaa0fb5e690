/*
 * Maps license audit events to the LicenseAuditEvents table. The time and success flag are
 * required, the text fields have length caps, and indexes let events be filtered by time, type or
 * license.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Licensing;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Licensing;

public class LicenseAuditEventConfigration : IEntityTypeConfiguration<LicenseAuditEvent>
{
    public void Configure(EntityTypeBuilder<LicenseAuditEvent> builder)
    {
        builder.ToTable("LicenseAuditEvents");

        builder.HasKey(x => x.Id);

        builder.Property(x => x.OccurredUtc)
            .IsRequired();

        builder.Property(x => x.Success)
            .IsRequired();

        // EventType is stored as the enum member name, capped at 64 characters, so renaming a
        // member breaks the conversion of stored rows.
        builder.Property(x => x.EventType)
            .HasConversion<string>()
            .HasMaxLength(64)
            .IsRequired();

        builder.Property(x => x.Customer)
            .HasMaxLength(256);

        builder.Property(x => x.FingerprintHash)
            .HasMaxLength(64);

        builder.Property(x => x.Details)
            .HasMaxLength(2048);

        builder.HasIndex(x => x.OccurredUtc);
        builder.HasIndex(x => x.EventType);
        builder.HasIndex(x => x.LicenseId);
    }
}
