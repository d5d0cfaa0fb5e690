/*
 * Maps shortcoming lists: the date column type, an index on the date, and the one-to-many link to
 * their detail lines.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Shortcomings
{
    public class ShortcomingConfiguration : SharedConfigurations, IEntityTypeConfiguration<Shortcoming>
    {
        public void Configure(EntityTypeBuilder<Shortcoming> builder)
        {
            builder.Property(s => s.Date).HasColumnType(DateTimeField);
            // The date index is not unique, so several lists may share a date; it serves date
            // filters and date sorting.
            builder.HasIndex(s => s.Date);

            // Deleting a shortcoming list deletes its lines.
            builder.HasMany(s => s.ShortcomingDetails)
                .WithOne(d => d.Shortcoming)
                .HasForeignKey(d => d.ShortcomingId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
