/*
 * Maps Inventory with a required, unique name, and sets column types from SharedConfigurations for
 * the rent value and the start date.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class InventoryConfigrations : SharedConfigurations, IEntityTypeConfiguration<Inventory>
    {
        public void Configure(EntityTypeBuilder<Inventory> builder)
        {
            builder.Property(i => i.Name).HasMaxLength(MidField).IsRequired();
            builder.HasIndex(i => i.Name).IsUnique();
            builder.Property(i => i.RentValue).HasColumnType(DecimalField);

            // DateField comes from the shared base, so StartDate uses that column type rather than
            // the provider default.
            builder.Property(i => i.StartDate).HasColumnType(DateField);
        }
    }
}
