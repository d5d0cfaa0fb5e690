/*
 * Maps Manufacturing to the Manufacturings table with a unique Number, restricted links to a user
 * and an inventory, and its detail rows. Deleting a manufacturing removes its details, while a
 * user or inventory that is still referenced cannot be deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManufacturingProcesses
{
    public class ManufacturingConfiguration
        : SharedConfigurations, IEntityTypeConfiguration<Manufacturing>
    {
        public void Configure(EntityTypeBuilder<Manufacturing> builder)
        {
            builder.ToTable("Manufacturings");

            builder.Property(p => p.Note).HasMaxLength(BigField);
            builder.Property(p => p.Date).HasColumnType(DateTimeField);

            // The database rejects a second manufacturing whose Number is already in use.
            builder.HasIndex(i => i.Number).IsUnique();

            // User
            builder.HasOne(p => p.User)
                .WithMany()
                .HasForeignKey(p => p.UserId)
                .OnDelete(DeleteBehavior.Restrict);
            
            
            // Inventory
            builder.HasOne(p => p.Inventory)
                .WithMany()
                .HasForeignKey(p => p.InventoryId)
                .OnDelete(DeleteBehavior.Restrict);

            // ManufacturingDetailConfiguration maps this same relationship from the detail side
            // with the same key and Cascade, so both must be changed together.
            builder.HasMany(p => p.ProcessDetails)
                .WithOne(d => d.Manufacturing)
                .HasForeignKey(d => d.ManufacturingId)
                .OnDelete(DeleteBehavior.Cascade);

        }
    }
}
