/*
 * Maps chart-of-accounts tree nodes: each node has a required, capped name and number, both unique
 * across the whole table, an indexed level, and an optional parent; Restrict on the parent link
 * means a node that still has children cannot be deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.AccountTree;

public class AccountTreeConfigration: SharedConfigurations, IEntityTypeConfiguration<AccountsTree>
{
    #region Configrations

    public void Configure(EntityTypeBuilder<AccountsTree> builder)
    {
        //name
        builder.Property(a => a.Name).HasMaxLength(MidField);
        builder.Property(a => a.Name).IsRequired(true);

        //Number
        builder.Property(a => a.Number).HasMaxLength(255);
        // Unlike accounts, tree names and numbers are unique globally rather than per department,
        // so no two nodes can share either value.
        builder.Property(a => a.Number).IsRequired(true);

        //parentId
        builder.Property(a => a.ParentId).IsRequired(false);

        //name should unique
        builder.HasIndex(a => a.Name).IsUnique();

        //Number should unique
        builder.HasIndex(a => a.Number).IsUnique();

        //Level index
        builder.HasIndex(a => a.Level);

        //treeparent
        builder.HasOne<AccountsTree>(a => a.Parent)
            .WithMany(a => a.Childerens)
            .HasForeignKey(a => a.ParentId).
            OnDelete(DeleteBehavior.Restrict);
    }
    #endregion


}
