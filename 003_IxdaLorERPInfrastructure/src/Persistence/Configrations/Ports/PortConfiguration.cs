/*
 * Maps Port to the Ports table with Id as its key. It caps both names at 200 characters, requires
 * Name and CreatedAt, and adds a unique Name index that covers only rows not marked deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Ports;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Ports
{
    public class PortConfiguration : IEntityTypeConfiguration<Port>
    {
        public void Configure(EntityTypeBuilder<Port> builder)
        {
            builder.ToTable("Ports");
            builder.HasKey(p => p.Id);
            builder.Property(p => p.Name).HasMaxLength(200).IsRequired();
            // EnglishName gets no IsRequired, so whether it may be null follows its CLR type.
            builder.Property(p => p.EnglishName).HasMaxLength(200);
            builder.Property(p => p.CreatedAt).IsRequired();

            // Unique name among not-deleted records
            builder.HasIndex(p => p.Name).IsUnique().HasFilter("[IsDeleted] = 0");
        }
    }
}
