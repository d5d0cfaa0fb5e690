/*
 * Maps Department for EF Core. Name and Number are required and unique, and at most one department
 * may be the main one. Deleting a department removes its users, but the delete is blocked while
 * inventories reference it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Departments
{
    internal class DepartmentConfigration : SharedConfigurations, IEntityTypeConfiguration<Department>
    {
        public void Configure(EntityTypeBuilder<Department> builder)
        {
            builder.Property(d => d.Name).HasMaxLength(MidField);
            builder.Property(d => d.Name).IsRequired(true);
            builder.HasIndex(d => d.Name).IsUnique();
            builder.Property(d => d.Number).HasMaxLength(20).IsRequired(true);
            builder.HasIndex(d => d.Number).IsUnique();
            builder.Property(d => d.Level).IsRequired(true);
            builder.Property(d => d.IsMain).HasDefaultValue(false);

            // This is a filtered unique index that only rows with IsMain = 1 enter. A second main
            // department therefore fails on insert, while any number of non-main departments are
            // allowed.
            builder.HasIndex(d => d.IsMain)
                .IsUnique()
                .HasFilter("[IsMain] = 1")
                .HasDatabaseName("UX_Departments_IsMain_Single");

            // Cascade means deleting a department also deletes its users.
            builder.HasMany(d => d.Users)
                .WithOne(u => u.Department)
                .HasForeignKey(u => u.DepartmentId)
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasMany(d => d.Inventories)
                .WithOne(i => i.Department)
                .HasForeignKey(i => i.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
