/*
 * Maps system activations to the SystemActivations table. Each configured column is required, and
 * the text and hash columns have length caps. LicenseId is unique, so a license can have at most
 * one activation row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Licensing;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Licensing;

public class SystemActivationConfigration : IEntityTypeConfiguration<SystemActivation>
{
    public void Configure(EntityTypeBuilder<SystemActivation> builder)
    {
        builder.ToTable("SystemActivations");

        builder.HasKey(x => x.Id);

        builder.Property(x => x.LicenseId)
            .IsRequired();

        builder.Property(x => x.Customer)
            .IsRequired()
            .HasMaxLength(256);

        builder.Property(x => x.LicensedFingerprintHash)
            .IsRequired()
            .HasMaxLength(64);

        builder.Property(x => x.AttestationHash)
            .IsRequired()
            .HasMaxLength(64);

        builder.Property(x => x.AttestationCustomerId)
            .IsRequired();

        builder.Property(x => x.LicenseIssuedUtc)
            .IsRequired();

        builder.Property(x => x.LicenseExpiresUtc)
            .IsRequired();

        builder.Property(x => x.ActivatedAtUtc)
            .IsRequired();

        builder.Property(x => x.LastBootUtc)
            .IsRequired();

        builder.Property(x => x.MaxObservedUtc)
            .IsRequired();

        // A second activation for the same license must update the existing row, because inserting
        // another row with that LicenseId fails at the database.
        builder.HasIndex(x => x.LicenseId)
            .IsUnique();
    }
}
