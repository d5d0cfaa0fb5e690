/*
 * Maps the Treasury entity for Entity Framework Core: a one-to-one link to its account, a
 * department link that blocks deleting a department still in use, and bounded, indexed
 * machine-binding columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Treasuries
{
    public class TreasuryConfigration : SharedConfigurations,
        IEntityTypeConfiguration<Treasury>
    {
        public void Configure(EntityTypeBuilder<Treasury> builder)
        {
            

            // The generic HasForeignKey<Treasury> puts AccountId on the treasury row, so each
            // account is linked to at most one treasury.
            builder.HasOne(t => t.Account)
                   .WithOne(a => a.Treasury)
                   .HasForeignKey<Treasury>(t => t.AccountId);



            // WithMany() leaves Department without an inverse collection, and Restrict stops a
            // department from being deleted while treasuries reference it.
            builder.HasOne<Core.Domains.Departments.Department>(t => t.Department)
                .WithMany()
                .HasForeignKey(t => t.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasIndex(t => t.DepartmentId);

            // ---- Machine binding (treasury ↔ machine) ----------------------------
            // BoundMachineId identifies the bound machine, BoundMachineName is its
            // hostname. Bounded lengths, and an index on BoundMachineId for lookups.
            builder.Property(t => t.BoundMachineId).HasMaxLength(64);
            builder.Property(t => t.BoundMachineName).HasMaxLength(128);
            builder.HasIndex(t => t.BoundMachineId);
        }
    }
}
