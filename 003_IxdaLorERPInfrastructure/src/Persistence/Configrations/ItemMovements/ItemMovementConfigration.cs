/*
 * Maps item movement records. Quantity, value and the before and after quantities share one
 * decimal column type, and Date and CreatedAt default to the database clock. Each movement points
 * to a measure unit and a department, and several indexes cover the lookup columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemMovements;

public class ItemMovementConfigration : SharedConfigurations, IEntityTypeConfiguration<ItemMovement>
{
    public void Configure(EntityTypeBuilder<ItemMovement> builder)
    {
        builder.Property(i => i.TargetAccountName)
            .HasMaxLength(MidField);

        builder.Property(i => i.Date)
            .HasColumnType(DateTimeField);

        builder.Property(sd => sd.Quantity)
            .HasColumnType(Decimal9DigitField);

        builder.Property(sd => sd.Value)
            .HasColumnType(Decimal9DigitField);

        builder.Property(sd => sd.QuantityBefore)
            .HasColumnType(Decimal9DigitField);

        builder.Property(sd => sd.QuantityAfter)
            .HasColumnType(Decimal9DigitField);

        // Date gets a SQL Server default on top of its column type. GETDATE() sets the column when
        // the entity's Date is left at the type's default value.
        builder.Property(a => a.Date)
            .HasDefaultValueSql("GETDATE()");           

        builder.Property(i => i.CreatedAt)
            .HasColumnType(DateTimeField)
            .HasDefaultValueSql("GETDATE()")
            .ValueGeneratedOnAdd();

        // Date leads this composite index, so it serves date-range queries, optionally narrowed by
        // movement type, but not lookups by type alone.
        builder.HasIndex(i => new { i.Date, i.ItemMovementType });

        builder.HasOne(i => i.ItemMeasureUnit)
            .WithMany(im => im.ItemMovements)
            .HasForeignKey(i => i.ItemMeasureUnitId);

        // Restrict blocks deleting a department that movements still reference.
        builder.HasOne(i => i.Department)
            .WithMany()
            .HasForeignKey(i => i.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasIndex(i => i.DepartmentId);

        // Indexes for better query performance
        builder.HasIndex(i => i.SourceDetailId);
        builder.HasIndex(i => i.InventoryId);
        builder.HasIndex(i => i.CreatedAt);
    }
}
