/*
 * Maps FiscalYear for EF Core: a required, unique Code of up to 255 characters, start and end
 * columns of the shared DateField type, and Status stored as an integer.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.FiscalYears
{
    public class FiscalYearConfiguration : SharedConfigurations, IEntityTypeConfiguration<FiscalYear>
    {
        public void Configure(EntityTypeBuilder<FiscalYear> builder)
        {
            // Property configurations
            builder.Property(f => f.Code)
                .HasMaxLength(255)
                .IsRequired();


            // Indexes
            builder.HasIndex(f => f.Code).IsUnique();

            // Column types
            builder.Property(f => f.StartDate).HasColumnType(DateField);
            builder.Property(f => f.EndDate).HasColumnType(DateField);
            // Status is stored as an int, so changing the numeric values of Status changes the
            // meaning of existing rows.
            builder.Property(f => f.Status).HasConversion<int>();
        }
    }
}
