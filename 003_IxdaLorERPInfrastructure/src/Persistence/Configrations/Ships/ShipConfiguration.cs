/*
 * Maps ships to the Ships table with literal lengths, since this class does not inherit
 * SharedConfigurations. It makes the name and creation time required, and the name unique among
 * ships that are not soft-deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Ships;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Ships
{
    public class ShipConfiguration : IEntityTypeConfiguration<Ship>
    {
        public void Configure(EntityTypeBuilder<Ship> builder)
        {
            builder.ToTable("Ships");
            builder.HasKey(s => s.Id);
            // The unique index filters on IsDeleted = 0, so a deleted ship and a live ship may
            // both carry the same name.
            builder.Property(s => s.Name).HasMaxLength(200).IsRequired();
            builder.Property(s => s.Number).HasMaxLength(100);
            builder.Property(s => s.OwnerName).HasMaxLength(200);
            builder.Property(s => s.ReferenceNumber).HasMaxLength(100);
            builder.Property(s => s.CreatedAt).IsRequired();

            // A ship name is used once among ships not deleted (the business reports a conflict).
            builder.HasIndex(s => s.Name).IsUnique().HasFilter("[IsDeleted] = 0");
        }
    }
}
