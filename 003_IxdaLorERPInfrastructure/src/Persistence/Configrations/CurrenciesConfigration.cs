/*
 * Maps Currency with a required name, a length limit on its code, a fixed decimal column type for
 * the exchange rate, and a name that is unique among live rows.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class CurrenciesConfigration : SharedConfigurations, IEntityTypeConfiguration<Currency>
    {
        public void Configure(EntityTypeBuilder<Currency> builder)
        {
            builder.Property(C => C.Name).HasMaxLength(MidField);
            builder.Property(C => C.Name).IsRequired();
            builder.Property(C => C.Code).HasMaxLength(255);
            // Decimal9DigitField is a column-type string from SharedConfigurations, so the rate's
            // precision is set in that shared base rather than here.
            builder.Property(C => C.ExchangeRate).HasColumnType(Decimal9DigitField);
            // The filter on IsDeleted = 0 lets a soft-deleted currency's name be taken again.
            builder.HasIndex(c => c.Name)
                .IsUnique()
                .HasFilter("[IsDeleted] = 0");
        }
    }
}
