/*
 * Maps suppliers: text lengths, a date-typed start date, a one-to-one link to an account, Restrict
 * links to a street place, the department and an optional linked department, and two unique
 * indexes. Supplier numbers may repeat across departments and among soft-deleted suppliers. The
 * linked-department index caps the internal suppliers that InternalCounterpartyResolver creates at
 * one per owner and partner department.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class SupplierConfigration : SharedConfigurations, IEntityTypeConfiguration<Supplier>
    {
        public void Configure(EntityTypeBuilder<Supplier> builder)
        {
            builder.Property(s => s.EnglishName).HasMaxLength(MidField);
            builder.Property(s => s.OwnarName).HasMaxLength(MidField);
            builder.Property(s => s.Email).HasMaxLength(OneHundred);
            builder.Property(s => s.Note).HasMaxLength(FiveHundred);
            builder.Property(s => s.PhoneNumber).HasMaxLength(Fifty);
            builder.Property(s => s.SecondPhoneNumber).HasMaxLength(Fifty);
            // StartDate uses the DateField type, where the invoice and session dates use
            // DateTimeField.
            builder.Property(s => s.StartDate).HasColumnType(DateField);

            // Supplier numbers are unique within a department among suppliers not deleted.
            builder.HasIndex(s => new { s.Number, s.DepartmentId }).IsUnique().HasFilter("[IsDeleted] = 0");

            // A one-to-one link with the key on Supplier, so EF Core indexes AccountId uniquely
            // and an account backs at most one supplier. No delete behavior is set, so the
            // convention applies.
            builder.HasOne(s => s.Account)
                .WithOne(a => a.Supplier)
                .HasForeignKey<Supplier>(s => s.AccountId);

            // The supplier's street is a place; a street still used by suppliers cannot be deleted.
            builder.HasOne(s => s.Place)
                .WithMany(p => p.Suppliers)
                .HasForeignKey(s => s.StreetId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(s => s.Department)
                .WithMany()
                .HasForeignKey(s => s.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            // The composite index above leads with Number, so it cannot serve filters on
            // DepartmentId alone; this index does.
            builder.HasIndex(s => s.DepartmentId);

            // A department links to a given other department through at most one supplier.
            builder.HasOne(s => s.LinkedDepartment)
                .WithMany()
                .HasForeignKey(s => s.LinkedDepartmentId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // Ordinary suppliers have a null LinkedDepartmentId and fall outside the filter. A
            // department may therefore hold any number of them, but only one supplier per linked
            // department.
            builder.HasIndex(s => new { s.DepartmentId, s.LinkedDepartmentId })
                .IsUnique()
                .HasFilter("[LinkedDepartmentId] IS NOT NULL");
        }
    }
}
