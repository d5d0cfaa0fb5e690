/*
 * Maps products with a required unique name, an indexed but non-unique barcode, a decimal price
 * and a one-to-many link to items.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.ItemComponent;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Items;

public class ProductConfigration : SharedConfigurations, IEntityTypeConfiguration<Product>
{
    public void Configure(EntityTypeBuilder<Product> builder)
    {
        builder.Property(i => i.Name)
            .HasMaxLength(MidField)
            .IsRequired();

        builder.Property(i => i.Brand)
            .HasMaxLength(BigField);

        builder.HasIndex(i => i.Name)
            .IsUnique();

        builder.HasIndex(i => i.Barcode);

        builder.Property(i => i.Price)
            .HasColumnType(DecimalField);
        
        // Deleting a product also deletes every item whose ProductId points to it, even though
        // ProductId is optional on Item.
        builder.HasMany(i => i.Items)
            .WithOne(i => i.Product)
            .HasForeignKey(i => i.ProductId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
