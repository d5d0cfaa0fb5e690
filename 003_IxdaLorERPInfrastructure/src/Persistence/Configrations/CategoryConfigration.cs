/*
 * Maps Category as a self-referencing tree. Each category has a unique, required name and an
 * optional parent, and a parent with child categories cannot be deleted.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class CategoryConfigration : SharedConfigurations, IEntityTypeConfiguration<Category>
    {
        public void Configure(EntityTypeBuilder<Category> builder)
        {
            builder.Property(c => c.Name).HasMaxLength(100).IsRequired();
            builder.HasIndex(c => c.Name).IsUnique();

            // A null ParentId marks a root category.
            builder.Property(c => c.ParentId).IsRequired(false);
            // With Restrict, deleting a category that other categories point to as their parent
            // fails at the database instead of cascading or nulling the children.
            builder.HasOne(c => c.Parent).WithMany(c => c.categories)
                .HasForeignKey(c => c.ParentId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
