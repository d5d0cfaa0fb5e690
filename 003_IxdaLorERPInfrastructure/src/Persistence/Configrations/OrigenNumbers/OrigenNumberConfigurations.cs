/*
 * Tells EF Core how to map the OrigenNumber entity, limiting its Name column to 255 characters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.OrigenNumbers;
public class OrigenNumberConfigurations : SharedConfigurations , IEntityTypeConfiguration<OrigenNumber>
{
    public void Configure(EntityTypeBuilder<OrigenNumber> builder)
    {
        // The limit is the literal 255, not one of the SharedConfigurations length constants the
        // other mappings use.
        builder.Property(i => i.Name)
            .HasMaxLength(255);

    }
}
