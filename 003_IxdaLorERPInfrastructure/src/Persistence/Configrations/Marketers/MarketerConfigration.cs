/*
 * Maps Marketer: length limits on card and passport numbers, a one-to-one link to a Customer with
 * the key on Marketer, a street, and restricted links to a marketing area and a department.
 * Filtered unique indexes keep card and passport numbers distinct per department among rows that
 * are not soft deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Marketers
{
public class MarketerConfigration : SharedConfigurations, IEntityTypeConfiguration<Marketer>
{
    public void Configure(EntityTypeBuilder<Marketer> builder)
    {
        builder.Property(m => m.CardNumber).HasMaxLength(100);
        builder.Property(m => m.PassportNumber).HasMaxLength(100);

        // Marketer - Customer (One-to-One)
        builder.HasOne(m => m.Customer)
               .WithOne(c => c.Marketer)
               .HasForeignKey<Marketer>(m => m.CustomerId);

        // Marketer => Place
        builder.HasOne(m => m.Street)
               .WithMany(s => s.MarketerStreets)
               .HasForeignKey(m => m.StreetId);

        builder.HasOne(m => m.MarketingArea)
               .WithMany(ma => ma.MarketingAreas)
               .HasForeignKey(m => m.MarketingAreaId)
               .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(m => m.Department)
               .WithMany()
               .HasForeignKey(m => m.DepartmentId)
               .OnDelete(DeleteBehavior.Restrict);
        builder.HasIndex(m => m.DepartmentId);

        // Example: two marketers in one department with the same card number clash unless one has
        // IsDeleted = 1, and rows with a null card number never clash.
        builder.HasIndex(m => new { m.CardNumber, m.DepartmentId })
            .HasFilter("[CardNumber] IS NOT NULL AND [IsDeleted] = 0")
            .IsUnique();

        builder.HasIndex(m => new { m.PassportNumber, m.DepartmentId })
            .HasFilter("[PassportNumber] IS NOT NULL AND [IsDeleted] = 0")
            .IsUnique();
    }
}
}
