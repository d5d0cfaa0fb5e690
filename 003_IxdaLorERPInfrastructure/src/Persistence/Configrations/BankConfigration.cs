/*
 * Maps the Bank entity so that its name is required, is capped at 100 characters, and is unique
 * among rows that are not soft-deleted.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class BankConfigration : SharedConfigurations, IEntityTypeConfiguration<Bank>
    {
        public void Configure(EntityTypeBuilder<Bank> builder)
        {
            builder.Property(b => b.Name).HasMaxLength(100).IsRequired();
            // The filter applies uniqueness only to rows where IsDeleted is 0, so a soft-deleted
            // bank's name can be reused by a new bank.
            builder.HasIndex(b => b.Name)
                .IsUnique()
                .HasFilter("[IsDeleted] = 0");
        }
    }
}
