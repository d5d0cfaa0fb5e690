/*
 * Maps Market: an OwnerName length limit, a one-to-one link to a Customer keyed on Market, a
 * street, and a restricted department link, so a department cannot be deleted while a market
 * references it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Markets
{
    public class MarketConfigration:SharedConfigurations,IEntityTypeConfiguration<Market>
    {
        public void Configure(EntityTypeBuilder<Market> builder)
        {
            builder.Property(m => m.OwnerName).HasMaxLength(100);

            // Customer Market
            builder.HasOne(m => m.Customer)
                .WithOne(c => c.Market)
                .HasForeignKey<Market>(m => m.CustomerId);

            //Market Place
            builder.HasOne(m => m.Street)
                .WithMany(s => s.MarketStreets)
                .HasForeignKey(m => m.StreetId);

           // WithMany() gives the department no collection of markets; the DepartmentId index
           // below serves lookups by department.
           builder.HasOne(m => m.Department)
               .WithMany()
               .HasForeignKey(m => m.DepartmentId)
               .OnDelete(DeleteBehavior.Restrict);
           builder.HasIndex(m => m.DepartmentId);

        }
    }
}
