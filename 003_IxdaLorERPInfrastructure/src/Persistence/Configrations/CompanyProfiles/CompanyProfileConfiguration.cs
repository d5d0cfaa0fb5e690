/*
 * Maps CompanyProfile to the CompanyProfiles table with Id as the key. Text columns are capped at
 * 200 or 500 characters, Name and CreatedAt are required, and Name is kept unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.CompanyProfiles;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.CompanyProfiles
{
    public class CompanyProfileConfiguration : IEntityTypeConfiguration<CompanyProfile>
    {
        public void Configure(EntityTypeBuilder<CompanyProfile> builder)
        {
            builder.ToTable("CompanyProfiles");
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Name).HasMaxLength(200).IsRequired();
            builder.Property(c => c.EnglishName).HasMaxLength(200);
            builder.Property(c => c.Note).HasMaxLength(500);
            builder.Property(c => c.EnglishNote).HasMaxLength(500);
            builder.Property(c => c.LogoPath).HasMaxLength(500);
            builder.Property(c => c.BankAccount).HasMaxLength(200);
            builder.Property(c => c.CreatedAt).IsRequired();

            // The filter applies uniqueness only to rows with IsDeleted = 0, so a deleted profile
            // named X does not stop a new profile from being named X.
            builder.HasIndex(c => c.Name)
                .IsUnique()
                .HasFilter("[IsDeleted] = 0");
        }
    }
}
