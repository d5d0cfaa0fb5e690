/*
 * Maps users: a required name and password up to MidField, an email up to SmallField, lookup
 * indexes on name and email, and an optional Restrict link to the department.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    internal class UserConfigration : SharedConfigurations, IEntityTypeConfiguration<User>
    {
        public void Configure(EntityTypeBuilder<User> builder)
        {
            builder.Property(u => u.Name).HasMaxLength(MidField).IsRequired();
            builder.Property(u => u.Password).HasMaxLength(MidField).IsRequired();
            builder.Property(u => u.Email).HasMaxLength(SmallField);

            // Neither index is unique, so the database accepts two users with the same name or the
            // same email.
            builder.HasIndex(u => u.Name);
            builder.HasIndex(u => u.Email);

            // A department that still has users cannot be deleted.
            builder.HasOne(u => u.Department)
                .WithMany()
                .HasForeignKey(u => u.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);
        }
    }
}
