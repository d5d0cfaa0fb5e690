/*
 * Maps Customer for EF Core: column sizes and types, a customer number that is unique per type and
 * department among non-deleted rows, and links to an account, an owning department and an optional
 * linked department.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Customers
{
    public class CustomerConfigration : SharedConfigurations, IEntityTypeConfiguration<Customer>
    {
        public void Configure(EntityTypeBuilder<Customer> builder)
        {
            //Properities
            builder.Property(c => c.AllowedValue).HasColumnType(DecimalField);
            builder.Property(c => c.Email).HasMaxLength(100);
            builder.Property(c => c.Note).HasMaxLength(FiveHundred);
            builder.Property(c => c.PhoneNumber).HasMaxLength(50);
            builder.Property(c => c.SecondPhoneNumber).HasMaxLength(50);
            builder.Property(c => c.StartDate).HasColumnType(DateField);
            // On insert, EF Core leaves out a PriceLevel that is still at its CLR default, so the
            // database stores 1 instead.
            builder.Property(c => c.PriceLevel).HasDefaultValue((byte)1);

            // The value is stored in its string form rather than as a number, up to 255
            // characters.
            builder.Property(c => c.InvoiceLanguage)
                .HasConversion<string>()
                .HasMaxLength(255);

            //Indexs
            builder.HasIndex(c => new { c.Number, c.Type, c.DepartmentId }).IsUnique().HasFilter("[IsDeleted] = 0");
            // A non-unique index for lookups by phone numbers and by the completion flag.
            builder.HasIndex(c => new { c.PhoneNumber, c.SecondPhoneNumber, c.IsCompletedData });


            //Relations
            builder.HasOne<Account>(c => c.Account)
                .WithOne(a => a.Customer)
                .HasForeignKey<Customer>(c => c.AccountId);
            // Restrict means a department that still has customers cannot be deleted.
            builder.HasOne(c => c.Department)
                .WithMany()
                .HasForeignKey(c => c.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasIndex(c => c.DepartmentId);


            // The link is optional; customers without a linked department store null here.
            builder.HasOne(c => c.LinkedDepartment)
                .WithMany()
                .HasForeignKey(c => c.LinkedDepartmentId)
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired(false);

            // Within one department, only one customer may link to a given department; for
            // example, one customer in department 2 linked to 7. Rows with a null link are exempt.
            builder.HasIndex(c => new { c.DepartmentId, c.LinkedDepartmentId })
                .IsUnique()
                .HasFilter("[LinkedDepartmentId] IS NOT NULL");

        }
    }
}
