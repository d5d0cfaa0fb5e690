/*
 * Maps the rows that link a sales line to the inventory detail it drew stock from. Each row holds
 * a quantity and a recovered quantity, both in the nine-digit decimal type.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.SalesInvoices
{
    public class SalesLocationConfigration : SharedConfigurations, IEntityTypeConfiguration<SalesDetailLocation>
    {
        public void Configure(EntityTypeBuilder<SalesDetailLocation> builder)
        {
            builder.Property(sd => sd.Quantity)
                .HasColumnType(Decimal9DigitField);
            builder.Property(sd => sd.RecoveredQuantity)
               .HasColumnType(Decimal9DigitField);
            builder.HasOne(sl => sl.InventoryDetail)
                .WithMany(id => id.SalesDetailLocations)
                .HasForeignKey(sl=>sl.InventoryDetailId);
            // Restrict refuses to delete a sales line while location rows still reference it.
            builder.HasOne(sl => sl.SalesDetail)
                .WithMany(sd => sd.SalesDetailLocations)
                .HasForeignKey(sl=>sl.SalesDetailId).OnDelete(DeleteBehavior.Restrict);
            // The database changes RowVersion on every update and EF Core checks it when saving,
            // so when two edits to the same row overlap, the later save fails instead of
            // overwriting the first.
            builder.Property(sl => sl.RowVersion).IsRowVersion();
        }
    }
}
