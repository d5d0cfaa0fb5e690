/*
 * Maps the item damage entity: sizes and column types come from the shared field constants, dates
 * default on the database, and a unique index on Number, DamageState and DepartmentId lets a
 * number repeat only under a different state or department.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ItemDamages;

public class ItemDamageConfigration : SharedConfigurations, IEntityTypeConfiguration<ItemDamage>
{
        public void Configure(EntityTypeBuilder<ItemDamage> builder)
        {
            builder.Property(i => i.Note)
                .HasMaxLength(MidField);

            builder.Property(i => i.Date)
                .HasColumnType(DateField);

            builder.Property(i => i.TotalPrice)
                .HasColumnType(DecimalField);

            // Sequence property configuration
        builder.Property(i => i.Sequence)
            .IsRequired();

            // This adds a SQL Server default to Date on top of its column type. If the entity's
            // Date is still the type's default value, EF leaves the column out of the insert and
            // GETDATE() fills it.
            builder.Property(a => a.Date)
                .HasDefaultValueSql("GETDATE()");

            builder.Property(i => i.CreatedAt)
                .HasColumnType(DateTimeField)
                .HasDefaultValueSql("GETDATE()")
                .ValueGeneratedOnAdd();

            // Unique index on Number + DamageState + DepartmentId
            builder.HasIndex(i => new { i.Number, i.DamageState, i.DepartmentId })
                .IsUnique();

            builder.HasOne(i => i.User)
                .WithMany(a => a.ItemDamages)
                .HasForeignKey(p => p.UserId);

            // Restrict makes deleting a department that still has damage rows fail. WithMany()
            // with no argument leaves Department without a back collection.
            builder.HasOne(i => i.Department)
                .WithMany()
                .HasForeignKey(i => i.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasIndex(i => i.DepartmentId);
        }
}
