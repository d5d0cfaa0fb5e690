/*
 * Maps each line of a recovered sale for Entity Framework Core. Price and total use the shared
 * decimal column type, while quantity uses the separate nine-digit type. Every line is tied to its
 * recovered sale and to the item measure unit it refers to.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.RecoveredSales
{
    public class RecoveredSaleDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<Core.Entities.RecoveredSales.RecoveredSaleDetail>
    {
        public void Configure(EntityTypeBuilder<Core.Entities.RecoveredSales.RecoveredSaleDetail> builder)
        {
            builder.Property(rd => rd.Price).HasColumnType(DecimalField);
            builder.Property(rd => rd.TotalPrice).HasColumnType(DecimalField);
            builder.Property(sd => sd.Quantity)
                .HasColumnType(Decimal9DigitField);
            builder.HasOne(rd => rd.RecoveredSale)
                .WithMany(rs => rs.RecoveredSaleDetails)
                .HasForeignKey(rd => rd.RecoveredSaleId);
            builder.HasOne(rd => rd.ItemMeasureUnit)
                .WithMany(im => im.RecoveredSaleDetails)
                .HasForeignKey(rd => rd.ItemMeasureUnitId);
        }
    }
}
